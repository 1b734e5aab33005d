/*
 * Lets the user build a voyage plan on a hexagonal grid of rings: pick a plan mode, start
 * position, level and direction priorities and a ring limit, then ask a ChartResolver for a greedy
 * or random shape and see it drawn. Charts the user clicks or applies become fixed placements,
 * which every later resolve receives, and the form keeps them until they are removed or cleared.
 * Each change runs through PreviewUpdate, which rebuilds the position list and the fixed list and
 * invalidates the form. OnPaint then calls Render, which draws with Direct2D straight onto the
 * window handle. Render also saves each placement's on-screen rectangle for later mouse hit tests.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Forms;
using SharpDX.DXGI;
using SharpDX.Direct2D1;
using Newtonsoft.Json.Linq;

namespace Voyage

{
    /// <summary>
    /// Dialog for planning chart placements on a grid. The preview is drawn through a Direct2D
    /// window render target, with text formatted by DirectWrite.
    /// </summary>
    public class VoyagePreviewForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// readonly fixes only the list reference; entries can still be added, removed or replaced.
        /// </summary>
        private readonly List<FixedChartPlacement> FixedPlacementBaseState = new List<FixedChartPlacement>();
        /// <summary>
        /// Being a HashSet, adding an index already present changes nothing, so each index is held
        /// at most once.
        /// </summary>
        public HashSet<int> SelectedFixedChartIndexes = new HashSet<int>();
        /// <summary>
        /// The shape on show, or null when there is none. A plan-mode change resets it to null. A
        /// failed resolve leaves it unchanged.
        /// </summary>
        private VoyageShape CurrentShape;
        private SharpDX.Direct2D1.Factory PreviewDirect2DFactory;
        private SharpDX.DirectWrite.Factory PreviewDirectWriteFactory;
        private SharpDX.DirectWrite.TextFormat TitleTextFormat;
        private SharpDX.Direct2D1.WindowRenderTarget PreviewRenderTarget;
        private SharpDX.Direct2D1.SolidColorBrush BackgroundBrush;
        private SharpDX.Direct2D1.SolidColorBrush GridBrush;
        private SharpDX.Direct2D1.SolidColorBrush ChartFillBrush;
        private SharpDX.Direct2D1.SolidColorBrush ChartBorderBrush;
        private SharpDX.Direct2D1.SolidColorBrush FixedFillBrush;
        private SharpDX.Direct2D1.SolidColorBrush FixedBorderBrush;
        private bool IsApplyRegenerating;
        public ComboBox TileModeLimitComboBox;
        private ComboBox LevelPriorityComboBox;
        private ComboBox DirectionPriorityComboBox;
        public ComboBox PlanModeComboBox;
        public ComboBox CurrentPositionComboBox;
        private Button ApplySelectedChartButton;
        private Button RandomButton;
        private Button RunGreedyButton;
        private Button CloseButton;
        public ListBox FixedPlacementsListBox;
        private Label LevelPriorityLabel;
        private Label DirectionPriorityLabel;
        private Label UsedChartsLabel;
        /// <summary>
        /// The owning main form, used only to show messages. Every call goes through ?. so a null
        /// value just drops the message.
        /// </summary>
        private JalbeLio.Main MainForm;
        /// <summary>
        /// Made once per dialog from charts.json under the application's base directory. It
        /// supplies the chart list, the greedy and random resolvers, and the statistics shown in
        /// the title.
        /// </summary>
        private ChartResolver Resolver;
        /// <summary>
        /// Width of the settings column. The preview origin and the title rectangle both start at
        /// this x, so the controls, which end at x = 262, must stay inside it.
        /// </summary>
        private const int PanelWidth = 280;
        /// <summary>
        /// Side of one grid cell in device-independent pixels. Ring spacing is 1.2 times this, and
        /// a drawn placement is this minus 3 on each side.
        /// </summary>
        private const float CellSize = 56f;


        /// <summary>
        /// The render target is created before the controls exist. Reading Handle inside
        /// InitializeRenderTarget creates the window handle at that point. Events are wired only
        /// after BuildUi, so no handler runs against unbuilt controls.
        /// </summary>
        public VoyagePreviewForm(JalbeLio.Main mainForm)
        {

            MainForm = mainForm;
            // LoadCharts runs here, in the constructor, so a missing or unreadable charts file
            // fails while the dialog is being built, before it is shown.
            Resolver = new ChartResolver(ChartResolver.LoadCharts(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Voyage", "charts.json")));


            Text = "Voyage Builder";
            MinimumSize = new System.Drawing.Size(1280, 820);
            StartPosition = FormStartPosition.CenterParent;
            // A FixedDialog border cannot be dragged by the user, and the maximize box is off, so
            // the window is not resized through the frame.
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowIcon = false;
            ShowInTaskbar = false;
            DoubleBuffered = false;
            // With KeyPreview set, the form receives key events before the focused control does.
            KeyPreview = true;


            // FromArgb with three channels gives a fully opaque colour (alpha 255) built from the
            // theme's red, green and blue values.
            BackColor = System.Drawing.Color.FromArgb(
                ColorThemeDefaults.DefaultBackgroundColor.Red,
                ColorThemeDefaults.DefaultBackgroundColor.Green,
                ColorThemeDefaults.DefaultBackgroundColor.Blue);
            InitializeRenderTarget();
            BuildUi();
            WireEvents();
            // Brings the render target up to the client size as it stands after the form
            // properties above have been set.
            ResizeRenderTarget();
        }

        /// <summary>
        /// The settings column on the left; the preview takes the rest of the window.
        /// </summary>
        private void BuildUi()
        {
            // One colour shared by every button, passed to MakeButton each time.
            var accent = System.Drawing.Color.FromArgb(44, 110, 73);
            MakeLabel("Plan mode", 12, 12, 250, 18);
            PlanModeComboBox = AddComboBox(12, 32, 250, 24);
            PlanModeComboBox.Items.AddRange(new object[] { new ModeItem(VoyagePlanMode.Rings, "Rings: every side of each ring"), new ModeItem(VoyagePlanMode.Route, "Route: one chart a ring") });
            MakeLabel("Current position", 12, 64, 250, 18);
            CurrentPositionComboBox = AddComboBox(12, 84, 250, 24);
            LevelPriorityLabel = MakeLabel("Level priority", 12, 116, 250, 18);
            LevelPriorityComboBox = AddComboBox(12, 136, 250, 24);
            // Owner draw makes these two combos raise DrawItem. The handlers wired in WireEvents
            // draw each item's text with DrawComboItem.
            LevelPriorityComboBox.DrawMode = DrawMode.OwnerDrawFixed;
            LevelPriorityComboBox.Items.AddRange(new object[] { new LevelPriorityItem(true, "High levels first"), new LevelPriorityItem(false, "Low levels first") });
            DirectionPriorityLabel = MakeLabel("Direction priority", 12, 168, 250, 18);
            DirectionPriorityComboBox = AddComboBox(12, 188, 250, 24);
            DirectionPriorityComboBox.DrawMode = DrawMode.OwnerDrawFixed;
            DirectionPriorityComboBox.Items.AddRange(new object[] { new DirectionPriorityItem(RoutePriorityMode.Clockwise, "Clockwise"), new DirectionPriorityItem(RoutePriorityMode.CounterClockwise, "Counter-clockwise"), new DirectionPriorityItem(RoutePriorityMode.NearestFirst, "Nearest side first") });
            MakeLabel("Tile limit (rings)", 12, 220, 250, 18);
            TileModeLimitComboBox = AddComboBox(12, 240, 250, 24);
            // The items are boxed ints 1 to 6, which is why SelectedRings can pattern-match the
            // selected item as int.
            TileModeLimitComboBox.Items.AddRange(Enumerable.Range(1, 6).Cast<object>().ToArray());
            RunGreedyButton = MakeButton("Run Greedy", 12, 278, 122, 30, accent);
            RandomButton = MakeButton("Random", 140, 278, 122, 30, accent);
            ApplySelectedChartButton = MakeButton("Apply selected chart", 12, 314, 250, 30, accent);
            MakeLabel("Fixed placements (ring:chart)", 12, 352, 250, 18);
            FixedPlacementsListBox = new ListBox { Location = new System.Drawing.Point(12, 372), Size = new System.Drawing.Size(250, 200) };
            Controls.Add(FixedPlacementsListBox);
            UsedChartsLabel = MakeLabel("", 12, 578, 250, 18);
            MakeButton("Clear", 12, 604, 80, 30, accent).Click += ClearButton_Click;
            MakeButton("Backup", 97, 604, 80, 30, accent).Click += BackupButton_Click;
            CloseButton = MakeButton("Close", 182, 604, 80, 30, accent);
            LevelPriorityComboBox.SelectedIndex = 0;
            DirectionPriorityComboBox.SelectedIndex = 0;
            // Index 2 selects the value 3, matching the fallback in SelectedRings. The plan mode
            // is not selected here; OnShown selects it.
            TileModeLimitComboBox.SelectedIndex = 2;
        }

        private void WireEvents()
        {
            // The lambda drops the event arguments, so the handler runs with modeIndex and
            // positionIndex both at -1.
            PlanModeComboBox.SelectedIndexChanged += (sender, e) => PlanModeComboBox_SelectedIndexChanged();
            LevelPriorityComboBox.DrawItem += LevelPriorityComboBox_DrawItem;
            DirectionPriorityComboBox.DrawItem += DirectionPriorityComboBox_DrawItem;
            RunGreedyButton.Click += RunGreedyButton_Click;
            RandomButton.Click += RandomButton_Click;
            ApplySelectedChartButton.Click += (sender, e) => ApplySelectedChart();
            CloseButton.Click += CloseButton_Click;
            FixedPlacementsListBox.DoubleClick += FixedPlacementsListBox_DoubleClick;
            FixedPlacementsListBox.KeyDown += FixedPlacementsListBox_KeyDown;
            // Clicks are caught on the form itself, since the preview is drawn onto the form
            // surface rather than into a child control.
            MouseClick += PreviewCanvas_MouseClick;
            // The render target is resized first and Render is called right away, so the new size
            // is drawn without waiting for a paint message.
            Resize += (sender, e) => { ResizeRenderTarget(); Render(); };
        }

        private Label MakeLabel(string text, int x, int y, int width, int height)
        {
            var label = new Label { Text = text, Location = new System.Drawing.Point(x, y), Size = new System.Drawing.Size(width, height), ForeColor = System.Drawing.Color.FromArgb(0xDD, 0xD6, 0xC5) };
            Controls.Add(label);
            return label;
        }
        private ComboBox AddComboBox(int x, int y, int width, int height)
        {
            var comboBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new System.Drawing.Point(x, y), Size = new System.Drawing.Size(width, height) };
            Controls.Add(comboBox);
            return comboBox;
        }

        private Button MakeButton(string text, int x, int y, int width, int height, System.Drawing.Color backColor)
        {
            var button = new Button { Text = text, Location = new System.Drawing.Point(x, y), Size = new System.Drawing.Size(width, height), BackColor = backColor, ForeColor = System.Drawing.Color.White, FlatStyle = FlatStyle.Flat };
            Controls.Add(button);
            return button;
        }

        /// <summary>
        /// Paints the background, draws the item's text vertically centred, then draws the focus
        /// rectangle. With a null item, only the background and focus rectangle are drawn.
        /// </summary>
        private static void DrawComboItem(System.Windows.Forms.DrawItemEventArgs e, object item)
        {
            e.DrawBackground();
            if (item != null)
                TextRenderer.DrawText(e.Graphics, item.ToString(), e.Font, e.Bounds, e.ForeColor, TextFormatFlags.VerticalCenter);
            e.DrawFocusRectangle();
        }

        private void DirectionPriorityComboBox_DrawItem(object sender, System.Windows.Forms.DrawItemEventArgs e)
        {
            // Index is -1 when nothing is selected, so null is passed and no text is drawn.
            DrawComboItem(e, e.Index >= 0 ? DirectionPriorityComboBox.Items[e.Index] : null);
        }
        private void LevelPriorityComboBox_DrawItem(object sender, System.Windows.Forms.DrawItemEventArgs e)
        {
            DrawComboItem(e, e.Index >= 0 ? LevelPriorityComboBox.Items[e.Index] : null);
        }

        private void CloseButton_Click(object sender, System.EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Rebuilds the list in order of each fixed placement's Position. The matching chart is
        /// looked up by Index and is null when charts.json has no such index.
        /// </summary>
        private void RefreshFixedPlacementsList()
        {
            FixedPlacementsListBox.Items.Clear();
            foreach (FixedChartPlacement placement in FixedPlacementBaseState.OrderBy(p => p.Position))
                FixedPlacementsListBox.Items.Add(new FixedListItem(placement, Resolver.Charts.FirstOrDefault(c => c.Index == placement.Index)));
            // Placements.Length counts every element of the placements array, so this shows its
            // total size.
            int used = CurrentShape == null ? 0 : CurrentShape.Placements.Length;
            UsedChartsLabel.Text = "Used charts: " + used + " of " + Resolver.Charts.Count + ", fixed: " + FixedPlacementBaseState.Count;
        }

        private Side SelectedStart
        {
            // PositionItem.Y holds the side as an int, so it is cast back to Side. North is the
            // fallback when nothing is selected.
            get { return CurrentPositionComboBox.SelectedItem is PositionItem position ? (Side)position.Y : Side.North; }
        }

        private void RunGreedyButton_Click(object sender, System.EventArgs e)
        {
            // All settings are read from the combos at click time, and the current fixed
            // placements are passed in, so a fixed chart constrains the new shape.
            ShowShape(Resolver.ResolveGreedy(SelectedMode, SelectedRings, SelectedStart, SelectedHighLevelsFirst, SelectedDirection, FixedPlacementBaseState));
        }

        private VoyagePlanMode SelectedMode
        {
            get { return PlanModeComboBox.SelectedItem is ModeItem mode ? mode.Mode : VoyagePlanMode.Rings; }
        }

        private int SelectedRings
        {
            // Returns the ring limit chosen in the combo, or 3 when the selection is not an int.
            get { return TileModeLimitComboBox.SelectedItem is int rings ? rings : 3; }
        }

        private bool SelectedHighLevelsFirst
        {
            // Returns true when nothing is selected, otherwise the item's Value. With the items
            // from BuildUi, "High levels first" gives true.
            get { return !(LevelPriorityComboBox.SelectedItem is LevelPriorityItem level) || level.Value; }
        }

        private RoutePriorityMode SelectedDirection
        {
            get { return DirectionPriorityComboBox.SelectedItem is DirectionPriorityItem direction ? direction.Mode : RoutePriorityMode.Clockwise; }
        }

        /// <summary>
        /// A shape that could not be made keeps the previous one and says so.
        /// </summary>
        private void ShowShape(VoyageShape shape)
        {
            if (shape == null)
            {
                MainForm?.ShowMessage("No layout fits these charts, fixed placements and rings.");
            }
            else
            {
                CurrentShape = shape;
            }
            // The title is refreshed even when the resolve failed, so the resolver's statistics
            // reflect that attempt.
            Text = "Voyage Builder - " + Resolver.Statistics;
            PreviewUpdate();
        }

        private void FixedPlacementsListBox_DoubleClick(object sender, System.EventArgs e)
        {
            if (FixedPlacementsListBox.SelectedItem is FixedListItem item)
            {
                // List.Remove drops the first entry that Equals this placement. The chart index
                // then leaves the selection set, so the fixed mark and the list agree.
                FixedPlacementBaseState.Remove(item.Placement);
                SelectedFixedChartIndexes.Remove(item.Placement.Index);
                RefreshFixedPlacementsList();
                PreviewUpdate();
            }
        }

        /// <summary>
        /// Lists the places a voyage can start from: the sides of the first ring, or every
        /// placement of the current shape.
        /// </summary>
        public void UpdateComboBox(int selectedIndex = -1)
        {
            // An explicit index wins. Otherwise the selection is carried over across the rebuild
            // by index, not by content.
            int keep = selectedIndex >= 0 ? selectedIndex : CurrentPositionComboBox.SelectedIndex;
            CurrentPositionComboBox.Items.Clear();
            if (CurrentShape == null)
            {
                foreach (Side side in Enum.GetValues(typeof(Side)))
                    CurrentPositionComboBox.Items.Add(new PositionItem(1, (int)side, "Ring 1, " + side));
            }
            else
            {
                foreach (Placement placement in CurrentShape.Placements.Cast<Placement>())
                    CurrentPositionComboBox.Items.Add(new PositionItem(placement.Ring, (int)placement.Side, "Ring " + placement.Ring + ", " + placement.Side + " (chart " + placement.Chart.Index + ")"));
            }
            // Clamps the kept index into the new list. For example, keep 5 with 3 items gives 2,
            // and keep -1 gives 0. An empty list gives Min(0, -1) = -1, which selects nothing.
            CurrentPositionComboBox.SelectedIndex = Math.Min(Math.Max(keep, 0), CurrentPositionComboBox.Items.Count - 1);
        }

        /// <summary>
        /// Writes the fixed placements and the current shape to Settings/voyage-backup.json.
        /// </summary>
        private async void BackupButton_Click(object sender, System.EventArgs e)
        {
            // The snapshot is built here, on the UI thread, before the write moves to a background
            // task. "shape" is a JSON null when no shape is shown.
            var backup = new JObject
            {
                ["fixed"] = new JArray(FixedPlacementBaseState.Select(p => new JObject { ["index"] = p.Index, ["ring"] = p.Ring, ["requiredLevel"] = p.RequiredLevel })),
                ["shape"] = CurrentShape == null ? null : new JArray(CurrentShape.Placements.Cast<Placement>().Select(p => new JObject { ["chart"] = p.Chart.Index, ["ring"] = p.Ring, ["side"] = p.Side.ToString() }))
            };
            // The path is resolved against the process's working directory, not the base directory
            // that charts.json is read from.
            string path = System.IO.Path.Combine(System.IO.Directory.GetCurrentDirectory(), "Settings", "voyage-backup.json");
            // CreateDirectory does nothing if Settings already exists. WriteAllText replaces any
            // earlier backup.
            await System.Threading.Tasks.Task.Run(() =>
            {
                System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
                System.IO.File.WriteAllText(path, backup.ToString());
            });
            // Runs after the await, back on the UI thread through the Windows Forms
            // synchronization context, so calling the main form here is allowed.
            MainForm?.ShowMessage("Voyage plan saved to " + path, false);
        }

        private void ClearButton_Click(object sender, System.EventArgs e)
        {
            FixedPlacementBaseState.Clear();
            SelectedFixedChartIndexes.Clear();
            RefreshFixedPlacementsList();
            PreviewUpdate();
        }

        /// <summary>
        /// The order is the position combo, then the fixed list and used-charts label, then a
        /// repaint request that reaches Render through OnPaint.
        /// </summary>
        private void PreviewUpdate()
        {
            UpdateComboBox();
            RefreshFixedPlacementsList();
            Invalidate();
        }

        /// <summary>
        /// Called from the combo's event with no arguments, or from OnShown with indexes to apply.
        /// </summary>
        private void PlanModeComboBox_SelectedIndexChanged(int modeIndex = -1, int positionIndex = -1)
        {
            // If the combo is not yet at modeIndex, setting it raises SelectedIndexChanged, and
            // that re-entered call does the reset with both arguments at -1. positionIndex is not
            // passed on along this path.
            if (modeIndex >= 0 && PlanModeComboBox.SelectedIndex != modeIndex)
            {
                PlanModeComboBox.SelectedIndex = modeIndex;
                return;
            }
            // A new mode drops the shape on show, so the position list falls back to the sides of
            // ring 1 and the grid uses SelectedRings.
            CurrentShape = null;
            UpdateComboBox(positionIndex);
            PreviewUpdate();
        }

        /// <summary>
        /// The chart at the current position becomes a fixed placement of its ring, and the plan
        /// is made again around it.
        /// </summary>
        private void ApplySelectedChart()
        {
            // Does nothing when no shape is shown or no position is selected.
            if (CurrentShape == null || !(CurrentPositionComboBox.SelectedItem is PositionItem position))
                return;
            // Matches on ring (X) and side (Y) of the selected position. If nothing matches,
            // nothing is added, but the plan is still rebuilt below.
            Placement placement = CurrentShape.Placements.Cast<Placement>().FirstOrDefault(p => p.Ring == position.X && (int)p.Side == position.Y);
            if (placement != null)
                AddFixedPlacement(placement);
            IsApplyRegenerating = true;
            RunGreedyButton_Click(this, EventArgs.Empty);
            IsApplyRegenerating = false;
        }

        private void AddFixedPlacement(Placement placement)
        {
            // A chart already fixed is skipped whatever its ring, so each chart index appears at
            // most once among the fixed placements.
            if (FixedPlacementBaseState.Any(p => p.Index == placement.Chart.Index))
                return;
            // Only the chart index, ring and required level are stored. The side is not, so a
            // rebuild may put the chart on another side of the same ring.
            FixedPlacementBaseState.Add(new FixedChartPlacement(placement.Chart.Index, placement.Ring, placement.Chart.RequiredLevel));
            SelectedFixedChartIndexes.Add(placement.Chart.Index);
            RefreshFixedPlacementsList();
        }

        private void RandomButton_Click(object sender, System.EventArgs e)
        {
            // A fresh Random per click, so each press can give a different shape from the same
            // settings.
            ShowShape(Resolver.ResolveRandom(SelectedMode, SelectedRings, SelectedStart, SelectedHighLevelsFirst, SelectedDirection, FixedPlacementBaseState, new Random()));
        }
        protected override void OnShown(System.EventArgs e)
        {
            base.OnShown(e);
            // Selects mode 0 through the re-entry path described on
            // PlanModeComboBox_SelectedIndexChanged, which clears the shape and builds the ring-1
            // position list. Render then draws the empty grid.
            PlanModeComboBox_SelectedIndexChanged(0, 0);
            Render();
        }

        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            base.OnPaint(e);
            Render();
        }

        /// <summary>
        /// Creates the factories, the text format, the window render target and all brushes.
        /// RecreateRenderTarget calls this again after DisposeResources has released the previous
        /// set.
        /// </summary>
        private void InitializeRenderTarget()
        {
            PreviewDirect2DFactory = new SharpDX.Direct2D1.Factory();
            PreviewDirectWriteFactory = new SharpDX.DirectWrite.Factory();
            TitleTextFormat = new SharpDX.DirectWrite.TextFormat(PreviewDirectWriteFactory, "Segoe UI", 14f);
            // Math.Max(1, ...) keeps the pixel size at least 1 by 1 when the client area is
            // zero-sized, for example while the window is minimised.
            var properties = new HwndRenderTargetProperties
            {
                Hwnd = Handle,
                PixelSize = new SharpDX.Size2(Math.Max(1, ClientSize.Width), Math.Max(1, ClientSize.Height)),
                PresentOptions = PresentOptions.None
            };
            // A 32-bit BGRA target with premultiplied alpha, bound to this form's window.
            PreviewRenderTarget = new WindowRenderTarget(PreviewDirect2DFactory, new RenderTargetProperties(new PixelFormat(Format.B8G8R8A8_UNorm, SharpDX.Direct2D1.AlphaMode.Premultiplied)), properties);
            // Theme colour channels are bytes, so dividing by 255f turns them into the 0 to 1
            // floats Direct2D expects.
            BackgroundBrush = new SolidColorBrush(PreviewRenderTarget, new SharpDX.Mathematics.Interop.RawColor4(ColorThemeDefaults.DefaultBackgroundColor.Red / 255f, ColorThemeDefaults.DefaultBackgroundColor.Green / 255f, ColorThemeDefaults.DefaultBackgroundColor.Blue / 255f, 1f));
            GridBrush = new SolidColorBrush(PreviewRenderTarget, new SharpDX.Mathematics.Interop.RawColor4(0.35f, 0.35f, 0.4f, 1f));
            ChartFillBrush = new SolidColorBrush(PreviewRenderTarget, new SharpDX.Mathematics.Interop.RawColor4(0.17f, 0.43f, 0.29f, 1f));
            ChartBorderBrush = new SolidColorBrush(PreviewRenderTarget, new SharpDX.Mathematics.Interop.RawColor4(0.87f, 0.84f, 0.77f, 1f));
            FixedFillBrush = new SolidColorBrush(PreviewRenderTarget, new SharpDX.Mathematics.Interop.RawColor4(0.55f, 0.4f, 0.1f, 1f));
            FixedBorderBrush = new SolidColorBrush(PreviewRenderTarget, new SharpDX.Mathematics.Interop.RawColor4(1f, 0.85f, 0.3f, 1f));
        }

        /// <summary>
        /// Draws the rings' grid, each placement (fixed ones in their own colours, marked) and the
        /// title; a lost render target is made again.
        /// </summary>
        private void Render()
        {
            // Skips drawing while resources are released, that is, between DisposeResources and
            // the next InitializeRenderTarget.
            if (PreviewRenderTarget == null)
                return;
            PreviewRenderTarget.BeginDraw();
            PreviewRenderTarget.Clear(new SharpDX.Mathematics.Interop.RawColor4(ColorThemeDefaults.DefaultBackgroundColor.Red / 255f, ColorThemeDefaults.DefaultBackgroundColor.Green / 255f, ColorThemeDefaults.DefaultBackgroundColor.Blue / 255f, 1f));
            float originX, originY;
            GetPreviewOrigin(out originX, out originY);
            // With no shape, the grid follows the ring limit combo. With a shape, it uses the
            // length of the placements array's first dimension.
            int rings = CurrentShape == null ? SelectedRings : CurrentShape.Placements.GetLength(0);
            var drawn = new HashSet<string>();
            for (int ring = 1; ring <= rings; ring++)
            {
                foreach (Side side in Enum.GetValues(typeof(Side)))
                {
                    var center = CellCenter(originX, originY, ring, side);
                    // Keys are the truncated centre pixels, so a cell whose centre truncates to a
                    // pixel already drawn is outlined only once.
                    if (drawn.Add(HexKey((int)center.X, (int)center.Y)))
                        PreviewRenderTarget.DrawRectangle(new SharpDX.Mathematics.Interop.RawRectangleF(center.X - CellSize / 2, center.Y - CellSize / 2, center.X + CellSize / 2, center.Y + CellSize / 2), GridBrush, 1f);
                }
            }
            if (CurrentShape != null)
            {
                foreach (Placement placement in CurrentShape.Placements.Cast<Placement>())
                {
                    var center = CellCenter(originX, originY, placement.Ring, placement.Side);
                    // The rectangle is inset 3 pixels from the cell. For a centre of (500, 300):
                    // left = (int)475 = 475 and right = (int)525 = 525, a 50-pixel box. These
                    // bounds stay on the placement for GetClickedPlacementOrNull.
                    placement.Left = (int)(center.X - CellSize / 2 + 3);
                    placement.Top = (int)(center.Y - CellSize / 2 + 3);
                    placement.Right = (int)(center.X + CellSize / 2 - 3);
                    placement.Bottom = (int)(center.Y + CellSize / 2 - 3);
                    // A placement counts as fixed when its chart index matches any fixed entry,
                    // whatever ring was stored with that entry.
                    bool isFixed = FixedPlacementBaseState.Any(p => p.Index == placement.Chart.Index);
                    RenderPreview(placement.Left, placement.Top, placement.Right - placement.Left, placement.Bottom - placement.Top, isFixed ? FixedFillBrush : ChartFillBrush);
                    // Two lines of text: the chart index with its side's short label, then L
                    // followed by its required level.
                    PreviewRenderTarget.DrawText(placement.Chart.Index + " " + GetPriorityLabel(placement.Chart.Side) + "\nL" + placement.Chart.RequiredLevel, TitleTextFormat, new SharpDX.Mathematics.Interop.RawRectangleF(placement.Left + 4, placement.Top + 2, placement.Right, placement.Bottom), ChartBorderBrush);
                    if (isFixed)
                        DrawFixedMark(placement.Right - 12, placement.Top + 2, 10, SelectedFixedChartIndexes.Contains(placement.Chart.Index));
                }
            }
            string title = CurrentShape == null
                ? "Voyage Builder: choose the settings and run"
                : "Shape " + CurrentShape.Sequence + ": average level " + CurrentShape.AverageLevel.ToString("0.0") + ", vaster " + CurrentShape.VasterCount + ", border " + CurrentShape.NearBorderCount + ", reserved " + CurrentShape.ReservedSlots;
            PreviewRenderTarget.DrawText(title, TitleTextFormat, new SharpDX.Mathematics.Interop.RawRectangleF(PanelWidth + 10, 10, ClientSize.Width - 10, 40), ChartBorderBrush);
            // EndDraw is where a lost device shows up. Only the RecreateTarget result is caught;
            // any other failure propagates.
            try
            {
                PreviewRenderTarget.EndDraw();
            }
            catch (SharpDX.SharpDXException ex) when (ex.ResultCode == SharpDX.Direct2D1.ResultCode.RecreateTarget)
            {
                RecreateRenderTarget();
            }
        }

        /// <summary>
        /// Ring r lies r cells out from the origin in the direction of its side (North is up).
        /// </summary>
        private System.Drawing.PointF CellCenter(float originX, float originY, int ring, Side side)
        {
            // The angle starts at -90 degrees and adds 60 per side value. Side 0 gives cos 0 and
            // sin -1, which points up because screen y grows downward. Ring 2 sits 2 × 56 × 1.2 =
            // 134.4 pixels from the origin, so its centre is (originX, originY - 134.4).
            double angle = (-90 + 60 * (int)side) * Math.PI / 180.0;
            return new System.Drawing.PointF(originX + (float)(Math.Cos(angle) * ring * CellSize * 1.2), originY + (float)(Math.Sin(angle) * ring * CellSize * 1.2));
        }

        /// <summary>
        /// Releases every Direct2D and DirectWrite object, builds a new set and queues a repaint so
        /// the lost frame is drawn again.
        /// </summary>
        private void RecreateRenderTarget()
        {
            DisposeResources();
            InitializeRenderTarget();
            Invalidate();
        }

        /// <summary>
        /// Both out values must be assigned on every path before returning.
        /// </summary>
        private void GetPreviewOrigin(out float originX, out float originY)
        {
            // The centre of the preview: the window right of the settings column.
            originX = PanelWidth + (ClientSize.Width - PanelWidth) / 2f;
            // For a 1280 by 820 client area: originX = 280 + 1000 / 2 = 780 and originY = 410.
            originY = ClientSize.Height / 2f;
        }

        private void ResizeRenderTarget()
        {
            // Skipped while the target is null. The same minimum of 1 pixel per axis applies as at
            // creation.
            PreviewRenderTarget?.Resize(new SharpDX.Size2(Math.Max(1, ClientSize.Width), Math.Max(1, ClientSize.Height)));
        }

        /// <summary>
        /// The cross that marks a fixed placement; brighter while the chart is selected.
        /// </summary>
        private void DrawFixedMark(float x, float y, int size, bool highlighted)
        {
            // Uses the bright fixed border brush while the chart's index is in
            // SelectedFixedChartIndexes, and the normal chart border brush otherwise.
            var brush = highlighted ? FixedBorderBrush : ChartBorderBrush;
            PreviewRenderTarget.DrawLine(new SharpDX.Mathematics.Interop.RawVector2(x, y), new SharpDX.Mathematics.Interop.RawVector2(x + size, y + size), brush, 2f);
            PreviewRenderTarget.DrawLine(new SharpDX.Mathematics.Interop.RawVector2(x + size, y), new SharpDX.Mathematics.Interop.RawVector2(x, y + size), brush, 2f);
        }

        /// <summary>
        /// Fills the rectangle, then outlines it 1.5 pixels wide. Each placement's box is drawn
        /// this way.
        /// </summary>
        private void RenderPreview(float x, float y, float width, float height, SharpDX.Direct2D1.SolidColorBrush brush)
        {
            var rectangle = new SharpDX.Mathematics.Interop.RawRectangleF(x, y, x + width, y + height);
            PreviewRenderTarget.FillRectangle(rectangle, brush);
            PreviewRenderTarget.DrawRectangle(rectangle, ChartBorderBrush, 1.5f);
        }

        /// <summary>
        /// Forwards to ChartResolver's check of the same name with the same two sides.
        /// </summary>
        private static bool IsLeveledPositionPathValid(Side from, Side to)
        {
            return ChartResolver.IsLeveledPositionPathValid(from, to);
        }

        private void FixedPlacementsListBox_KeyDown(object sender, KeyEventArgs e)
        {
            // The Delete key removes the selected fixed placement the same way a double-click
            // does.
            if (e.KeyCode == Keys.Delete)
                FixedPlacementsListBox_DoubleClick(sender, e);
        }

        /// <summary>
        /// A click on a placement makes its chart a fixed placement of its ring.
        /// </summary>
        private async void PreviewCanvas_MouseClick(object sender, MouseEventArgs e)
        {
            // The hit test uses the rectangles saved by the last Render, so it matches what was
            // last drawn, not the current layout.
            Placement placement = GetClickedPlacementOrNull(e.Location);
            if (placement == null)
                return;
            AddFixedPlacement(placement);
            // Yield lets the click finish and defers the refresh to a later turn of the message
            // loop. AddFixedPlacement has already refreshed the list, so this adds the position
            // combo update and the repaint.
            await System.Threading.Tasks.Task.Yield();
            PreviewUpdate();
        }

        private Placement GetClickedPlacementOrNull(System.Drawing.Point location)
        {
            // Returns the first placement whose saved rectangle contains the point, edges
            // included, or null when no shape is shown.
            return CurrentShape?.Placements.Cast<Placement>().FirstOrDefault(p => location.X >= p.Left && location.X <= p.Right && location.Y >= p.Top && location.Y <= p.Bottom);
        }

        private void DisposeResources()
        {
            // Dependent objects are disposed before the factories that made them: brushes, the
            // text format and the render target first, then the two factories. Any that are
            // already null are skipped.
            foreach (IDisposable resource in new IDisposable[] { BackgroundBrush, GridBrush, ChartFillBrush, ChartBorderBrush, FixedFillBrush, FixedBorderBrush, TitleTextFormat, PreviewRenderTarget, PreviewDirectWriteFactory, PreviewDirect2DFactory })
                resource?.Dispose();
            // Nulling every field makes Render return early and lets a second call dispose
            // nothing.
            BackgroundBrush = GridBrush = ChartFillBrush = ChartBorderBrush = FixedFillBrush = FixedBorderBrush = null;
            TitleTextFormat = null;
            PreviewRenderTarget = null;
            PreviewDirectWriteFactory = null;
            PreviewDirect2DFactory = null;
        }
        #region Dispose
        protected override void Dispose(bool disposing)
        {
            if (disposing)
                DisposeResources();
            base.Dispose(disposing);
        }


        #endregion

        private static string GetPriorityLabel(Side side)
        {
            // Any side not listed, including values outside the enum, falls through to "NW".
            switch (side)
            {
                case Side.North: return "N";
                case Side.NorthEast: return "NE";
                case Side.SouthEast: return "SE";
                case Side.South: return "S";
                case Side.SouthWest: return "SW";
                default: return "NW";
            }
        }

        private static string HexKey(int x, int y)
        {
            // Joins the two coordinates with a comma, so (500, 300) becomes "500,300".
            return x + "," + y;
        }

        /// <summary>
        /// ComboBox and ListBox show an item through its ToString when no DisplayMember is set, so
        /// Text is what the user sees for each entry in these helper classes.
        /// </summary>
        private class DirectionPriorityItem
        {
            public RoutePriorityMode Mode;
            public string Text;

            public DirectionPriorityItem(RoutePriorityMode mode, string text)
            {
                Mode = mode;
                Text = text;
            }

            public override string ToString()
            {
                return Text;
            }
        }

        private class LevelPriorityItem
        {
            public bool Value;
            public string Text;

            public LevelPriorityItem(bool value, string text)
            {
                Value = value;
                Text = text;
            }

            public override string ToString()
            {
                return Text;
            }
        }

        private class ModeItem
        {
            /// <summary>
            /// Read by SelectedMode when this item is selected in the plan mode combo.
            /// </summary>
            public VoyagePlanMode Mode;
            public string Text;

            public ModeItem(VoyagePlanMode mode, string text)
            {
                Mode = mode;
                Text = text;
            }

            public override string ToString()
            {
                return Text;
            }
        }

        private class ChartItem
        {
            public Chart Chart;

            public ChartItem(Chart chart)
            {
                Chart = chart;
            }

            public override string ToString()
            {
                return base.ToString();
            }
        }

        private class PositionItem
        {
            /// <summary>
            /// X holds the ring number and Y the side as an int. SelectedStart and
            /// ApplySelectedChart read them back in that sense.
            /// </summary>
            public int X;
            public int Y;
            public string Text;

            public PositionItem(int x, int y, string text)
            {
                X = x;
                Y = y;
                Text = text;
            }

            public override string ToString()
            {
                return Text;
            }
        }

        private class FixedListItem
        {
            public FixedChartPlacement Placement;
            /// <summary>
            /// Null when the fixed placement's index is not among the loaded charts.
            /// </summary>
            public Chart Chart;

            public FixedListItem(FixedChartPlacement placement, Chart chart)
            {
                Placement = placement;
                Chart = chart;
            }

            public override string ToString()
            {
                // The list shows the placement's own text; the chart is not used for display.
                return Placement.ToString();
            }
        }
    }
}
