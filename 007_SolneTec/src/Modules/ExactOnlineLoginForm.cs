using System;
using System.Windows.Forms;
using Internationalization;

namespace SolneTec.Modules
{
    /// <summary>
    /// Shows Exact Online's login page. When the browser is sent on to the redirect address with a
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
            _webBrowser.Navigated += OnNavigated;
            Controls.Add(_webBrowser);

            _webBrowser.Navigate(url);
        }

        private void OnNavigated(object sender, WebBrowserNavigatedEventArgs e)
        {
            string code = System.Web.HttpUtility.ParseQueryString(e.Url.Query).Get("code");
            if (!string.IsNullOrEmpty(code))
            {
                GetCodeExactOnline?.Invoke(code);
                DialogResult = DialogResult.OK;
                Close();
            }
        }
    }
}
