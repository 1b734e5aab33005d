/*
 * Covers both ways the main window gets trade-site credentials: a live login that fails without a
 * browser, and credentials kept in settings. A failed login must close its form, open a failure
 * message and leave no session id stored. Kept credentials must reach the trade monitor, both as
 * fields and as cookies.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace JalbeLio.Tests
{
    public class TradeLoginTests : FormTest
    {
        [Fact]
        public void Login_WithoutABrowser_FailsCleanly_AndTheMainWindowSaysSo()
        {
            var main = new Main();
            main.Show();
            var login = main.OpenTradeLogin(true);

            Assert.True(Pump(() => login.IsDisposed, 10000), "the form closes");
            Assert.True(Pump(() => Application.OpenForms.Cast<Form>().Any(f => f is ShowMsg msg && msg.LabelInfo.Text == "Login to the trade site failed."), 2000));
            Assert.Null(main.Settings.GetTradeCredentials().PoeSessionId);
        }

        [Fact]
        public void KeptCredentials_ReachTheMonitor_WithoutLoggingInAgain()
        {
            // A separate Main writes the credentials, so the second Main can only get them by
            // loading them from the settings.
            new Main().Settings.SetTradeCredentials(new PoeTradeCredentials { PoeSessionId = "sess-9", CfClearance = "cf-9", PoeToken = "tok-9" });

            var main = new Main();
            main.ApplyTradeCredentials();

            Assert.Equal("sess-9", main.TradeMonitor.PoeSessionId);
            Assert.Equal("cf-9", main.TradeMonitor.CfClearance);
            Assert.Equal("tok-9", main.TradeMonitor.PoeToken);
            // Only the session id and the clearance value become cookies; the token does not
            // appear in the cookie header.
            Assert.Equal("POESESSID=sess-9; cf_clearance=cf-9", main.TradeMonitor.cookieContainer.GetCookieHeader(new Uri(StubSites.Address + "/api/trade/live/x/y")));
        }
    }
}
