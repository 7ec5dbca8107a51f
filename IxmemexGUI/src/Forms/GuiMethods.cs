/*
 * Builds and fills standard WinForms controls with shared sizes, colours and fonts, and holds
 * small helpers for dialogs, forms, images and document trees. Sizes are given at 100% DPI and
 * passed through DpiAwareX or DpiAwareY, so every factory scales to the monitor. Buttons from
 * CreateButton are linked through their back colour: SetIcon draws the icon in the dark shade of
 * the current back colour, and SetBackColor later swaps exactly that shade for the dark shade of
 * the new colour. The document tree helpers group Document objects into folder nodes keyed by
 * their subfolder path, creating missing parent folders on demand.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Norlania.DataAccess;
using Norlania.GUI;
using Norlania.Library;
using Internationalization;
using Ookii.Dialogs.WinForms;
using SolneTec.BusinessLayer;
using SolneTec.BusinessLayer.Entities;
using SolneTec.BusinessLayer.Entities.Lists;
using SolneTec.Modules.Documents;
using Color = System.Drawing.Color;

#nullable enable

namespace Ixmemex.GUI.Forms
{
    public static class GuiMethods
    {
        /// <summary>
        /// Clears the combo box and refills it with the Id of each active employee, read fresh
        /// through EmployeeList.ReadActiveEmployees on every call.
        /// </summary>
        public static void FillComboBoxWithEmployees(ComboBox comboBox)
        {
            comboBox.BeginUpdate();
            // Sorted is turned on before the items are added, so the Ids end up in order without a
            // separate sort step.
            comboBox.Sorted = true;
            comboBox.Items.Clear();

            var employeeList = new EmployeeList();

            employeeList.ReadActiveEmployees();

            foreach (var employee in employeeList)
            {
                comboBox.Items.Add(employee.Id);
            }

            comboBox.EndUpdate();
        }

        /// <summary>
        /// Vult comboBox met alle bestanden uit directory die voldoen aan searchPattern
        /// </summary>
        public static void FillComboBoxWithFiles(ComboBox comboBox, string directory, string searchPattern)
        {
            // All three arguments are required; the exception carries no parameter name, so the
            // caller cannot tell which one was null.
            if (comboBox == null || directory == null || searchPattern == null)
            {
                throw new ArgumentNullException();
            }

            try
            {
                var dir = new DirectoryInfo(directory);
                var files = dir.GetFiles(searchPattern);
                // BeginUpdate comes after GetFiles, so a missing directory throws before updating
                // starts and never leaves the combo box stuck without EndUpdate. Existing items
                // are not cleared; matching file names are appended.
                comboBox.BeginUpdate();

                foreach (var fi in files)
                {
                    comboBox.Items.Add(fi.Name);
                }

                comboBox.EndUpdate();
            }
            catch (DirectoryNotFoundException)
            {
                // Only a missing directory is handled here; other exceptions from DirectoryInfo or
                // GetFiles reach the caller.
                MessageBox.Show(I.T("Kan directory '{0}' niet vinden.", directory));
            }
        }

        /// <summary>
        /// The text starts as the default country's short code, and the choices are every country's
        /// short code sorted alphabetically.
        /// </summary>
        public static void FillChoiceBoxWithCountries(ChoiceTextBox choiceTextBox)
        {
            choiceTextBox.Text = CountryLogic.DefaultCountry.Short;

            foreach (var country in CountryLogic.GetAllCountries().Values.OrderBy(country => country.Short))
            {
                choiceTextBox.AddChoice(country.Short);
            }
        }

        /// <summary>
        /// Returns the x position just past the link text: the label's Left plus the measured width
        /// of its text in its own font, plus a scaled margin of 15, so the next control can be
        /// placed right after it.
        /// </summary>
        public static int GetLinkLabelRight(LinkLabel link)
        {
            return link.Left + TextRenderer.MeasureText(link.Text, link.Font).Width + DpiAwareX(15);
        }

        /// <summary>
        /// The smaller overloads fill in defaults of a scaled 300 wide and 20 high and pass
        /// everything to the five-argument version.
        /// </summary>
        public static RadioButton CreateRadioButton(string text)
        {
            var defaultWidth = DpiAwareX(300);
            var defaultHeight = DpiAwareY(20);

            return CreateRadioButton(text, 0, 0, defaultWidth, defaultHeight);
        }

        public static RadioButton CreateRadioButton(string text, int left, int top)
        {
            var defaultWidth = DpiAwareX(300);
            var defaultHeight = DpiAwareY(20);

            return CreateRadioButton(text, left, top, defaultWidth, defaultHeight);
        }

        public static RadioButton CreateRadioButton(string text, int left, int top, int width)
        {
            var defaultHeight = DpiAwareY(20);

            return CreateRadioButton(text, left, top, width, defaultHeight);
        }

        public static RadioButton CreateRadioButton(string text, int left, int top, int width, int height)
        {
            return new RadioButton
            {
                Text = text,
                Left = left,
                Top = top,
                Width = width,
                Height = height,
                UseMnemonic = false   // Anders zie je geen underscore in een radiobutton. We hebben geen shortcutkeys.
            };
        }

        /// <summary>
        /// A width or height of zero or less, including the default -1, is replaced by the scaled
        /// default of 300 by 20.
        /// </summary>
        public static CheckBox CreateCheckBox(string text, int left, int top, int width = -1, int height = -1)
        {
            if (width <= 0)
            {
                width = DpiAwareX(300);
            }

            if (height <= 0)
            {
                height = DpiAwareY(20);
            }

            return new CheckBox
            {
                Text = text,
                FlatStyle = FlatStyle.Flat,
                UseMnemonic = false,   // Om underscore te kunnen gebruiken in teksten (zie ook radio buttons)
                Left = left,
                Top = top,
                Width = width,
                Height = height
            };
        }


        public static Label CreateLabel(string text, int left = 0, int top = 0)
        {
            return new Label
            {
                Top = top,
                Left = left,
                Text = text,
                AutoSize = true,
                UseMnemonic = false   // Anders zie je geen underscore in een label.
            };
        }

        public static FlatTextBox CreateTextBox(int left, int top, int width, int height)
        {
            return new FlatTextBox
            {
                Top = top,
                Left = left,
                Width = width,
                Height = height
            };
        }

        public static FlatTextBox CreateTextBox(int left, int top, int width)
        {
            var height = DpiAwareY(20);

            return CreateTextBox(left, top, width, height);
        }

        public static FlatTextBox CreateTextBox(int left = 0, int top = 0)
        {
            var defaultWidth = DpiAwareX(300);

            return CreateTextBox(left, top, defaultWidth);
        }

        public static ChoiceTextBox CreateChoiceBox(int left, int top, int width)
        {
            return new ChoiceTextBox
            {
                Height = DpiAwareY(20),
                Top = top,
                Left = left,
                Width = width
            };
        }

        public static ChoiceTextBox CreateChoiceBox(int left = 0, int top = 0)
        {
            var defaultWidth = DpiAwareX(300);

            return CreateChoiceBox(left, top, defaultWidth);
        }

        public static Button OkButton(int left = 0, int top = 0)
        {
            return OkButton(I.T("OK"), left, top);
        }

        public static Button OkButton(string text, int left, int top)
        {
            var width = DpiAwareX(100);

            return CreateButton(text, left, top, width, NorlaniaColors.OkGreen);
        }

        public static Button CancelButton(int left = 0, int top = 0)
        {
            return CancelButton(I.T("Annuleren"), left, top);
        }

        public static Button CancelButton(string text, int left, int top)
        {
            var width = DpiAwareX(100);

            return CreateButton(text, left, top, width, NorlaniaColors.CancelRed);
        }

        public static Button CreateButton(string text, int left, int top, Color backColor)
        {
            var width = DpiAwareX(100);

            return CreateButton(text, left, top, width, backColor);
        }

        /// <summary>
        /// Unlike CreateButton, this version gets a fixed 6.5 pt font in the current family, no
        /// padding, and no paint or resize handlers, so it has no dark strip and its font does not
        /// change with its height.
        /// </summary>
        public static Button CreateSmallButton(string text, int left, int top, int width, Color backColor)
        {
            var result = new Button
            {
                Text = text,
                TextAlign = ContentAlignment.MiddleLeft
            };

            result.Font = new Font(result.Font.FontFamily, 6.5f);
            result.Top = top;
            result.Left = left;
            result.Width = width;
            result.Height = DpiAwareY(30);
            result.FlatStyle = FlatStyle.Flat;
            result.Padding = new Padding(0);
            result.SetBackColor(backColor);
            result.FlatAppearance.BorderSize = 0;

            return result;
        }

        /// <summary>
        /// Main button factory. Every other CreateButton, OkButton and CancelButton overload ends
        /// up here, so all of them get the paint strip and the font switch below.
        /// </summary>
        public static Button CreateButton(string text, int left, int top, int width, Color backColor)
        {
            var result = new Button
            {
                Text = text,
                TextAlign = ContentAlignment.MiddleLeft,
                Font = IxmemexFonts.ButtonFont,
                Top = top,
                Left = left,
                Width = width,
                Height = DpiAwareY(30),
                FlatStyle = FlatStyle.Flat,
                FlatAppearance = { BorderSize = 0 }
            };
            result.SetBackColor(backColor);

            // The scaled left padding of 7 keeps the text clear of the 5-wide dark strip that
            // OnButtonPaint draws on the left edge.
            result.Padding = new Padding(DpiAwareX(7), 0, 0, 0);
            // Hooking SizeChanged lets the font follow later height changes, for example a layout
            // that makes the button shorter than the default of 30.
            result.SizeChanged += OnButtonSizeChanged;

            result.Paint += OnButtonPaint;

            return result;
        }

        /// <summary>
        /// Paints a strip in the dark shade of the current back colour along the left edge, scaled
        /// 5 wide and as tall as the button. It runs on every repaint, so the strip follows the
        /// colour after SetBackColor.
        /// </summary>
        static void OnButtonPaint(object sender, PaintEventArgs e)
        {
            if (sender is not Button button) return;
            var g = e?.Graphics;
            if (g == null) return;

            var darkBrush = new SolidBrush(ControlPaint.Dark(button.BackColor));

            g.FillRectangle(darkBrush, new RectangleF(0, 0, DpiAwareX(5), button.Height));
        }

        /// <summary>
        /// A button at the default scaled height of 30 keeps ButtonFont; once it is shorter than a
        /// scaled 29 it switches to NormalFont, and it switches back if it grows again.
        /// </summary>
        static void OnButtonSizeChanged(object sender, EventArgs e)
        {
            if (sender is not Button button)
                return;
            
            button.Font = button.Height < DpiAwareY(29) ? IxmemexFonts.NormalFont : IxmemexFonts.ButtonFont;
        }

        public static Button CreateButton(
            string text,
            int left,
            int top,
            Color backColor,
            SvgIcon icon)
        {
            var width = DpiAwareX(100);

            return CreateButton(text, left, top, width, backColor, icon);
        }

        public static Button CreateButton(
            string text,
            int left,
            int top,
            int width,
            Color backColor,
            SvgIcon icon)
        {
            // The back colour is set before SetIcon, so the icon is drawn in the dark shade of the
            // final colour, and SetBackColor can later find and recolour that shade.
            var result = CreateButton(text, left, top, width, backColor);

            result.SetIcon(icon);

            return result;
        }

        /// <summary>
        /// The icon image is drawn in ControlPaint.Dark of the button's current BackColor, so it
        /// matches the strip from OnButtonPaint, and it is placed left of the text.
        /// </summary>
        public static void SetIcon(this Button button, SvgIcon icon)
        {
            button.Image = icon.GetImage(ControlPaint.Dark(button.BackColor));
            button.TextImageRelation = TextImageRelation.ImageBeforeText;
            button.TextAlign = ContentAlignment.MiddleLeft;
            button.ImageAlign = ContentAlignment.MiddleLeft;

            // A single-line caption gets a leading space as a gap between icon and text.
            // Multi-line captions are left as they are, and calling this twice adds a second
            // space.
            if (!button.Text.Contains("\n"))
            {
                button.Text = " " + button.Text;
            }
        }

        /// <summary>
        /// Shows the form without blocking. A null or disposed form is ignored, and an invalid
        /// owner falls back to an unowned Show.
        /// </summary>
        public static void ShowForm(Form form, Form? owner)
        {
            if (form == null || form.IsDisposed) return;

            if (owner == null || owner.IsDisposed)
            {
                form.Show();
            }
            else
            {
                form.Show(owner);

                // Dit is nodig om als de owner.Owner een topmost is en wordt geklikt naast de form
                // dat de owner niet eerder toplevel wordt dan zijn owner.
                form.FormClosed += (sender, e) => (sender as Form)?.Owner?.Activate();
            }

            // Resizing runs after Show, so the form's final bounds are known when it is kept on
            // screen.
            if (form is IxmemexForm ixmemexForm)
            {
                ixmemexForm.ResizeToStayOnScreen(true);
            }
        }

        /// <summary>
        /// Opens the newer-style print dialog with page ranges, selection and current page
        /// disabled, so only printer and copies can be picked.
        /// </summary>
        public static bool ShowPrinterDialog(out PrinterSettings printerSettings)
        {
            using var printDialog = new PrintDialog();
            printDialog.AllowCurrentPage = false;
            printDialog.AllowSelection = false;
            printDialog.AllowSomePages = false;
            printDialog.UseEXDialog = true;

            var result = printDialog.ShowDialog();
            // printerSettings is always filled in, even after Cancel; only the return value tells
            // whether the user confirmed.
            printerSettings = printDialog.PrinterSettings;
            return result == DialogResult.OK;
        }


        /// <summary>
        /// Zorgt ervoor dat op hoge resoluties zaken niet te klein zijn en op lage resoluties niet te groot (aangepast aan monitor DPI).
        /// </summary>
        /// <param name="x">De breedte die bij 100% DPI gebruikt zou worden.</param>
        /// <returns>De breedte die nu feitelijk moet worden gebruikt.</returns>
        public static int DpiAwareX(int x)
        {
            return Dpi.Instance.DpiAwareX(x);
        }

        public static int DpiAwareY(int y)
        {
            return Dpi.Instance.DpiAwareY(y);
        }

        /// <summary>
        /// Maakt een groupbox aan op de plaats onder bovenkant 'top'. Zet deze in 'parent'.
        /// </summary>
        /// <param name="caption">De tekst bovenaan de groupbox.</param>
        /// <param name="top">De Y-positie van de bovenkant. De X-positie wordt berekend met behulp van parent.</param>
        /// <param name="parent">De groupbox wordt op deze scrollable panel geplaatst, en voor de positie en breedte wordt rekening gehouden met de breedte van deze scrollable panel.</param>
        public static NorlaniaControlBox CreateGroup(string caption, int top, NorlaniaScrollablePanel parent)
        {
            var group = new NorlaniaControlBox();
            group.Caption = caption;
            group.Top = top;
            group.Left = DpiAwareX(5);
            // Leaves the same margin on both sides: with a parent client width of 600 and a Left
            // of 5, the width becomes 600 - 10 = 590. The left and right anchors then keep those
            // margins when the panel is resized.
            group.Width = parent.ClientSize.Width - 2 * group.Left;
            group.Anchor = AnchorStyles.Right | AnchorStyles.Left | AnchorStyles.Top;

            parent.AddControl(group);

            return group;
        }

        /// <summary>
        /// Opens a folder browser dialog. If you pass in a FlatTextBox, the picked folder becomes its content.
        /// </summary>
        /// <param name="textBox">Optional: TextBox in which the chosen folder location is typed.</param>
        public static string? SelectFolder(FlatTextBox? textBox = null, IWin32Window? owner = null)
        {
            // The dialog opens on the text box's folder when it holds non-blank text, with
            // environment variables expanded so the dialog gets a real path.
            var folderBrowser = new VistaFolderBrowserDialog();

            if (!string.IsNullOrWhiteSpace(textBox?.Text))
            {
                // If the textbox is filled with an environment variable, e.g. "%USERPROFILE%\\Desktop", expand it first.
                folderBrowser.SelectedPath = Environment.ExpandEnvironmentVariables(textBox.Text);
            }

            var result = owner == null ?
                folderBrowser.ShowDialog() :
                folderBrowser.ShowDialog(owner);

            if (result == DialogResult.OK && textBox != null)
            {
                // On OK the text box gets the chosen path with environment variables filled back
                // in through PathTools, while the return value below is the raw selected path, or
                // null when the dialog was not confirmed.
                textBox.Text = PathTools.FillEnvironmentVariablesIn(folderBrowser.SelectedPath);
            }

            return result != DialogResult.OK ? null : folderBrowser.SelectedPath;
        }

        public static bool AskDate(string question, DateTime defaulValue, out DateTime date)
        {
            InputBox box = new()
            {
                ValueType = FlatTextBoxType.Date,
                Question = question,
                Value = defaulValue
            };

            // Only Cancel counts as a refusal; any other dialog result is taken as accepted and
            // box.Value is cast to DateTime.
            if (box.ShowDialog() == DialogResult.Cancel)
            {
                date = DateTime.MinValue;
                return false;
            }

            date = (DateTime)box.Value;
            return true;
        }

        public static void CheckAll(this CheckedListBox checkedListBox, bool check = true)
        {
            for (var i = 0; i < checkedListBox.Items.Count; i++)
            {
                checkedListBox.SetItemChecked(i, check);
            }
        }

        public static void CheckNone(this CheckedListBox checkedListBox)
        {
            checkedListBox.CheckAll(false);
        }

        /// <summary>
        /// Bereken de hoogte van het label indien deze het ingestelde text zou krijgen, hierbij wordt rekening gehouden met de huidige font en breedte.
        /// </summary>
        public static int CalculateLabelHeight(Label label, string text)
        {
            // Measures the text wrapped at the label's width minus its horizontal padding, with
            // 1000 as the height limit, then adds the vertical padding back. A label 200 wide with
            // 5 padding on each side wraps the text at 190.
            using var g = label.CreateGraphics();

            var size = TextRenderer.MeasureText(g, text, label.Font,
                new Size(label.Width - label.Padding.Horizontal, 1000),
                TextFormatFlags.WordBreak);

            return size.Height + label.Padding.Vertical;
        }

        /// <summary>
        /// A null button is ignored. The old colour is read first because it is needed to find the
        /// icon pixels that must be recoloured.
        /// </summary>
        public static void SetBackColor(this Button button, Color newBackColor)
        {
            if (button == null) return;
            var oldBackColor = button.BackColor;

            button.BackColor = newBackColor;
            // The hover colour is always derived from the new colour, so it stays a lighter
            // version of whatever the button shows.
            button.FlatAppearance.MouseOverBackColor = ControlPaint.LightLight(newBackColor);

            // Swaps the icon's dark-of-old-colour pixels for dark-of-new-colour pixels, so the
            // icon keeps matching the colour SetIcon drew it in.
            if (button.Image != null)
            {
                button.Image = ReplaceOneColor(button.Image,
                    ControlPaint.Dark(oldBackColor),
                    ControlPaint.Dark(newBackColor));
            }
        }

        /// <summary>
        /// Returns a new bitmap of the same size in which only pixels exactly equal to oldColor
        /// become newColor; the source image is not changed. A ColorMap matches exact values only,
        /// so blended edge pixels keep their colour.
        /// </summary>
        public static Image ReplaceOneColor(this Image image, Color oldColor, Color newColor)
        {
            var colorMap = new ColorMap
            {
                OldColor = oldColor,
                NewColor = newColor
            };

            Image result = new Bitmap(image.Width, image.Height);

            using var g = Graphics.FromImage(result);

            using var imageAttributes = new ImageAttributes();

            imageAttributes.SetRemapTable(new[] { colorMap });
            var rct = new Rectangle(Point.Empty, image.Size);

            g.DrawImage(image, rct, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, imageAttributes);

            return result;
        }

        /// <summary>
        /// Only the panel's direct child controls get the new margin; nested children are not
        /// changed.
        /// </summary>
        public static void SetControlMargins(this Panel panel, Padding newMargin)
        {
            foreach (Control control in panel.Controls)
            {
                control.Margin = newMargin;
            }
        }

        /// <summary>
        /// Rebuilds the tree from scratch under one root node named after path, holding only the
        /// documents that match predicate.
        /// </summary>
        public static void PopulateTreeViewWithDocuments(TreeView treeView, string path, Func<Document, bool> predicate)
        {
            treeView.Nodes.Clear();

            TreeNode mainTreeNode = new(path, 0, 0);
            var documents = FolderManagement.GetDocuments(path, true).Where(predicate);
            PopulateTreeNodeWithDocuments(mainTreeNode, documents);

            // Large result sets, more than 30 documents, open only the root level; smaller ones
            // are fully expanded.
            if (documents.Count() > 30) mainTreeNode.Expand();      // Hardcoded, meh
            else mainTreeNode.ExpandAll();

            treeView.Nodes.Add(mainTreeNode);
        }

        static void PopulateTreeNodeWithDocuments(TreeNode mainNode, IEnumerable<Document> documents)
        {
            foreach (var document in documents.OrderBy(doc => doc, new TemplatesComparer()))
            {
                // A subfolder ending in ".combine" becomes one leaf node directly under the root,
                // added once thanks to the Find check, and its documents are not listed one by
                // one.
                if (document.SubFolder != null && document.SubFolder.EndsWith(".combine"))
                {
                    if (mainNode.Nodes.Find(document.SubFolder, true) is not { Length: >0 })
                        mainNode.Nodes.Add(document.SubFolder, document.SubFolder, 2, 2);
                }
                else
                {
                    // Every other document becomes a leaf under the node for its subfolder, which
                    // FindNode creates if it does not exist yet.
                    var node = FindNode(document.SubFolder);
                    var childNode = new TreeNode(document.Name, 1, 1);
                    node.Nodes.Add(childNode);
                }
            }

            // Folder nodes use the full subfolder path as key and are searched in all descendants.
            // A missing node is created under its parent, found or created recursively, and
            // labelled with just the last part of the path. For "A\B" the node "A" is made first,
            // then "B" under it. The recursion stops at a blank path, which maps to the root, or
            // at a node that already exists.
            TreeNode? FindNode(string subFolder)
            {
                if (string.IsNullOrWhiteSpace(subFolder)) return mainNode;   // Top level

                if (mainNode.Nodes.Find(subFolder, true) is not { Length: > 0 } nodes)
                {
                    var parent = PathTools.GetParent(subFolder);
                    var parentNode = FindNode(parent);

                    var nodeText = PathTools.RemoveBasePath(subFolder, parent);
                    var directoryNode = parentNode.Nodes.Add(subFolder, nodeText, 0, 0);

                    return directoryNode;
                }

                return nodes[0];
            }
        }
    }
}
