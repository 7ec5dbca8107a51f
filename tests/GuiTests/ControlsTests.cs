/*
 * Checks custom controls on real forms. It covers switching tabs in NorlaniaTab, the selected tab
 * after an earlier tab is removed, a scrollable panel after one of its controls is removed, and an
 * empty print preview. Ui.Pump lets queued messages and timers run, and fails the test on any
 * exception raised meanwhile.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DialogTests;
using Norlania.GUI;
using Norlania.Library.Printing;
using Xunit;

namespace GuiTests
{
    public class ControlsTests
    {
        [Fact]
        public void ControlsOpenInTabsAndClose()
        {
            using (var form = new IxmemexForm { Size = new Size(600, 400) })
            {
                var inputs = new NorlaniaPanel();
                var list = new CheckBoxListWithCheckAll { Top = 120, Height = 100, Width = 200 };
                inputs.Controls.AddRange(new Control[]
                {
                    new FlatTextBox { Type = FlatTextBoxType.Date, Text = "1-1-2025" },
                    new ChoiceTextBox { Top = 30 },
                    new DetailLabel { Top = 60 },
                    new TrivalentChoice { Top = 90 },
                    list,
                    new NorlaniaGroupBox("Groep") { Top = 230 },
                });
                var tabs = new NorlaniaTab { Dock = DockStyle.Fill };
                tabs.Clear();
                tabs.AddTab(new TabItem("Invoer", inputs));
                tabs.AddTab(new TabItem("Melding", new MessagePanel("Let op")));
                form.Controls.Add(tabs);

                form.Show();
                list.Add("een", 1);
                // Pumping lets layout and painting run after Show, so Visible reflects the
                // selected tab.
                Ui.Pump(300);
                Assert.True(inputs.Visible);
                tabs.SelectedTab = 1;
                Ui.Pump(300);
                Assert.False(inputs.Visible);
                form.Close();
            }
        }

        [Fact]
        public void RemovingAnEarlierTabKeepsTheSelectedTab()
        {
            var tabs = new NorlaniaTab();
            var third = new TabItem("Drie");
            tabs.Clear();
            tabs.AddTab(new TabItem("Een"));
            tabs.AddTab(new TabItem("Twee"));
            tabs.AddTab(third);
            // Index 2 is the third tab. After index 0 is removed, the selection is expected to
            // move to index 1, still on the same TabItem.
            tabs.SelectedTab = 2;

            tabs.RemoveTab(0);

            Assert.Same(third, tabs[tabs.SelectedTab]);
        }

        [Fact]
        public void RemovedControlMayStillMove()
        {
            var panel = new NorlaniaScrollablePanel();
            var label = new Label();
            panel.AddControl(label);
            panel.RemoveControl(label);

            // Moving the removed label must not affect the panel; its count stays 0.
            label.Top = 40;

            Assert.Equal(0, panel.ControlCount);
        }

        [Fact]
        public void PreviewZoomsBeforeItsDocumentsAndTurnsToTheFirstPage()
        {
            using (var form = new Form())
            {
                var preview = new NorlaniaPrintPreview { Dock = DockStyle.Fill };
                form.Controls.Add(preview);
                form.Show();

                // Zooming works before any documents are set, and an empty document list still
                // gives one page.
                Assert.True(preview.ZoomIn());
                preview.DocumentList = new List<PrintableDocument>();
                Assert.True(preview.GotoFirstPage());
                Assert.Equal(1, preview.PageCount);
                form.Close();
            }
        }
    }
}
