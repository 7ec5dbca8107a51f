/*
 * Shows a modal, topmost notice for each active hour alarm of a case, with a box to stop that
 * alarm from appearing again. ShowHourAlarmIfApplicable passes each alarm to the ShowDialog
 * overload, which stores it in _alarm and fills the message label. OnOkClick then reads _alarm and
 * the box. The OK button is both accept and cancel button, so Enter and Escape also run OnOkClick.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Norlania.GUI;
using Internationalization;
using SolneTec.BusinessLayer;
using SolneTec.BusinessLayer.Entities;

namespace Ixmemex.GUI.Forms
{
    public class HourAlarmForm : IxmemexForm
    {
        private HourAlarm _alarm;
        private Panel panelHead;
        private Label labelHead;
        private Button _buttonOk;
        private System.Windows.Forms.Label _labelMessage;
        private CheckBox _checkIsShown;

        public HourAlarmForm()
        {
            InitializeComponent();
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.panelHead = new System.Windows.Forms.Panel();
            this.labelHead = new System.Windows.Forms.Label();
            this._buttonOk = GuiMethods.OkButton();
            this._labelMessage = new System.Windows.Forms.Label();
            this._checkIsShown = new System.Windows.Forms.CheckBox();
            // 
            // panel_head
            // 
            this.panelHead.BackColor = Global.ActivityDarkColor;
            this.panelHead.Controls.Add(this.labelHead);
            this.panelHead.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelHead.Location = new System.Drawing.Point(0, 0);
            this.panelHead.Name = "panelHead";
            this.panelHead.Size = new System.Drawing.Size(this.DpiAwareX(379), this.DpiAwareY(44));
            this.panelHead.TabIndex = 2;
            // 
            // label_head
            // 
            this.labelHead.AutoSize = true;
            this.labelHead.Font = IxmemexFonts.TitleFont;
            this.labelHead.Location = new System.Drawing.Point(this.DpiAwareX(12), this.DpiAwareY(9));
            this.labelHead.Name = "labelHead";
            this.labelHead.Size = new System.Drawing.Size(this.DpiAwareX(104), this._y25);
            this.labelHead.TabIndex = 0;
            this.labelHead.Text = I.T("Urenmelder");
            // 
            // _buttonOK
            // 
            this._buttonOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this._buttonOk.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._buttonOk.Location = new System.Drawing.Point(this.DpiAwareX(279), this.DpiAwareY(207));
            this._buttonOk.Name = "_buttonOK";
            this._buttonOk.Size = new System.Drawing.Size(this.DpiAwareX(88), this.DpiAwareY(32));
            this._buttonOk.TabIndex = 6;
            this._buttonOk.Text = "OK";
            this._buttonOk.Click += new EventHandler(this.OnOkClick);
            // 
            // _labelMessage
            // 
            this._labelMessage.Location = new System.Drawing.Point(this.DpiAwareX(17), this.DpiAwareY(57));
            this._labelMessage.Name = "_labelMessage";
            this._labelMessage.Size = new System.Drawing.Size(this.DpiAwareX(349), this.DpiAwareY(117));
            this._labelMessage.TabIndex = 7;
            this._labelMessage.Text = "label1";
            // 
            // _checkIsShown
            // 
            this._checkIsShown.Location = new System.Drawing.Point(this.DpiAwareX(17), this.DpiAwareY(177));
            this._checkIsShown.Name = "_checkIsShown";
            this._checkIsShown.Size = new System.Drawing.Size(this.DpiAwareX(250), this.DpiAwareY(21));
            this._checkIsShown.TabIndex = 8;
            this._checkIsShown.Text = I.T("deze melding niet meer tonen");
            // 
            // HourAlarmForm
            // 
            this.AcceptButton = this._buttonOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this._buttonOk;
            this.ClientSize = new System.Drawing.Size(this.DpiAwareX(379), this.DpiAwareY(251));
            this.Controls.Add(this._checkIsShown);
            this.Controls.Add(this._labelMessage);
            this.Controls.Add(this._buttonOk);
            this.Controls.Add(this.panelHead);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "HourAlarmForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = I.T("Urenmelder");
            this.TopMost = true;

        }
        #endregion

        /// <summary>
        /// Only a ticked box marks the alarm as shown and saves it. Hiding ends the modal
        /// ShowDialog, so the caller's loop moves on to the next alarm.
        /// </summary>
        private void OnOkClick(object sender, EventArgs e)
        {
            if (_checkIsShown.Checked)
            {
                _alarm.IsShown = true;
                _alarm.Save();
            }

            Hide();
        }

        /// <summary>
        /// Sets the alarm before showing, which OnOkClick needs.
        /// </summary>
        public void ShowDialog(HourAlarm alarm)
        {
            _alarm = alarm;
            // The form is reused for each alarm, so the box starts unticked for every one.
            _checkIsShown.Checked = false;
            // The alarm's AlarmMessage fills the first line and its Message starts on the next.
            _labelMessage.Text = _alarm.AlarmMessage + Environment.NewLine + _alarm.Message;

            ShowDialog();
        }

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            // Focus returns to OK on every activation, including each reuse of the form, rather
            // than resting on the check box.
            this._buttonOk.Focus();
        }


        /// <summary>
        /// One form is reused and shown modally once for each active alarm, in turn; no form is
        /// created when there are none.
        /// </summary>
        public static void ShowHourAlarmIfApplicable(Guid caseId)
        {
            var alarmIds = Case.GetActiveAlarmIds(caseId);

            if (!alarmIds.Any())
                return;

            HourAlarmForm form = new();

            foreach (var alarmId in alarmIds)
            {
                HourAlarm alarm = new(alarmId);
                form.ShowDialog(alarm);
            }
        }
    }
}
