using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Forms;
using SharpDX.DXGI;
using SharpDX.Direct2D1;
using WindowsInput.Native;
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
        public HashSet<int> IsPreviewFixedPlacementsSelectionMode = new HashSet<int>();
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
        private JalbeLio.Main MainForm;


        public VoyagePreviewForm(JalbeLio.Main mainForm)
        {

            MainForm = mainForm;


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
            ResizeRenderTarget();
        }

        private void BuildUi()
        {
        }

        private void WireEvents()
        {
        }

        private Label MakeLabel(string text, int x, int y, int width, int height)
        {
            return null;
        }
        private ComboBox AddComboBox(int x, int y, int width, int height)
        {
            return null;
        }

        private Button MakeButton(string text, int x, int y, int width, int height, System.Drawing.Color backColor)
        {
            return null;
        }

        private void DirectionPriorityComboBox_DrawItem(object sender, System.Windows.Forms.DrawItemEventArgs e)
        {
        }
        private void LevelPriorityComboBox_DrawItem(object sender, System.Windows.Forms.DrawItemEventArgs e)
        {
        }

        private void CloseButton_Click(object sender, System.EventArgs e)
        {
        }

        private void RefreshFixedPlacementsList()
        {
        }

        private void RunGreedyButton_Click(object sender, System.EventArgs e)
        {
        }

        private void FixedPlacementsListBox_DoubleClick(object sender, System.EventArgs e)
        {
        }

        public void UpdateComboBox(int selectedIndex = -1)
        {
        }

        private async void BackupButton_Click(object sender, System.EventArgs e)
        {
        }

        private void ClearButton_Click(object sender, System.EventArgs e)
        {
        }

        private void PreviewUpdate()
        {
        }

        private void PlanModeComboBox_SelectedIndexChanged(int modeIndex = -1, int positionIndex = -1)
        {
        }

        private void RandomButton_Click(object sender, System.EventArgs e)
        {
        }
        protected override void OnShown(System.EventArgs e)
        {
        }

        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
        }

        private void InitializeRenderTarget()
        {
        }

        private void Render()
        {
        }

        private void RecreateRenderTarget()
        {
        }

        /// <summary>
        /// Both out values must be assigned on every path before returning; this body always yields
        /// an origin of (0, 0).
        /// </summary>
        private void GetPreviewOrigin(out float originX, out float originY)
        {
            originX = 0f;
            originY = 0f;
        }

        private void ResizeRenderTarget()
        {
        }

        private void IsSetupCloseRequested(float x, float y, int size, bool highlighted)
        {
        }

        private void RenderPreview(float x, float y, float width, float height, SharpDX.Direct2D1.SolidColorBrush brush)
        {
        }

        private static bool IsLeveledPositionPathValid(Side from, Side to)
        {
            return true;
        }

        private void FixedPlacementsListBox_KeyDown(object sender, KeyEventArgs e)
        {
        }

        private async void PreviewCanvas_MouseClick(object sender, MouseEventArgs e)
        {
        }

        private Placement GetClickedPlacementOrNull(System.Drawing.Point location)
        {
            return null;
        }

        private void DisposeResources()
        {
        }
        #region Dispose
        protected override void Dispose(bool disposing)
        {
        }


        #endregion

        private static string GetPriorityLabel(Side side)
        {
            return null;
        }

        private static string HexKey(int x, int y)
        {
            return null;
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
            public Chart Chart;

            public FixedListItem(FixedChartPlacement placement, Chart chart)
            {
                Placement = placement;
                Chart = chart;
            }

            public override string ToString()
            {
                return base.ToString();
            }
        }
    }
}
