/*
 * Types money and date input into boxes on a shown form, moving focus from box to box, and checks
 * that each value is parsed once focus leaves that box. The money value is also reported through
 * ValueChanged.
 */
using System;
using System.Windows.Forms;
using DialogTests;
using Norlania.GUI;
using Xunit;

namespace GuiTests
{
    public class FlatTextBoxTests
    {
        [Fact]
        public void TypedMoneyAndDateAreReadOnLeave()
        {
            using (var form = new Form())
            {
                var money = new FlatTextBox { Type = FlatTextBoxType.Money };
                var date = new FlatTextBox { Type = FlatTextBoxType.Date, Top = 30 };
                // The third box gives the date box somewhere to send focus, so the date box is
                // left too.
                var other = new FlatTextBox { Top = 60 };
                form.Controls.AddRange(new Control[] { money, date, other });
                form.Show();
                object reported = null;
                money.ValueChanged += (sender, e) => reported = e.NewValue;

                // Setting ActiveControl is what moves focus; the text is typed after the box has
                // focus and is read when focus moves on.
                form.ActiveControl = money;
                money.TextBox.Text = "12,5";
                form.ActiveControl = date;
                date.TextBox.Text = "3-4-2024";
                form.ActiveControl = other;
                Ui.Pump(100);

                Assert.Equal(12.5m, money.DecimalValue);
                Assert.Equal(12.5m, reported);
                // "3-4-2024" reads day first, as 3 April, and the box then shows the date written
                // out in Dutch.
                Assert.Equal(new DateTime(2024, 4, 3), date.DateValue);
                Assert.Equal("3 april 2024", date.Text);
                form.Close();
            }
        }
    }
}
