/*
 * Recolors an already-built WinForms form to a fixed dark palette by walking its control tree on
 * each Apply call. ApplyRecursive records a control's pre-theme colors the first time it sees it,
 * resets it to the system default colors, then dispatches by control type to small styling
 * helpers, and it also handles tool strips, context menus and children. Invalidate calls are
 * collected in a shared repaint queue and run only after the whole tree is styled. MyGroupBox
 * controls also receive the full set of palette colors through their own properties. Dark mode is
 * fixed on, and SetDark ignores its argument.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Microsoft.Web.WebView2.WinForms;

namespace JalbeLio
{
    // Global central "theme" applied after UI build.
    // Swaps the base colors of the hardcoded UI design to a dark theme.
    internal static class UiTheme
    {
        // IMPORTANT: Keep dark mode always ON (no runtime toggling).
        public static bool IsDark { get; private set; } = true;

        public static Color Background = Color.FromArgb(30, 30, 30);
        public static Color Surface    = Color.FromArgb(45, 45, 48);
        public static Color Border     = Color.FromArgb(63, 63, 70);

        public static Color TextPrimary   = Color.Gainsboro;
        public static Color TextSecondary = Color.Silver;
        public static Color TextMuted     = Color.Gray;

        /// <summary>
        /// Same channels as the literal back color given to TextBox and ComboBox controls.
        /// </summary>
        public static Color InputBack = Color.FromArgb(37, 37, 40);
        public static Color InputHover = Color.FromArgb(55, 55, 62);

        public static Color ButtonBack   = Color.FromArgb(51, 51, 55);
        public static Color ButtonHover  = Color.FromArgb(62, 62, 66);
        public static Color ButtonPressed= Color.FromArgb(0, 122, 204);

        public static Color HighlightFore = Color.Black;
        public static Color HighlightBorder = Color.FromArgb(199, 199, 89);

        // Status styles
        public static Color StatusStripBack = Color.FromArgb(45, 45, 48);
        /// <summary>
        /// Also used as the text color for tool strip items whose first recorded fore color was the
        /// system default.
        /// </summary>
        public static Color StatusStripFore = Color.Gainsboro;

        public static Color GroupBoxBorder = Color.FromArgb(63, 63, 70);


        /// <summary>
        /// Pushed into each MyGroupBox and returned by MapFadedColor for shades it treats as faded;
        /// the same (30,30,30) appears as a literal for forms, panels, check boxes and labels.
        /// </summary>
        public static Color AppBackground = Color.FromArgb(30, 30, 30);

        /// <summary>
        /// The light text color that the Apply helpers also write as the literal 0xDD,0xD6,0xC5.
        /// </summary>
        public static Color AppInputTextAndBorderColor = Color.FromArgb(0xDD, 0xD6, 0xC5);

        /// <summary>
        /// This and the following palette fields are copied onto the same-named MyGroupBox
        /// properties by ApplyMy. They are public and writable, so changing one before Apply
        /// changes what group boxes receive.
        /// </summary>
        public static Color AppFadedText_ButtonFrameOrCheckbox = Color.FromArgb(0x39, 0xCC, 0xCC);

        public static Color AppFadedText_ContrastText = Color.FromArgb(0x6F, 0x6F, 0x6F);

        public static Color AppHighlight_LemonChiffon = Color.FromArgb(0xFF, 0xFA, 0xCD);

        public static Color AppHighlight_LightYellow = Color.FromArgb(0xFF, 0xFF, 0xE0);
        public static Color AppHighlight_CreamYellow = Color.FromArgb(0xFF, 0xF6, 0xC5);
        public static Color AppHighlight_PaleGoldenrod = Color.FromArgb(0xEE, 0xE8, 0xAA);
        public static Color AppHighlight_Khaki = Color.FromArgb(0xF0, 0xE6, 0x8C);

        public static Color AppBlue_PowderBlue = Color.FromArgb(0xB0, 0xE0, 0xE6);

        public static Color AppWhite_SoftWhite = Color.FromArgb(0xE7, 0xE7, 0xE7);
        public static Color AppWhite_AliceBlue = Color.FromArgb(0xF0, 0xF8, 0xFF);
        public static Color AppWhite_Lavender = Color.FromArgb(0xE6, 0xE6, 0xFA);

        public static Color AppGreen_LightGreenish = Color.FromArgb(0xE0, 0xFF, 0xD0);
        public static Color AppGreen_LawnGreen = Color.FromArgb(0x76, 0xD2, 0x57);
        /// <summary>
        /// IsNearGreen compares against this exact value.
        /// </summary>
        public static Color AppGreen_WoodsGreen = Color.FromArgb(0x1F, 0x5A, 0x27);

        public static Color AppPink_SoftPink = Color.FromArgb(0xFF, 0xAB, 0xC8);
        public static Color AppPink_LightPink = Color.FromArgb(0xFF, 0xC0, 0xCB);
        public static Color AppPink_BoldPink = Color.FromArgb(0xFF, 0x00, 0x80);

        /// <summary>
        /// Matched case-insensitively, so a button named "accept" also counts; a button listed here
        /// gets the solid green primary look whatever its original back color was.
        /// </summary>
        private static readonly HashSet<string> _primaryButtonNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "button4", "Accept", "AskButton", "ActivateExilebndrToggle"
        };

        private static readonly HashSet<string> _reservedNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        private static readonly HashSet<string> _ignoreOrigStoreNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "GameFocusWarningPanel", "findTextBox"
        };

        /// <summary>
        /// Colors that WebView2 controls and the control named remoteDebugging are forced back to
        /// on each pass, kept as ARGB ints.
        /// </summary>
        private static readonly int _webViewOrigBg = Rgb(51, 65, 85);
        private static readonly int _webViewOrigFg = Rgb(255, 224, 192);
        /// <summary>
        /// Kept as ints so comparisons use ToArgb; Color equality also compares whether a color is
        /// named, so Color.LightCyan and FromArgb with the same channels are not equal.
        /// </summary>
        private static readonly int _lightCyanArgb = Color.LightCyan.ToArgb();
        private static readonly int _mediumTurquoiseArgb = Color.MediumTurquoise.ToArgb();
        private static readonly int _azureArgb = Color.Azure.ToArgb();
        // Light highlight for the urgent/on state
        private static readonly int _highlightBackArgb = Rgb(255, 255, 192);

        /// <summary>
        /// Looked up once by reflection; GetMethod returns null if ToolStripItem has no non-public
        /// instance method with this name.
        /// </summary>
        private static readonly System.Reflection.MethodInfo _updateUseVisualStylesBackcolorMethod =
            typeof(ToolStripItem).GetMethod("UpdateUseVisualStylesBackcolor", BindingFlags.Instance | BindingFlags.NonPublic);

        /// <summary>
        /// Keyed by control reference; EnsureOrig adds an entry and removes it when the control is
        /// disposed.
        /// </summary>
        private static readonly Dictionary<Control, Orig> _controlOriginals = new Dictionary<Control, Orig>();
        /// <summary>
        /// First-seen colors of tool strip items, filled by ApplyMenuStripItemColor.
        /// </summary>
        private static readonly Dictionary<ToolStripItem, Orig> _toolStripItemOriginals = new Dictionary<ToolStripItem, Orig>();
        /// <summary>
        /// Filled while ApplyRecursive runs and drained by Apply. The same control can be queued
        /// more than once in a pass, for example a WebView2 is added twice, which just invalidates
        /// it twice.
        /// </summary>
        private static readonly List<Action> _repaintQueue = new List<Action>();
        private static readonly HashSet<ToolStripItem> _queuedItems = new HashSet<ToolStripItem>();

        /// <summary>
        /// FlatStyle stays null except for ButtonBase controls, and UseVisualStylesBackColor stays
        /// false except for MyGroupBox.
        /// </summary>
        private class Orig
        {
            public Color BackColor;
            public Color ForeColor;
            public FlatStyle? FlatStyle;
            public bool UseVisualStylesBackColor;
        }

        /// <summary>
        /// Runs before any member of the class is first used.
        /// </summary>
        static UiTheme()
        {
            SetDark(false);
        }

        /// <summary>
        /// Every argument, true or false, leaves IsDark true.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetDark(bool _)
        {
            // Dark is always enabled now; ignore runtime toggles.
            IsDark = true;
        }

        /// <summary>
        /// Packs an opaque color into an int with alpha 255, e.g. Rgb(51, 65, 85). Color.FromArgb
        /// throws ArgumentException for a channel outside 0 to 255.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int Rgb(int r, int g, int b)
        {
            return Color.FromArgb(r, g, b).ToArgb();
        }

        /// <summary>
        /// Exact equality with a FromArgb color, so a named color, a different alpha or a channel
        /// off by one never matches.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool IsNearGreen(Color c)
        {
            // Treat "green-ish" colors as intentional / hardcoded accent/success.
            // Only bypass theme recolor for the known green button.
            return c == AppGreen_WoodsGreen; // ActivateExilebndrToggle button color
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Orig EnsureOrig(Control c)
        {
            // Only the first call for a control records its colors. Later calls return that first
            // snapshot, so running Apply again on the same form still compares against the colors
            // from before any theming. An entry is removed when its control is disposed.
            if (!_controlOriginals.TryGetValue(c, out var o))
            {
                o = new Orig
                {
                    BackColor = c.BackColor,
                    ForeColor = c.ForeColor
                };

                // ButtonBase covers buttons, check boxes and radio buttons.
                if (c is ButtonBase bb)
                    o.FlatStyle = bb.FlatStyle;

                if (c is MyGroupBox gb)
                    o.UseVisualStylesBackColor = gb.UseVisualStylesBackColor;

                _controlOriginals[c] = o;
                // The handler captures c, so removal uses the same key that was added.
                c.Disposed += (sender, e) => _controlOriginals.Remove(c);
            }
            return o;
        }


        /// <summary>
        /// Can be called again on the same form: comparisons use the first snapshot, not colors
        /// left by an earlier pass.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Apply(Form form)
        {
            try
            {
                // Dark is always enabled now.
                IsDark = true;

                ApplyRecursive(form);

                // Flush queued repaints after everything is applied
                var queued = _repaintQueue.ToArray();
                // Cleared before the repaints run, so if one throws, the next Apply does not
                // replay stale entries.
                _repaintQueue.Clear();
                foreach (var repaint in queued)
                    repaint();
            }
            catch
            {
                // Ignore UI theme failures
            }
        }

        /// <summary>
        /// Public, so it can be called on a subtree, but its queued invalidations only run when
        /// Apply next flushes the queue.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ApplyRecursive(Control c)
        {
            if (c == null || c.IsDisposed)
                return;

            // Such a control keeps all its colors and gets no snapshot, but its children are still
            // themed; ToList copies the child collection before the walk.
            if (IsNearGreen(c.BackColor))
            {
                c.Controls.Cast<Control>().ToList().ForEach(ApplyRecursive);
                return;
            }


            // The name test is case-insensitive, so a control named "RemoteDebugging" also counts.
            bool isWebOutput = c is WebView2 || string.Equals(c.Name, "remoteDebugging", StringComparison.OrdinalIgnoreCase);

            // Global: restyle everything (except WebView2/remoteDebugging which we restore to their baseline colors).
            var o = EnsureOrig(c);

            if (isWebOutput)
            {
                c.BackColor = Color.FromArgb(_webViewOrigBg);
                c.ForeColor = Color.FromArgb(_webViewOrigFg);
                _repaintQueue.Add(c.Invalidate);
            }
            else
            {
                // Every other control is reset to the system defaults first, so a type with no
                // branch below, such as a ListBox, ends up with those default colors.
                c.BackColor = Control.DefaultBackColor;
                c.ForeColor = Control.DefaultForeColor;

                _repaintQueue.Add(c.Invalidate);
            }



            EnsureOrig(c);

            // WebView2 can be replaced after init; always force back to its baseline colors.
            if (isWebOutput)
            {
                try
                {
                    c.BackColor = Color.FromArgb(_webViewOrigBg);
                    c.ForeColor = Color.FromArgb(_webViewOrigFg);
                }
                catch { }

                _repaintQueue.Add(c.Invalidate);
                // After the children are themed, the return skips the type dispatch and the
                // context menu handling below.
                c.Controls.Cast<Control>().ToList().ForEach(ApplyRecursive);
                return;
            }

            if (c is Form f)
            {
                // Same values as AppBackground and AppInputTextAndBorderColor, written as
                // literals.
                f.BackColor = Color.FromArgb(30, 30, 30);
                f.ForeColor = Color.FromArgb(0xDD, 0xD6, 0xC5);
                _repaintQueue.Add(c.Invalidate);
            }
            else if (c is Panel || c is FlowLayoutPanel || c is TableLayoutPanel)
            {
                Color panelBack = Color.FromArgb(30, 30, 30);
                Color panelFore = Color.FromArgb(0xDD, 0xD6, 0xC5);

                c.BackColor = panelBack;
                c.ForeColor = panelFore;
                _repaintQueue.Add(c.Invalidate);
            }
            else if (c is MyGroupBox gb)
            {
                ApplyMy(gb);
            }
            else if (c is Button b)
            {
                // o holds the colors from before the reset, so primary detection sees the original
                // back color.
                ApplyButton(b, o);
            }
            else if (c is CheckBox cb)
            {
                ApplyCheckBox(cb, o);
            }
            else if (c is RadioButton rb)
            {
                ApplyRadioButton(rb, o);
            }
            else if (c is ComboBox cmb)
            {
                // ComboBox final pass (flat like other Inputs)
                ApplyComboBox(cmb, o);
            }
            else if (c is TextBox tb)
            {
                ApplyInput(tb, o);
            }
            else if (c is Label lbl)
            {
                ApplyLabel(lbl, o);
            }
            else if (c is StatusStrip ss)
            {
                ApplyStatusStrip(ss);
            }


            // Not part of the else-if chain. StatusStrip and MenuStrip derive from ToolStrip, so a
            // status strip gets ApplyStatusStrip and then this pass over its items.
            if (c is MenuStrip || c is ToolStrip)
            {
                ApplyMenuStrip(c);
            }

            // A context menu is not in Controls, so it would not be reached by the child walk; one
            // shared by several controls is restyled once per owner.
            if (c.ContextMenuStrip != null)
                ApplyMenuStrip(c.ContextMenuStrip);

            // Iterates Controls directly, unlike the ToList copies above.
            if (c.HasChildren)
                foreach (Control child in c.Controls)
                    ApplyRecursive(child);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ApplyMenuStrip(Control c)
        {
            // Non-tool-strip controls return here. Only top-level Items are visited; items inside
            // drop-downs are not walked.
            if (!(c is ToolStrip ts))
                return;

            ts.BackColor = StatusStripBack;
            ts.ForeColor = StatusStripFore;

            foreach (ToolStripItem item in ts.Items)
                item.ForeColor = ApplyMenuStripItemColor(item, item.ForeColor);

            _repaintQueue.Add(ts.Invalidate);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ApplyCheckBox(Control cb, Orig o)
        {
            // Same colors as panels, so the box blends into a themed parent.
            cb.ForeColor = Color.FromArgb(0xDD, 0xD6, 0xC5);
            cb.BackColor = Color.FromArgb(30, 30, 30);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ApplyRadioButton(Control rb, Orig o)
        {
            rb.ForeColor = Color.FromArgb(0xDD, 0xD6, 0xC5);
            rb.BackColor = Color.FromArgb(30, 30, 30);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ApplyButton(Button b, Orig o)
        {
            // We assume these "primary" buttons are green already, so we treat them specially.
            bool isPrimary = o.BackColor == Color.FromArgb(44, 110, 73) || _primaryButtonNames.Contains(b.Name);

            b.FlatStyle = FlatStyle.Flat;
            b.FlatAppearance.BorderSize = 0;

            if (isPrimary)
            {
                // E.g. a button named "AskButton" gets a green back, white text and a green
                // border.
                b.BackColor = Color.FromArgb(44, 110, 73);
                b.ForeColor = Color.White;
                b.FlatAppearance.BorderColor = Color.FromArgb(44, 110, 73);
                return;
            }
            else
            {
                // Other buttons show their parent's color through the back, e.g. (30,30,30) from a
                // themed panel.
                b.BackColor = Color.Transparent;
                b.FlatAppearance.BorderColor = Color.FromArgb(44, 110, 73);
                b.ForeColor = Color.FromArgb(0xDD, 0xD6, 0xC5);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ApplyMy(MyGroupBox gb)
        {
            // Returns the snapshot taken in ApplyRecursive, not the default colors set since.
            var o = EnsureOrig(gb);

            // E.g. an original back of Transparent keeps the box transparent; an original
            // DefaultBackColor with UseVisualStylesBackColor false does too. Any other original
            // gives (0x29,0x2D,0x30).
            bool isTransparentPanel = o.BackColor == Color.Transparent
                                      || (o.UseVisualStylesBackColor == false && o.BackColor == Control.DefaultBackColor);

            var c = isTransparentPanel ? Color.Transparent : Color.FromArgb(0x29, 0x2D, 0x30);

            // ApplyRecursive has just reset the back color to the default, so this usually differs
            // and the new color is applied.
            if (gb.BackColor != c && !gb.IsDisposed)
            {
                gb.BackColor = c;
                // Force WinForms to repaint missing areas
                gb.Invalidate();
                // Update paints the invalidated area at once, unlike the queued invalidations,
                // which wait for Apply's flush.
                gb.Update();
            }

            // A transparent box keeps the default fore color set by ApplyRecursive.
            if(!isTransparentPanel)
            {
                gb.ForeColor = Color.FromArgb(0xDD, 0xD6, 0xC5);
            }


            _repaintQueue.Add(gb.Invalidate);

            gb.AppBackground = AppBackground;

            gb.InputTextAndBorderColor = AppInputTextAndBorderColor;

            gb.FadedText_ButtonFrameOrCheckbox = AppFadedText_ButtonFrameOrCheckbox;

            gb.FadedText_ContrastText = AppFadedText_ContrastText;

            gb.AppHighlight_LemonChiffon = AppHighlight_LemonChiffon;

            gb.AppHighlight_LightYellow = AppHighlight_LightYellow;
            gb.AppHighlight_CreamYellow = AppHighlight_CreamYellow;
            gb.AppHighlight_PaleGoldenrod = AppHighlight_PaleGoldenrod;
            gb.AppHighlight_Khaki = AppHighlight_Khaki;

            gb.AppBlue_PowderBlue = AppBlue_PowderBlue;
            // The named colors come back as unnamed colors with the same channels.
            gb.AppBlue_LightCyan = Color.FromArgb(_lightCyanArgb);
            gb.AppBlue_Azure = Color.FromArgb(_azureArgb);
            gb.AppBlue_MediumTurquoise = Color.FromArgb(_mediumTurquoiseArgb);

            gb.AppWhite_SoftWhite = AppWhite_SoftWhite;
            gb.AppWhite_AliceBlue = AppWhite_AliceBlue;
            gb.AppWhite_Lavender = AppWhite_Lavender;

            gb.AppGreen_LightGreenish = AppGreen_LightGreenish;
            gb.AppGreen_LawnGreen = AppGreen_LawnGreen;
            gb.AppGreen_WoodsGreen = AppGreen_WoodsGreen;

            gb.AppPink_SoftPink = AppPink_SoftPink;
            gb.AppPink_LightPink = AppPink_LightPink;
            gb.AppPink_BoldPink = AppPink_BoldPink;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ApplyInput(TextBox tb, Orig o)
        {
            tb.ForeColor = Color.FromArgb(0xDD, 0xD6, 0xC5);

            tb.BackColor = Color.FromArgb(37, 37, 40);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ApplyStatusStrip(StatusStrip ss)
        {
            var o = EnsureOrig(ss);
            // IsDark is only ever set to true in this class, so execution goes on to the color
            // assignments.
            if (!IsDark) { ss.Renderer = null; return; }
            ss.BackColor = StatusStripBack;
            ss.ForeColor = StatusStripFore;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Color ApplyMenuStripItemColor(ToolStripItem item, Color candidate)
        {
            // The first color seen for an item is recorded; later passes read that record, not the
            // item's current color.
            if (!_toolStripItemOriginals.TryGetValue(item, out var o))
            {
                o = new Orig
                {
                    BackColor = item.BackColor,
                    ForeColor = item.ForeColor
                };
                _toolStripItemOriginals[item] = o;
            }
            // E.g. an item first seen with the default fore color gets StatusStripFore on this and
            // every later pass; an item with a custom fore gets candidate, its current color,
            // unchanged.
            return (o.ForeColor == Control.DefaultForeColor) ? StatusStripFore : candidate;
        }


        // ComboBox final pass (flat like other Inputs)
        // - Ignores "*filter*" comboboxes and keeps their original colors
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ApplyComboBox(Control c, Orig o)
        {
            // Name test is a case-insensitive substring match, so "categoryFilterCmb" or
            // "FILTERbox" qualify.
            if (c == null || c.IsDisposed) return;

            // Do NOT restyle "*filter*" comboboxes
            if (!string.IsNullOrEmpty(c.Name) &&
                c.Name.IndexOf("filter", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                // ApplyRecursive already reset this box to defaults, so restoring the snapshot is
                // what keeps its designer colors.
                c.BackColor = o.BackColor;
                c.ForeColor = o.ForeColor;
                return;
            }

            // Always make the collapsed box flat
            if (c is ComboBox cb)
            {
                // A failure here is ignored, so the colors below are still set.
                try { cb.FlatStyle = FlatStyle.Flat; } catch { }
            }

            // match TextBox input styling
            c.BackColor = Color.FromArgb(37,37,40);
            c.ForeColor = Color.FromArgb(0xDD, 0xD6, 0xC5);
            _repaintQueue.Add(c.Invalidate);
        }


        // ────────────────────────────────────────
        // Helpers
        // ────────────────────────────────────────

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Color MapFadedColor(Color input)
        {
            // Only the named Color.Transparent matches; other colors are mapped by channel sum and
            // channel equalities.
            if (input == Color.Transparent) { return Color.Transparent; };

            int R = input.R;
            int G = input.G;
            int B = input.B;

            int S = (R + G + B);

            // E.g. (3,3,3) sums to 9 and becomes (30,30,30).
            if (S <= 10) {
                return Color.FromArgb(30, 30, 30);
            } else if (S == (0x6F + 0x6F + 0x6F)) // AppFadedText_ContrastText 0x6F 0x6F 0x6F
            {
                return AppBackground;
            } else if (S == (80 + 80 + 80)) { // Color.FromArgb(80, 80, 80)
                return AppBackground;
            }
            else if (   input.ToArgb() == _highlightBackArgb
                     || input.ToArgb() == _azureArgb
                     || input.ToArgb() == _lightCyanArgb
                     || R == B && R != G
                     || G == B && G != R)
                 {

                return AppBackground;
            } else {

            return input;
            }

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ApplyLabel(Label lbl, Orig o)
        {
            // A skipped label keeps the colours it was designed with, not the reset defaults.
            lbl.ForeColor = o.ForeColor;
            // Restoring first also means the green fore check below tests the label's original
            // color, not the default set by ApplyRecursive.
            lbl.BackColor = o.BackColor;

            // Compared against Strings members, so these skips follow the label's displayed text.
            if (lbl.Text == Strings.SeTimeDelay) return;
            if (lbl.Text == Strings.SeDefRadius) return;

            // Exact, case-sensitive name matches, unlike the case-insensitive substring checks
            // below.
            if (lbl.Name == "SeRadiusLbl") return;
            if (lbl.Name == "SeTimeLbl") return;
            if (lbl.Name == "activityTimeoutLbl") return;
            if (lbl.Name == "chatUIFontsLbl") return;
            if (lbl.Name == "ItemWatch_StatusLbl") return;

            if (lbl.Text == Strings.PublishToTradeRb) return;
            if (lbl.Text == Strings.PublishToLfgRb) return;
            if (lbl.Text == Strings.PublishToBothRb) return;
            if (lbl.Text == Strings.NotifyOnTradeRb) return;
            if (lbl.Text == Strings.NotifyOnLfgRb) return;
            if (lbl.Text == Strings.NotifyOnBothRb) return;

            // Skip hardcoded coloured labels
            if (lbl.ForeColor == Color.FromArgb(46, 204, 113)) return;


            // Do NOT restyle "*VersionLbl*" labels
            if (!string.IsNullOrEmpty(lbl.Name) &&
                (
                lbl.Name.IndexOf("VersionLbl",  StringComparison.OrdinalIgnoreCase) >= 0
                || lbl.Name.IndexOf("CountLbl",  StringComparison.OrdinalIgnoreCase) >= 0
                || lbl.Name.IndexOf("CheckedLbl",  StringComparison.OrdinalIgnoreCase) >= 0
                || lbl.Name.IndexOf("ChangeListLabel",  StringComparison.OrdinalIgnoreCase) >= 0
                || lbl.Name.IndexOf("BarAlertsLbl",  StringComparison.OrdinalIgnoreCase) >= 0
                || lbl.Name.IndexOf("ItemWatch_EvLbl",  StringComparison.OrdinalIgnoreCase) >= 0
                ))
                return;

            // The light text gets the dark back color too, also inside a group box that keeps
            // the default light one.
            lbl.ForeColor = Color.FromArgb(0xDD, 0xD6, 0xC5);
            lbl.BackColor = Color.FromArgb(30, 30, 30);
        }
    }
}
