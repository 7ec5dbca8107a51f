/*
 * Tests two dialogs that save nothing: OnePanelForm refusing an invalid panel, and InputBox
 * refusing a bad date. Each test runs its dialog modally while Ui steps do three things in turn.
 * First they submit wrong input, then they close the refusal message box and check the dialog is
 * still visible. Last they submit valid input, so the modal call returns.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Ixmemex.GUI.Forms;
using Norlania.BusinessLogic;
using Norlania.GUI;
using Xunit;

namespace DialogTests
{
    /// <summary>
    /// The dialogs that need no data: OnePanelForm around a panel, and InputBox.
    /// </summary>
    public class FormTests
    {
        private class NamePanel : IxmemexControl, IValidateUserInput
        {
            public readonly FlatTextBox Box = new FlatTextBox();

            public NamePanel()
            {
                Controls.Add(Box);
            }

            public DataValidation ValidateUserInput()
            {
                var validation = new DataValidation();
                // Empty text gives one DataMissing message; any other text gives none.
                if (Box.Text.Length == 0)
                    validation.AddMessage("Vul een naam in.", DataValidationEnumeration.DataMissing);
                return validation;
            }
        }

        [Fact]
        public void OnePanelForm_SavesOnlyAValidPanel()
        {
            var panel = new NamePanel();
            using (var form = new OnePanelForm(panel) { Caption = "Naam" })
            {
                Button save = Ui.FindButton(form, "Opslaan");
                bool refused = false;
                // All three lambdas are Actions, so each step runs once on its tick; the second is
                // not retried if no message box is open yet.
                using (new Ui(
                           () => save.PerformClick(),
                           () => refused = Ui.CloseMessageBox() && form.Visible,
                           () =>
                           {
                               panel.Box.Text = "Jansen";
                               save.PerformClick();
                           }))
                {
                    // ShowDialog blocks while the steps run and returns OK only after the third
                    // step's save.
                    Assert.Equal(DialogResult.OK, form.ShowDialog());
                }
                Assert.True(refused);
            }
        }

        [Fact]
        public void InputBox_AsksADateAndRefusesAWrongOne()
        {
            FlatTextBox text = null;
            Button ok = null;
            bool refused = false;
            DateTime date;
            bool answered;
            using (new Ui(
                       () =>
                       {
                           InputBox box = Ui.Open<InputBox>();
                           text = Ui.Find<FlatTextBox>(box, "_textValue");
                           ok = Ui.Find<Button>(box, "_buttonOk");
                           box.ActiveControl = text;
                           // The text goes into the inner TextBox while it has focus, then focus
                           // moves to OK, as when a user tabs out.
                           text.TextBox.Text = "geen datum";
                           box.ActiveControl = ok;
                           ok.PerformClick();
                       },
                       () => refused = Ui.CloseMessageBox() && text.FindForm().Visible,
                       () =>
                       {
                           Form box = text.FindForm();
                           box.ActiveControl = text;
                           // Day-first input: 3 is the day and 4 the month, matching the expected
                           // value below.
                           text.TextBox.Text = "3-4-2024";
                           box.ActiveControl = ok;
                           ok.PerformClick();
                       }))
            {
                answered = GuiMethods.AskDate("Welke datum?", new DateTime(2024, 1, 1), out date);
            }

            Assert.True(refused);
            Assert.True(answered);
            Assert.Equal(new DateTime(2024, 4, 3), date);
        }
    }
}
