/*
 * Drives the WinForms windows in-process by finding controls by name with Get and invoking
 * handlers by name with Click. Settings dialogs write through Main.Settings, and a fresh Main
 * reads the values back to prove they were stored. A modal dialog opened from Main blocks inside
 * Click, so WhenOpen arms a timer beforehand that acts on the dialog from within the dialog's own
 * message loop. Other tests cover ShowMsg sizing and timing, theme contrast, SearchEditor
 * validation, pausing event handlers and the clipboard.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace JalbeLio.Tests
{
    public class MainWindowTests : FormTest
    {
        [Fact]
        public void LineNotify_SavesTiersAtOnce_AndTokenOnSave_AcrossRestart()
        {
            // Unticking a box changes main.CrucibleFilter straight away, before Save, while the
            // token is stored only by labelSave_Click.
            var main = new Main();
            using (var dialog = new LineNotify(main))
            {
                Get<CheckBox>(dialog, "checkBoxMap").Checked = false;
                Get<CheckBox>(dialog, "checkBoxUnknown").Checked = false;
                Assert.DoesNotContain(main.CrucibleFilter, f => f.Name == "Unknown");
                Assert.Contains(main.CrucibleFilter, f => f.Name == "Orib");
                Get<TextBox>(dialog, "textBox1").Text = "token-1";
                Click(dialog, "labelSave_Click");
            }

            // A fresh Main loads the settings again, so these asserts pass only if the dialog
            // wrote them.
            var restarted = new Main();
            Assert.True(restarted.Settings.GetCrucibleTierMap());
            Assert.True(restarted.Settings.GetCrucibleTierUnknown());
            Assert.False(restarted.Settings.GetCrucibleTierNova());
            Assert.Equal("token-1", restarted.Settings.GetLineToken());

            using (var dialog = new LineNotify(restarted))
            {
                Assert.False(Get<CheckBox>(dialog, "checkBoxMap").Checked);
            }
        }

        /// <summary>
        /// Acts on the window of the given type once the main window has opened it; a modal
        /// dialog runs its own message loop until it closes.
        /// </summary>
        private static void WhenOpen<T>(Action<T> act) where T : Form
        {
            // A WinForms timer ticks on the UI thread, so it keeps firing while a modal dialog's
            // message loop runs and can reach that dialog.
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                // Only a visible form counts, because the dialog can exist before it is shown.
                var form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
                if (form == null) return;
                // The timer stops before act runs, so a tick during act, or during a dialog that
                // act opens, cannot run it a second time.
                timer.Stop();
                act(form);
            };
            // The timer has to start before the Click that opens the dialog, because that Click
            // does not return until the dialog closes.
            timer.Start();
        }

        private static Main ShownMain()
        {
            var main = new Main();
            main.Show();
            return main;
        }

        [Fact]
        public void LineNotify_FromMain_ShowsTheSavedToken_AndSaveKeepsIt()
        {
            var main = ShownMain();
            main.Settings.SetLineToken("tok-ABC123xyz");
            string shown = null;
            // The dialog must close for the Click on Main below to return, so the act saves after
            // reading the text box.
            WhenOpen<LineNotify>(dialog => { shown = Get<TextBox>(dialog, "textBox1").Text; Click(dialog, "labelSave_Click"); });
            Click(main, "lineNotifyButton_Click");
            Assert.Equal("tok-ABC123xyz", shown);
            // The token survives Save and shows up in a fresh Main.
            Assert.Equal("tok-ABC123xyz", new Main().Settings.GetLineToken());
        }

        [Fact]
        public void LineNotify_FromMain_FilterFollowsEveryTierOnceClosed()
        {
            var main = ShownMain();
            WhenOpen<LineNotify>(dialog =>
            {
                Get<CheckBox>(dialog, "checkBoxMap").Checked = false;
                Get<CheckBox>(dialog, "checkBoxStar").Checked = false;
                Click(dialog, "labelSave_Click");
            });
            Click(main, "lineNotifyButton_Click");
            // After the dialog closes, Main rebuilds CrucibleFilter and filterLabel from the tiers
            // that are still ticked, so Map and Star drop out while the other tiers keep their
            // order.
            Assert.Equal(new[] { "Unknown", "Orib", "Nova", "Sovereign", "Ascended" }, main.CrucibleFilter.Select(f => f.Name));
            Assert.Equal("Crucible tiers notified: Unknown, Orib, Nova, Sovereign, Ascended", Get<Label>(main, "filterLabel").Text);
        }

        [Fact]
        public void EditSearch_FromMain_IsSaved_AfterTheUnknownTierChanged()
        {
            // One saved search is stored before Main starts, so searchList has it at index 0.
            new Main().Settings.SetTradeSearches(new System.Collections.Generic.List<TradeSearchConfig> { new TradeSearchConfig { Name = "s", LocalUrl = "https://www.pathofexile.com/trade/search/Standard/AbC123", PublicUrl = "https://p/1" } });
            var main = ShownMain();
            // The Unknown tier changes and the dialog closes without Save, and only then is the
            // search edited.
            WhenOpen<LineNotify>(dialog => { Get<CheckBox>(dialog, "checkBoxUnknown").Checked = false; dialog.Close(); });
            Click(main, "lineNotifyButton_Click");

            Get<ListBox>(main, "searchList").SelectedIndex = 0;
            WhenOpen<SearchEditor>(editor =>
            {
                Get<TextBox>(editor, "_LocalUrl").Text = "https://www.pathofexile.com/trade/search/Hardcore/NeW456";
                Click(editor, "OkButton_Click");
            });
            Click(main, "editSearchButton_Click");
            // QueryId comes from the last path part of LocalUrl, so NeW456 replaces AbC123.
            Assert.Equal("NeW456", new Main().Settings.GetTradeSearches().Single().QueryId);
        }

        [Fact]
        public void GemSettings_LoadAndSaveOnClose()
        {
            var main = new Main();
            var dialog = new ChangeGemSettings(main);
            dialog.Show();
            Get<ComboBox>(dialog, "comboBoxAltQ").SelectedIndex = 3;
            Get<ComboBox>(dialog, "comboBoxModifier2").SelectedIndex = 2;
            dialog.numericDelay.Value = 120;
            Get<CheckBox>(dialog, "checkBoxActive4").Checked = false;
            Get<CheckBox>(dialog, "checkBoxManualMouse").Checked = false;
            dialog.textBoxWheelClick.Text = "Q";
            dialog.Close();

            // Opening the dialog against a fresh Main proves the values came from storage and not
            // from the first dialog.
            var reopened = new ChangeGemSettings(new Main());
            reopened.Show();
            Assert.Equal(3, Get<ComboBox>(reopened, "comboBoxAltQ").SelectedIndex);
            Assert.Equal(2, Get<ComboBox>(reopened, "comboBoxModifier2").SelectedIndex);
            Assert.Equal(120, reopened.numericDelay.Value);
            Assert.False(Get<CheckBox>(reopened, "checkBoxActive4").Checked);
            // checkBoxActive5 was never touched and is still ticked, so only the box that was
            // changed has moved.
            Assert.True(Get<CheckBox>(reopened, "checkBoxActive5").Checked);
            Assert.False(Get<CheckBox>(reopened, "checkBoxManualMouse").Checked);
            Assert.Equal("Q", reopened.textBoxWheelClick.Text);
            reopened.Close();
        }

        [Fact]
        public void ReleaseNote_OpensOnceFromMain_ShowsShippedNotes_CloseClearsInstance()
        {
            var main = new Main();
            Click(main, "releaseNoteButton_Click");
            // ReleaseNote keeps one Instance, and a second click reuses it instead of opening
            // another window.
            var note = ReleaseNote.Instance;
            Assert.NotNull(note);
            Click(main, "releaseNoteButton_Click");
            Assert.Same(note, ReleaseNote.Instance);
            Assert.Contains("JalbeLio", note.releaseNoteTextBox.Text);
            // Carriage returns are stripped from both sides, because the text box and the file may
            // store line endings differently.
            Assert.Equal(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ReleaseNotes.txt")).Replace("\r", ""), note.releaseNoteTextBox.Text.Replace("\r", ""));
            Click(note, "CloseButton_Click");
            // Closing clears Instance, so the next click makes a new window.
            Assert.Null(ReleaseNote.Instance);
        }

        [Fact]
        public void ShowMsg_FitsMaxWidth_FadesIn_HidesAfterTime_OneAtATime()
        {
            // As the asserts use them, 200 is the widest the message may be, 80 is the opacity it
            // fades to (0.8), and the last argument sets how long it stays before it is disposed.
            var first = new ShowMsg("A long message that has to wrap over several lines to fit the width it is given.", true, 200, 80, 400);
            Assert.True(first.Width <= 200);
            // A height greater than one measured line shows that the text wrapped.
            Assert.True(first.Height > first.MeasureText("x").Height);
            first.Show();
            // The message loop has to run for the fade and hide timers to tick, which Pump allows
            // until the condition holds or the time runs out.
            Assert.True(Pump(() => Math.Abs(first.Opacity - 0.8) < 0.01, 2000), "fades in to the opacity given");
            Assert.True(Pump(() => first.IsDisposed, 3000), "hides after the time given");

            var second = new ShowMsg("one", false, 0, 0, 5000);
            second.Show();
            // Building a new ShowMsg disposes the one already shown, even before the new one is
            // shown, so only one message is ever up at a time.
            var third = new ShowMsg("two", false, 0, 0, 5000);
            Assert.True(second.IsDisposed);
            third.Show();
            Assert.False(third.IsDisposed);
        }

        [Fact]
        public void Main_TellsOfASettingsFileThatCannotBeWritten()
        {
            var main = new Main();
            // A folder named settings.json sits where the file should be, so the next write fails.
            Directory.CreateDirectory(Path.Combine(WorkFolder, "Settings", "settings.json"));
            main.Settings.SetLineToken("x");
            // The failed write is reported to the user in a ShowMsg instead of being thrown.
            Assert.Contains(Application.OpenForms.Cast<Form>(), f => f is ShowMsg msg && msg.LabelInfo.Text.StartsWith("Settings could not be saved"));
        }

        private static System.Collections.Generic.IEnumerable<Control> AllControls(Control parent)
        {
            // The search is depth first, and each control is followed by all of its descendants.
            return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(AllControls(c)));
        }

        [Fact]
        public void Theme_AppliesToMainAndItsDialogs_EveryLabelAndButtonReadable()
        {
            var main = new Main();
            // Main is themed as soon as it is built, without being shown.
            Assert.Equal(Color.FromArgb(30, 30, 30).ToArgb(), main.BackColor.ToArgb());
            var group = Get<MyGroupBox>(main, "searchGroup");
            Assert.Equal(UiTheme.AppBackground, group.AppBackground);
            Assert.Equal(UiTheme.AppInputTextAndBorderColor, group.InputTextAndBorderColor);

            Click(main, "releaseNoteButton_Click");
            // The dialogs are themed as Main.OpenDialog does before it shows them.
            var dialogs = new Form[] { new LineNotify(main), new ChangeGemSettings(main), new SearchEditor() };
            foreach (var dialog in dialogs)
                UiTheme.Apply(dialog);
            foreach (var form in dialogs.Concat(new Form[] { main, ReleaseNote.Instance, main.OpenCurrencyHistory("divine") }))
                foreach (var control in AllControls(form))
                {
                    var back = control.BackColor;
                    // A transparent back (alpha 0) shows its parent's colour, so the loop walks up
                    // the parents until one has a colour.
                    for (var parent = control.Parent; back.A == 0 && parent != null; parent = parent.Parent)
                        back = parent.BackColor;
                    if (control is Label)
                        Assert.False(control.ForeColor.GetBrightness() > 0.5f && back.GetBrightness() > 0.5f, form.Name + "." + control.Name + ": light text on a light back");
                    if (control is Button)
                        Assert.NotEqual(form.BackColor.ToArgb(), control.ForeColor.ToArgb());
                }
        }

        [Fact]
        public void SearchEditor_EmptyUrlKeepsOpen_CloneModePostsUpdate_NothingWrittenBeforeOk()
        {
            var config = new TradeSearchConfig { Name = "s", League1 = "Standard", LocalUrl = "https://www.pathofexile.com/trade/search/Standard/AbC123", PublicUrl = "https://p/1", CloneLocal = "https://old/l", ClonePublic = "https://old/p" };
            var editor = new SearchEditor(config);
            editor.Show();
            // With clone URLs in the config, the OK button reads Post Update once the editor is
            // shown, and Pump waits for that.
            Pump(() => Get<Button>(editor, "_BtnOk").Text == "Post Update", 2000);
            Assert.Equal("Post Update", Get<Button>(editor, "_BtnOk").Text);
            Get<TextBox>(editor, "_LocalUrl").Text = "https://www.pathofexile.com/trade/search/Hardcore/NeW456";
            Get<TextBox>(editor, "_PublicUrl").Text = "";
            Click(editor, "OkButton_Click");
            Assert.Equal(DialogResult.OK, editor.DialogResult);
            Assert.Equal("NeW456", config.QueryId);
            Assert.Equal("Hardcore", config.League);
            // CloneLocal takes the old LocalUrl, not the one just typed.
            Assert.Equal("https://www.pathofexile.com/trade/search/Standard/AbC123", config.CloneLocal);

            var fresh = new TradeSearchConfig();
            var empty = new SearchEditor(fresh);
            empty.Show();
            Get<TextBox>(empty, "_PublicUrl").Text = "https://p/2";
            var closer = new Timer { Interval = 300 };
            // The empty-URL error opens a modal box titled Fejl that would block Click, so the
            // timer closes it.
            closer.Tick += (s, e) => { foreach (Form f in Application.OpenForms.Cast<Form>().ToList()) if (f.Text == "Fejl") f.Close(); };
            closer.Start();
            Click(empty, "OkButton_Click");
            closer.Stop();
            // The editor stays open and the config is unchanged, because nothing typed is written
            // before OK succeeds.
            Assert.Equal(DialogResult.None, empty.DialogResult);
            Assert.Null(fresh.PublicUrl);

            new Main().Settings.SetTradeSearches(new System.Collections.Generic.List<TradeSearchConfig> { config });
            // The list shows each search as Name (League).
            Assert.Equal("s (Hardcore)", Get<ListBox>(new Main(), "searchList").Items[0].ToString());
        }

        [Fact]
        public void EventsPause_ClickHandlerSkippedDuringPause_AndRunsAfter()
        {
            var button = new Button();
            int clicks = 0;
            button.Click += (s, e) => clicks++;

            // SuppressEvents keeps the Click handlers from running until RestoreEvents is called
            // on the object it returns.
            var suppressor = button.SuppressEvents("Click");
            button.PerformClick();
            Assert.Equal(0, clicks);
            suppressor.RestoreEvents("Click");
            button.PerformClick();
            Assert.Equal(1, clicks);

            // Pause suppresses the event for the given ms and then restores it by itself, once
            // Pump lets its timer fire.
            button.Pause("Click", 100);
            button.PerformClick();
            Assert.Equal(1, clicks);
            Pump(() => false, 400);
            button.PerformClick();
            Assert.Equal(2, clicks);

            var all = button.SuppressAllEvents();
            button.PerformClick();
            // Calling RestoreAll twice must not attach the handler twice, so clicks rises by
            // exactly one, to 3.
            all.RestoreAll();
            all.RestoreAll();
            button.PerformClick();
            Assert.Equal(3, clicks);

            // EventTimers pauses the event through its own timer, and after the pause the click
            // counts again, making 4.
            new EventTimers().PauseEvent(button, "Click", 100);
            button.PerformClick();
            Pump(() => false, 400);
            button.PerformClick();
            Assert.Equal(4, clicks);

            // Two timers pausing other events, and one timer pausing twice: every handler comes back.
            var other = new Button();
            var third = new Button();
            int changes = 0, thirdClicks = 0;
            other.TextChanged += (s, e) => changes++;
            third.Click += (s, e) => thirdClicks++;
            new EventTimers().PauseEvent(button, "Click", 100);
            new EventTimers().PauseEvent(other, "TextChanged", 100);
            var twice = new EventTimers();
            twice.PauseEvent(third, "Click", 100);
            // One EventTimers pausing the same event twice must still leave one handler attached
            // afterwards, so thirdClicks ends at 1, not 0 or 2.
            twice.PauseEvent(third, "Click", 100);
            Pump(() => false, 400);
            button.PerformClick();
            other.Text = "changed";
            third.PerformClick();
            // Each handler came back exactly once, so clicks goes from 4 to 5 and the other two
            // counts are 1.
            Assert.Equal((5, 1, 1), (clicks, changes, thirdClicks));
        }

        [Fact]
        public void Clipboard_SetReadBack_ClearedIsGone()
        {
            ClipboardAPI.SetText("whisper ☆ text");
            // Reading the text back as CF_UNICODETEXT keeps the star character intact.
            Assert.Equal("whisper ☆ text", ClipboardAPI.GetText(ClipboardAPI.CF_UNICODETEXT));
            ClipboardAPI.ClearText();
            // After ClearText there is no text, so GetText gives null rather than an empty string.
            Assert.Null(ClipboardAPI.GetText(ClipboardAPI.CF_UNICODETEXT));
        }
    }
}
