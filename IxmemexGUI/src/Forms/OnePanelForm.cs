/*
 * A dialog that hosts one input control between a HeadPanel title strip and a footer with save and
 * cancel buttons. Setup runs in a fixed order: form settings, head, foot, then the input control
 * docked to fill the space between them. Save runs validation when the hosted control implements
 * IValidateUserInput and closes with OK only when that passes. Cancel closes with Cancel.
 * CaptionColor tints the head and footer together.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Norlania.GUI;
using Internationalization;
using Norlania.BusinessLogic;
using Ixmemex.GUI.Controls;

namespace Ixmemex.GUI.Forms
{
    public class OnePanelForm: IxmemexForm
	{
        private HeadPanel _panelHead;
        protected Panel _panelFoot;
		private Button _buttonOk;
		private Button _buttonCancel;
        protected IxmemexControl _panel;

		public OnePanelForm(IxmemexControl panel)
		{
            _panel = panel;
            InitializeComponent();
		}

        public string Caption
        {
            get
            {
                return _panelHead.Text;
            }
            set
            {
                _panelHead.Text = value;
                // The caption also becomes the window title.
                Text = value;
            }
        }

        public string OkButtonCaption
        {
            get
            {
                return _buttonOk.Text;
            }
            set
            {
                _buttonOk.Text = value;
            }
        }

        public Color CaptionColor
        {
            get
            {
                return _panelHead.ThemeColor;
            }
            set
            {
                _panelHead.ThemeColor = value;
                // The footer gets the same light tint the head uses as its background, so both
                // strips match.
                _panelFoot.BackColor = ControlPaint.LightLight(value);
            }
        }

        private void OnSaveClicked(object sender, EventArgs e)
        {
            // Controls without the interface give null here and are saved with no check.
            IValidateUserInput validateUserInput = _panel as IValidateUserInput;

            if (validateUserInput != null)
            {
                DataValidation dataValidation = validateUserInput.ValidateUserInput();
                // When ShowMessages returns false, returning here keeps the dialog open so the
                // user can correct the input.
                if (!dataValidation.ShowMessages())
                {
                    return;
                }
            }

            DialogResult = DialogResult.OK;
            Close();
        }

        private void OnCancelClicked(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// CaptionColor is set last because its setter touches both _panelHead and _panelFoot,
        /// which exist only after the earlier steps.
        /// </summary>
        private void InitializeComponent()
        {
            InitializeThisForm();
            InitializeHeadPanel();
            InitializeFootPanel();
            InitializeInputPanel();
            CaptionColor = Global.NeutralColor;
        }

        private void InitializeThisForm()
        {
            ClientSize = new Size( _x500, DpiAwareY(450) );
            BackColor = NorlaniaColors.BackgroundColor;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "OnePanelForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = I.T("_______________");
        }

        private void InitializeHeadPanel()
        {
            // The head takes the form's Text, so InitializeThisForm must run first for it to start
            // with that title.
            _panelHead = new HeadPanel
            {
                Dock = DockStyle.Top,
                Height = _y50,
                Text = Text
            };
            Controls.Add(_panelHead);
        }

        private void InitializeFootPanel()
        {
            _panelFoot = new Panel()
            {
                Dock = DockStyle.Bottom,
                Height = _y50,
            };

            Controls.Add(_panelFoot);

            int top = _y10;
            // The OK button is placed _x100 plus _x5 in from the footer's right edge and anchored
            // right, so it stays at that edge when the form is resized.
            _buttonOk = GuiMethods.OkButton(I.T("Opslaan"), _panelFoot.Width - _x100 - _x5, top);
            _buttonOk.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            _buttonOk.Click += OnSaveClicked;
            _panelFoot.Controls.Add(_buttonOk);

            // The cancel button sits to the left of OK by the same offsets.
            _buttonCancel = GuiMethods.CancelButton(_buttonOk.Left - _x100 - _x5, top);
            _buttonCancel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            _buttonCancel.Click += OnCancelClicked;
            _panelFoot.Controls.Add(_buttonCancel);

            // Making it the form's CancelButton lets the Escape key trigger it.
            CancelButton = _buttonCancel;
        }

        private void InitializeInputPanel()
        {
            _panel.Dock = DockStyle.Fill;
            _panel.AutoScroll = true;
            Controls.Add(_panel);
            // Docking is laid out in reverse z-order, so bringing the Fill control to the front
            // docks it after the head and foot; it then takes only the remaining area instead of
            // lying under them.
            _panel.BringToFront();
        }

	}
}
