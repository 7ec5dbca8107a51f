/*
 * Tests WinForms helpers that read data: the case search, the abbreviation helper form and its
 * grids, and the hour-alarm dialog. The SolneTecDatabase instance comes in through the "database"
 * collection, and the constructor connects the factory for each test. Most tests show a small form
 * with two text boxes, type into the first, move focus away, call Ui.Pump and then check the box
 * text, its Tag and the events raised.
 */
using BusinessLayerTests;
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Ixmemex.GUI.Forms;
using Ixmemex.GUI.GridControls;
using Norlania.GUI;
using SolneTec.BusinessLayer.Entities;
using SolneTec.BusinessLayer.Entities.Lists;
using SolneTec.DatabaseLayer.Enumerations;
using Xunit;

namespace DialogTests
{
    /// <summary>
    /// The dialogs and grids that read data, on MariaDB (IXMEMEX_TEST_MYSQL).
    /// </summary>
    [Collection("database")]
    public class DataDialogTests
    {
        public DataDialogTests(SolneTecDatabase db)
        {
            // Runs for each test, on the thread that runs it.
            db.Connect();
        }

        /// <summary>
        /// A shown form with a text box for a helper form, and a second box to leave it for.
        /// </summary>
        private static (Form form, FlatTextBox box, FlatTextBox other) InputForm()
        {
            var form = new Form();
            var box = new FlatTextBox();
            // A second box below the first, so focus can leave the first box.
            var other = new FlatTextBox { Top = 30 };
            form.Controls.AddRange(new Control[] { box, other });
            form.Show();
            return (form, box, other);
        }

        private static ActivityAbbreviation SaveActivityAbbreviation(string code, string name)
        {
            var abbreviation = new ActivityAbbreviation { Code = code, Name = name, DefaultFactor = 1m };
            abbreviation.Save();
            return abbreviation;
        }

        [Fact]
        public void CoupleData_PicksTheTypedCaseIntoTheBox()
        {
            // Two cases are saved. The typed part "bakk" matches only the first case's name, in
            // different letter case and after the slash.
            var jansen = new Case { Name = "Jansen / Bakker", Number = "2024001" };
            jansen.Save();
            new Case { Name = "Pietersen", Number = "2024002" }.Save();
            var cases = new CaseList();
            cases.ReadAll();

            var (form, box, other) = InputForm();
            using (form)
            using (var search = new CoupleData(cases) { InputForm = form, InputBox = box })
            {
                bool changed = false;
                search.SelectionChanged += (sender, e) => changed = true;

                form.ActiveControl = box;
                box.TextBox.Text = "bakk";
                form.ActiveControl = other;
                Ui.Pump(100);

                // The box is expected to show "name (number)", hold the case id in Tag and raise
                // SelectionChanged.
                Assert.Equal("Jansen / Bakker (2024001)", box.Text);
                Assert.Equal(jansen.Id, box.Tag);
                Assert.True(changed);
            }
        }

        [Fact]
        public void AbbreviationForm_ExpandsATypedAbbreviation()
        {
            var phone = SaveActivityAbbreviation("tel", "Telefoongesprek");
            var (form, box, other) = InputForm();
            using (form)
            using (var helper = new AbbreviationForm<ActivityAbbreviation, ActivityAbbreviationGrid> { InputForm = form, InputBox = box })
            {
                IAbbreviation applied = null;
                helper.AbbreviationApplied += (sender, abbreviation) => applied = abbreviation;

                form.ActiveControl = box;
                // The upper-case code at the start of the text is expected to expand to the
                // abbreviation's name, with the rest of the text kept as typed.
                box.TextBox.Text = "TEL met cliënt; xyz";
                form.ActiveControl = other;
                Ui.Pump(100);

                Assert.Equal("Telefoongesprek met cliënt; xyz", box.Text);
                Assert.Equal(phone.Id, applied.Id);
            }
        }

        [Fact]
        public void AbbreviationForm_EnterOnTheGridTakesTheChosenRow()
        {
            var first = SaveActivityAbbreviation("aaa", "Aanvraag");
            var (form, box, other) = InputForm();
            using (form)
            using (var helper = new AbbreviationForm<ActivityAbbreviation, ActivityAbbreviationGrid> { InputForm = form, InputBox = box })
            {
                IAbbreviation applied = null;
                helper.AbbreviationApplied += (sender, abbreviation) => applied = abbreviation;
                // Focus moves away and back, so the box is entered again; the helper is then
                // expected to be visible.
                form.ActiveControl = other;
                form.ActiveControl = box;
                Ui.Pump(100);
                Assert.True(helper.Visible);

                var grid = helper.Controls.OfType<ActivityAbbreviationGrid>().Single();
                // OnKeyDown is protected on Control, so it is called by reflection to press Return
                // on the grid. The row taken is expected to be the abbreviation saved with code
                // aaa, and the helper is then expected to hide.
                typeof(Control).GetMethod("OnKeyDown", BindingFlags.Instance | BindingFlags.NonPublic)
                               .Invoke(grid, new object[] { new KeyEventArgs(Keys.Return) });

                Assert.Equal("Aanvraag", box.Text);
                Assert.Equal(first.Id, applied.Id);
                Assert.False(helper.Visible);
            }
        }

        [Fact]
        public void AbbreviationGrids_ReadTheirRows()
        {
            SaveActivityAbbreviation("brf", "Brief");
            new DisbursementAbbreviation { Code = "grf", Name = "Griffierecht" }.Save();
            new DeadlineAbbreviation { Code = "zit", Name = "Zitting", DefaultType = AgendaType.Appointment }.Save();

            using (var activities = new ActivityAbbreviationGrid())
            using (var disbursements = new DisbursementAbbreviationGrid())
            using (var deadlines = new DeadlineAbbreviationGrid())
            {
                // Lookup by code is expected to ignore case.
                Assert.Equal("Brief", activities.GetAbbreviationObjectByAbbreviation("BRF").Name);
                Assert.Equal("Griffierecht", disbursements.GetAbbreviationObjectByAbbreviation("grf").Name);
                Assert.Equal("Zitting", deadlines.GetAbbreviationObjectByDescription("Zitting").Name);
                // The deadline grid is expected to hold deadline abbreviations only, so a code
                // saved as an activity abbreviation gives null.
                Assert.Null(deadlines.GetAbbreviationObjectByAbbreviation("brf"));
                Assert.Equal(1, deadlines.RowCount);
            }
        }

        [Fact]
        public void AbbreviationGrids_StopFollowingChangesOnceDisposed()
        {
            var activities = new ActivityAbbreviationGrid();
            var disbursements = new DisbursementAbbreviationGrid();
            var deadlines = new DeadlineAbbreviationGrid();
            // The grids are disposed before anything is saved. Rows saved afterwards must not
            // appear in them.
            activities.Dispose();
            disbursements.Dispose();
            deadlines.Dispose();

            SaveActivityAbbreviation("ovl", "Overleg");
            new DisbursementAbbreviation { Code = "kop", Name = "Kopieën" }.Save();
            new DeadlineAbbreviation { Code = "ter", Name = "Termijn", DefaultType = AgendaType.Appointment }.Save();

            Assert.Null(activities.GetAbbreviationObjectByAbbreviation("ovl"));
            Assert.Null(disbursements.GetAbbreviationObjectByAbbreviation("kop"));
            Assert.Null(deadlines.GetAbbreviationObjectByAbbreviation("ter"));
        }

        [Fact]
        public void HourAlarmForm_ShowsEachAlarmAndMarksOnlyTheTickedOne()
        {
            var @case = new Case { Name = "Urenzaak", Number = "2024003" };
            @case.Save();
            // One activity of duration 180 against alarms at 1 and 2 hours. The test expects a
            // dialog for each alarm.
            new Activity { CaseId = @case.Id, Date = DateTime.Today, Duration = 180, Description = "Zitting" }.Save();
            var first = new HourAlarm { CaseId = @case.Id, Hours = 1m, Message = "eerste" };
            first.Save();
            var second = new HourAlarm { CaseId = @case.Id, Hours = 2m, Message = "tweede" };
            second.Save();

            string ticked = null;
            bool secondStartsUnticked = false;
            // The first action records the message shown and ticks _checkIsShown before OK. The
            // second action only records whether its box starts unticked, then presses OK.
            using (new Ui(
                       () =>
                       {
                           HourAlarmForm form = Ui.Open<HourAlarmForm>();
                           ticked = Ui.Find<Label>(form, "_labelMessage").Text;
                           Ui.Find<CheckBox>(form, "_checkIsShown").Checked = true;
                           Ui.Find<Button>(form, "_buttonOK").PerformClick();
                       },
                       () =>
                       {
                           HourAlarmForm form = Ui.Open<HourAlarmForm>();
                           secondStartsUnticked = !Ui.Find<CheckBox>(form, "_checkIsShown").Checked;
                           Ui.Find<Button>(form, "_buttonOK").PerformClick();
                       }))
            {
                HourAlarmForm.ShowHourAlarmIfApplicable(@case.Id);
            }

            Assert.True(secondStartsUnticked);
            // The order of the two dialogs is not fixed, so the alarm that was ticked is found
            // from the end of its message text.
            HourAlarm shown = ticked.EndsWith("eerste") ? first : second;
            HourAlarm notShown = shown == first ? second : first;
            Assert.True(new HourAlarm(shown.Id).IsShown);
            Assert.False(new HourAlarm(notShown.Id).IsShown);
            // Only the alarm left unticked is expected to stay active for the case.
            Assert.Equal(new[] { notShown.Id }, Case.GetActiveAlarmIds(@case.Id));
        }
    }
}
