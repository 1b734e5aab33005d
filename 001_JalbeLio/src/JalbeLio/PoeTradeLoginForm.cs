using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Windows.Forms;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;
using Newtonsoft.Json;
using JalbeLio.Globalization;
using JalbeLio.Properties;
using JalbeLio.Structures;

namespace JalbeLio
{
    public class PoeTradeLoginForm : Form
    {
        public string PoeSessionId { get; private set; } = "";

        public string CfClearance { get; private set; } = "";

        public string PoeToken { get; private set; } = "";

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
        private bool _loginReported;
        private bool _cookiesExtracted;
        private bool _isNavigating;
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
        {
        }

        public PoeTradeLoginForm(bool silent, Main mainForm)
        {
            SilentMode = silent;
        }

        public event Action<bool> LoginCompleted;
    }
}
