using System;
using System.Windows.Forms;
using Internationalization;

namespace SolneTec.Modules
{
    /// <summary>
    /// Shows Exact Online's login page. When the browser is about to go to the redirect address with a
    /// "code" in its query, GetCodeExactOnline gets that code and the window closes.
    /// </summary>
    public class ExactOnlineLoginForm : Form
    {
        private readonly WebBrowser _webBrowser;

        public event Action<string> GetCodeExactOnline;

        public ExactOnlineLoginForm(string url)
        {
            Text = I.T("Inloggen bij Exact Online");
            Width = 800;
            Height = 700;
            StartPosition = FormStartPosition.CenterScreen;

            _webBrowser = new WebBrowser { Dock = DockStyle.Fill, ScriptErrorsSuppressed = true };
            _webBrowser.Navigating += OnNavigating;
            Controls.Add(_webBrowser);

            _webBrowser.Navigate(url);
        }

        private void OnNavigating(object sender, WebBrowserNavigatingEventArgs e)
        {
            string code = System.Web.HttpUtility.ParseQueryString(e.Url.Query).Get("code");
            if (!string.IsNullOrEmpty(code))
            {
                // The redirect address itself needn't load.
                e.Cancel = true;
                GetCodeExactOnline?.Invoke(code);
                DialogResult = DialogResult.OK;
                Close();
            }
        }
    }
}
