using System;
using Norlania.GUI;
using Norlania.Library.Converters;
using SolneTec.BusinessLayer.Entities;

namespace SolneTec.Converters
{
    /// <summary>
    /// Class to convert the extra field value
    /// </summary>
    public static class ExtraFieldConverter
    {
        #region Methods
        /// <summary>
        /// Format the extra field value for printing on listview and report
        /// </summary>
        /// <param name="type">Enumerator value of FlatTextBoxType used for ExtraField to format the output</param>
        /// <param name="strValue">String value of the column</param>
        /// <returns>Formatted string value</returns>
        public static string ExtraFieldValueFormatter(int type, string strValue) => ExtraFieldValueFormatter((FlatTextBoxType)type, strValue);

        /// <summary>
        /// Format the extra field value for printing on listview and report
        /// </summary>
        /// <param name="extraField">Extrafield object</param>
        /// <param name="value">String value which needs to be formatted</param>
        /// <returns>Formatted string value</returns>
        public static string ExtraFieldValueFormatter(SolneTec.BusinessLayer.Entities.ExtraField extraField, string value)
        {
            int type = extraField.Type;
            // A blank value falls back to the field's default, which may itself be blank.
            string strValue = String.IsNullOrWhiteSpace(value) ? extraField.DefaultStringValue : value;

            return ExtraFieldValueFormatter((FlatTextBoxType)type, strValue);
        }

        private static string ExtraFieldValueFormatter(FlatTextBoxType type, string strValue)
        {
            decimal decimalValue = 0;
            string returnValue = String.Empty;

            // Blank input returns an empty string before any parsing, so an empty cell is never
            // shown as a number or date.
            if (string.IsNullOrWhiteSpace(strValue))
            {
                return returnValue;
            }

            // Only numeric types are parsed here; for any other type decimalValue stays 0 and is
            // not used.
            if (type.IsNumeric())
            {
                decimalValue = NorlaniaTypeConverter.ToDecimal(strValue);
            }

            switch (type)
            {
                case FlatTextBoxType.Decimal:
                    returnValue = NorlaniaToStringConverter.DecimalToOneDecimalString(decimalValue);
                    break;
                case FlatTextBoxType.Integer:
                    returnValue = decimalValue.ToString();
                    break;
                case FlatTextBoxType.Money:
                    returnValue = NorlaniaToStringConverter.MoneyToPrintableString(decimalValue);
                    break;
                case FlatTextBoxType.Percentage:
                    // The stored value is a whole percentage, so "15" is passed on as 0.15 before
                    // formatting.
                    returnValue = NorlaniaToStringConverter.PercentageToPrintableString(decimalValue / 100);
                    break;
                case FlatTextBoxType.Date:
                    returnValue = NorlaniaToStringConverter.DateToString(NorlaniaTypeConverter.ToDateTime(strValue));
                    break;
                default:
                    // Any other type, including an int with no matching FlatTextBoxType member, is
                    // returned as the raw text.
                    returnValue = strValue;
                    break;
            }

            return returnValue;
        }
        #endregion
    }
}
