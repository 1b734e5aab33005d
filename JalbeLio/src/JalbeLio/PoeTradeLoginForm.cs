/*
 * Hosts a WebView2 browser that opens the site's login page and checks the site's cookies after
 * each completed navigation. Showing the form triggers browser setup and then navigation. Each
 * NavigationCompleted calls ReadCookiesAsync. Once a session cookie appears, the cookies are
 * copied into a CookieContainer, LoginCompleted is raised with true and the form closes. Closing
 * the form or failing to create the browser reports false instead. ReportLogin makes sure only the
 * first outcome is raised.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Windows.Forms;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;
using Newtonsoft.Json;
using JalbeLio.Properties;

namespace JalbeLio
{
    public class PoeTradeLoginForm : Form
    {
        /// <summary>
        /// Its non-empty value is the only sign of a finished login in ReadCookiesAsync.
        /// </summary>
        public string PoeSessionId { get; private set; } = "";

        public string CfClearance { get; private set; } = "";

        public string PoeToken { get; private set; } = "";

        /// <summary>
        /// Replaced only on a successful read; until then it stays empty.
        /// </summary>
        public CookieContainer CookieContainer { get; private set; } = new CookieContainer();

        /// <summary>
        /// Defaults to true, so the parameterless constructor yields a silent form.
        /// </summary>
        public bool SilentMode { get; set; } = true;

        private static string _state = "";
        /// <summary>
        /// Resolved against the working directory on every access, so the browser profile follows
        /// any change of working directory.
        /// </summary>
        private static string WebView2DataFolder => Path.Combine(Directory.GetCurrentDirectory(), "Settings", "WebView2");
        private bool _webViewReady;
        /// <summary>
        /// Makes ReportLogin one-shot, so a success followed by the form's own closing raises only
        /// true.
        /// </summary>
        private bool _loginReported;
        /// <summary>
        /// Stops navigations after a successful read from reading cookies again.
        /// </summary>
        private bool _cookiesExtracted;
        private bool _isNavigating;
        /// <summary>
        /// Set by FormClosing so a navigation that completes during close reads no cookies.
        /// </summary>
        private bool _isClosing;
        private IContainer components;
        private WebView2 _webView;

        protected override bool ShowWithoutActivation => true;

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                // Adds WS_EX_NOACTIVATE so showing or clicking the window never takes focus from
                // the app in front; this pairs with ShowWithoutActivation.
                cp.ExStyle |= 0x08000000;
                return cp;
            }
        }

        public PoeTradeLoginForm()
            : this(true, null)
        {
        }

        public PoeTradeLoginForm(bool silent, Main mainForm)
        {
            SilentMode = silent;
            InitializeComponent();
            Shown += async (sender, e) => await InitializeWebViewAsync();
            // Also fires after ReadCookiesAsync calls Close; ReportLogin(false) is then ignored
            // because success was already reported.
            FormClosing += (sender, e) =>
            {
                _isClosing = true;
                // Closed before the session was read: the login did not happen.
                ReportLogin(false);
            };
        }

        /// <summary>
        /// Raised at most once per form: true when the session cookie is found, false on close or
        /// browser failure.
        /// </summary>
        public event Action<bool> LoginCompleted;

        private static string LoginUrl => SiteAddresses.Resolve("https://www.pathofexile.com/login");

        private static string SiteUrl => SiteAddresses.Resolve("https://www.pathofexile.com/");

        private async System.Threading.Tasks.Task InitializeWebViewAsync()
        {
            try
            {
                Directory.CreateDirectory(WebView2DataFolder);
                // A fixed user data folder keeps cookies on disk between runs, so an earlier login
                // may be found on the first navigation.
                CoreWebView2Environment environment = await CoreWebView2Environment.CreateAsync(null, WebView2DataFolder);
                await _webView.EnsureCoreWebView2Async(environment);
                // Set only after CoreWebView2 exists, so ReadCookiesAsync never reaches it while
                // it is null.
                _webViewReady = true;
                _webView.CoreWebView2.NavigationStarting += (sender, e) => _isNavigating = true;
                // Runs for every completed navigation, including the login page itself and the
                // redirects after credentials are sent.
                _webView.CoreWebView2.NavigationCompleted += async (sender, e) =>
                {
                    _isNavigating = false;
                    await ReadCookiesAsync();
                };
                _state = "login";
                _webView.CoreWebView2.Navigate(LoginUrl);
            }
            catch (Exception)
            {
                // No browser can be had (the WebView2 runtime is missing): the login fails.
                ReportLogin(false);
                Close();
            }
        }

        /// <summary>
        /// Once the site has set the session cookie the user is logged in: the session values are
        /// kept, the login is reported and the form closes.
        /// </summary>
        private async System.Threading.Tasks.Task ReadCookiesAsync()
        {
            if (!_webViewReady || _cookiesExtracted || _isClosing)
            {
                return;
            }
            var cookies = await _webView.CoreWebView2.CookieManager.GetCookiesAsync(SiteUrl);
            // A fresh container per read keeps the public CookieContainer unchanged when no
            // session is found.
            var container = new CookieContainer();
            foreach (CoreWebView2Cookie cookie in cookies)
            {
                container.Add(cookie.ToSystemNetCookie());
                if (cookie.Name == "POESESSID") PoeSessionId = cookie.Value;
                if (cookie.Name == "cf_clearance") CfClearance = cookie.Value;
                if (cookie.Name == "POETOKEN") PoeToken = cookie.Value;
            }
            // No session yet, for example right after the login page loads: wait for the next
            // navigation. The other two properties may already hold values from this read.
            if (string.IsNullOrEmpty(PoeSessionId))
            {
                return;
            }
            CookieContainer = container;
            // Set before Close so later navigation events return early.
            _cookiesExtracted = true;
            _state = "done";
            ReportLogin(true);
            Close();
        }

        private void ReportLogin(bool success)
        {
            if (_loginReported)
            {
                return;
            }
            _loginReported = true;
            LoginCompleted?.Invoke(success);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets up a 900x700 client area centered on screen, with the browser filling it.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            _webView = new WebView2();
            ((ISupportInitialize)_webView).BeginInit();
            SuspendLayout();
            _webView.Dock = DockStyle.Fill;
            _webView.Name = "_webView";
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(900, 700);
            Controls.Add(_webView);
            Name = "PoeTradeLoginForm";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Log in to the trade site";
            ((ISupportInitialize)_webView).EndInit();
            ResumeLayout(false);
        }
    }
}
