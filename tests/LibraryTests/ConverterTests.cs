/*
 * Checks the library's string converters on fixed inputs: money and percentages in Dutch and
 * English, decimal parsing, postcodes, date parsing from several short forms, and minutes shown as
 * hours and minutes.
 */
using System;
using Norlania.Library.Converters;
using Norlania.Library.DataTypes;
using Xunit;

namespace LibraryTests
{
    public class ConverterTests
    {
        [Fact]
        public void DutchMoneyDatesAndPostcodes()
        {
            // The third decimal is dropped in rounding to cents, and thousands are grouped with
            // points.
            Assert.Equal("1.234.567,89", 1234567.891m.MoneyToPrintableString());
            // A negative amount prints with a minus and a space before the digits.
            Assert.Equal("- 1,50", NorlaniaToStringConverter.MoneyToPrintableString(-1.5m));
            Assert.Equal("1,234.50", 1234.5m.MoneyToPrintableString(Language.EnglishUnitedKingdom));
            // Both a comma and a point are read as the decimal separator.
            Assert.Equal(1234.5m, NorlaniaTypeConverter.ToDecimal("1234,50"));
            Assert.Equal(-0.25m, NorlaniaTypeConverter.ToDecimal("-0.25"));

            Assert.Equal("1234 AB", NorlaniaToStringConverter.FormatPostcode("1234ab"));
            Assert.Equal("12345", NorlaniaToStringConverter.FormatPostcode("12345"));

            Assert.Equal(new DateTime(2024, 3, 15), "15-3-2024".ToDateTime());
            Assert.Equal(new DateTime(2024, 1, 12), "12 jan 2024".ToDateTime());
            // Six digits are read as day, month and two-digit year.
            Assert.Equal(new DateTime(2024, 3, 15), "150324".ToDateTime());
            // An impossible or incomplete date gives the unknown-date value rather than an
            // exception.
            Assert.True("31-2-2024".ToDateTime().IsDateUnknown());
            Assert.True("15-3-".ToDateTime().IsDateUnknown());
            Assert.Equal("2:05", 125.MinutesToDigitalClock());
            Assert.Equal("15-03-2024", new DateTime(2024, 3, 15).ToShortDate(Language.Dutch));
            Assert.Equal("15 maart 2024", new DateTime(2024, 3, 15).ToLongDutchDate());
        }

        [Fact]
        public void NegativePercentageBelowOnePercentKeepsItsMinus()
        {
            Assert.Equal("-1,5%", NorlaniaToStringConverter.PercentageToPrintableString(-0.015m));
            Assert.Equal("-0,5%", NorlaniaToStringConverter.PercentageToPrintableString(-0.005m));
            Assert.Equal("-0.25%", NorlaniaToStringConverter.PercentageToPrintableString(-0.0025m, Language.English));
            Assert.Equal("0,5%", NorlaniaToStringConverter.PercentageToPrintableString(0.005m));
            // A value that rounds to zero prints without its minus.
            Assert.Equal("0%", NorlaniaToStringConverter.PercentageToPrintableString(-0.0000001m));
        }

        [Fact]
        public void NegativeMinutesPrintAsSignThenHoursAndMinutes()
        {
            Assert.Equal("-1:30", (-90).MinutesToDigitalClock());
            Assert.Equal("-0:30", (-30).MinutesToDigitalClock());
            Assert.Equal("-2:00", (-120L).MinutesToDigitalClock());
        }

        [Fact]
        public void SingleDayAndItalianNumberWords()
        {
            DateTime today = DateTime.Today;
            // A lone day number takes the current month and year, which is why the expected value
            // is built from today.
            Assert.Equal(new DateTime(today.Year, today.Month, 1), "1".ToDateTime());
            Assert.Equal(8, "otto".TextToInt());
        }
    }
}
