/*
 * A borderless, always-on-top Windows Forms window that lists the hourly price history of one
 * currency in one league and draws that price as a line over time. The constructor builds the
 * controls and starts loading the league list. After that load, and whenever SetCurrency, a league
 * change or the Refresh button asks, RefreshHistoryAsync fetches history from the client into
 * _lastHistory. UpdateHistoryList then refills the grid on the UI thread and invalidates panel12,
 * whose Paint handler draws the line from the same list. A shared counter lets only the most
 * recent fetch replace what is shown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PoeEconomy
{
    public class CurrencyHistoryForm : Form
    {
        /// <summary>
        /// Supplies the league list and the history data; set once in the constructor.
        /// </summary>
        private readonly PoeEconomyClient _client;
        /// <summary>
        /// A fetch needs both this and _selectedCurrencyId to be non-empty; until then
        /// RefreshHistoryAsync does nothing.
        /// </summary>
        private string? _selectedLeague;
        private string? _selectedCurrencyId;
        /// <summary>
        /// Shared by the grid and the line drawing. It is replaced as a whole rather than edited,
        /// and starts empty so Count and Any work before the first fetch.
        /// </summary>
        private List<HourlyMarketPrice> _lastHistory = new();
        /// <summary>
        /// Raised once per fetch. It is volatile because the later comparison can run on a
        /// thread-pool thread after ConfigureAwait(false).
        /// </summary>
        private volatile int _refreshCount;

        // --- UI Controls ---
        protected override bool ShowWithoutActivation => true;
        private System.ComponentModel.IContainer? components = null;
        private Panel? pnlHeader;
        private Label? lblLeague;
        private Label? lblCurrency;
        private ComboBox? cmbLeague;
        private Button? btnRefreshData;
        private Button? btnClose;
        private TableLayoutPanel? tableLayoutPanel;
        private Panel? panel10;
        private Panel? panel11;
        private Panel? panel12;
        private Panel? panel13;
        private Label? label28;
        private Label? label27;
        private Label? label26;
        private Label? label25;
        private Label? label24;
        private Label? label23;
        private Label? label22;
        private Label? label21;
        private Panel? panel18;
        private Label? label30;
        private Panel? panel26;
        private DataGridView? dgvHistory;
        private Panel? panel19;
        private Label? label1;
        private Label? label2;
        private DataGridViewTextBoxColumn? Timestamp;
        private DataGridViewTextBoxColumn? DataPoints;
        private DataGridViewTextBoxColumn? MinPrice;
        private DataGridViewTextBoxColumn? MaxPrice;
        private DataGridViewTextBoxColumn? MinVolume;
        private DataGridViewTextBoxColumn? MaxVolume;

        public CurrencyHistoryForm(PoeEconomyClient client)
        {
            _client = client;
            InitializeComponent();
            // Not awaited, so construction returns at once and the league list fills in later.
            _ = LoadInitialDataAsync();
        }

        /// <summary>
        /// An empty currency id changes nothing and returns false. An empty league keeps the
        /// current league, so SetCurrency("", "divine") only switches the currency.
        /// </summary>
        public bool SetCurrency(string league, string currencyId)
        {
            if (string.IsNullOrEmpty(currencyId)) return false;

            if (!string.IsNullOrEmpty(league))
                _selectedLeague = league;
            _selectedCurrencyId = currencyId;

            DisplaySelectedItemDetails();
            _ = RefreshHistoryAsync(force: false);
            return true;
        }

        /// <summary>
        /// Compares without regard to case; while nothing is selected, both fields are null and any
        /// non-null argument gives false.
        /// </summary>
        public bool IsShowingCurrency(string league, string currencyId)
        {
            return string.Equals(_selectedLeague, league, StringComparison.OrdinalIgnoreCase)
                && string.Equals(_selectedCurrencyId, currencyId, StringComparison.OrdinalIgnoreCase);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle2 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle3 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle4 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle5 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle6 = new DataGridViewCellStyle();
            FormBorderStyle = FormBorderStyle.None;
            Size = new Size(0, 0);
            Text = "Currency History";
            StartPosition = FormStartPosition.CenterParent;
            SizeGripStyle = SizeGripStyle.Hide;
            BackColor = Color.FromArgb(10, 10, 15);

            tableLayoutPanel = new TableLayoutPanel();
            panel10 = new Panel();
            pnlHeader = new Panel();
            lblLeague = new Label();
            lblCurrency = new Label();
            cmbLeague = new ComboBox();
            btnRefreshData = new Button();
            btnClose = new Button();
            panel11 = new Panel();
            label21 = new Label();
            label22 = new Label();
            label23 = new Label();
            label24 = new Label();
            label25 = new Label();
            label26 = new Label();
            label27 = new Label();
            label28 = new Label();
            panel12 = new Panel();
            panel13 = new Panel();
            panel18 = new Panel();
            label30 = new Label();
            panel26 = new Panel();
            dgvHistory = new DataGridView();
            Timestamp = new DataGridViewTextBoxColumn();
            DataPoints = new DataGridViewTextBoxColumn();
            MinPrice = new DataGridViewTextBoxColumn();
            MaxPrice = new DataGridViewTextBoxColumn();
            MinVolume = new DataGridViewTextBoxColumn();
            MaxVolume = new DataGridViewTextBoxColumn();
            panel19 = new Panel();
            label1 = new Label();
            label2 = new Label();
            tableLayoutPanel.SuspendLayout();
            panel10.SuspendLayout();
            pnlHeader.SuspendLayout();
            panel11.SuspendLayout();
            panel12.SuspendLayout();
            panel13.SuspendLayout();
            panel18.SuspendLayout();
            panel26.SuspendLayout();
            ((ISupportInitialize)dgvHistory).BeginInit();
            panel19.SuspendLayout();
            tableLayoutPanel.BackColor = Color.FromArgb(10, 10, 15);
            tableLayoutPanel.ColumnCount = 22;
            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 20F));
            tableLayoutPanel.Controls.Add(panel18, 0, 4);
            tableLayoutPanel.Controls.Add(panel11, 0, 2);
            tableLayoutPanel.Controls.Add(panel12, 2, 3);
            tableLayoutPanel.Controls.Add(panel13, 1, 3);
            tableLayoutPanel.Controls.Add(panel10, 0, 1);
            tableLayoutPanel.Dock = DockStyle.Fill;
            tableLayoutPanel.Location = new Point(0, 0);
            tableLayoutPanel.Margin = new Padding(0);
            tableLayoutPanel.Name = "tableLayoutPanel";
            tableLayoutPanel.Padding = new Padding(0, 20, 0, 20);
            tableLayoutPanel.RowCount = 6;
            tableLayoutPanel.RowStyles.Add(new RowStyle());
            tableLayoutPanel.RowStyles.Add(new RowStyle());
            tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 86.4F));
            tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 150F));
            tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            tableLayoutPanel.Size = new Size(1046, 662);
            tableLayoutPanel.TabIndex = 0;
            panel10.BackColor = Color.Transparent;
            tableLayoutPanel.SetColumnSpan(panel10, 22);
            panel10.Controls.Add(pnlHeader);
            panel10.Dock = DockStyle.Top;
            panel10.Location = new Point(0, 20);
            panel10.Margin = new Padding(0);
            panel10.Name = "panel10";
            panel10.Size = new Size(1046, 72);
            panel10.TabIndex = 14;
            // 
            // pnlHeader
            // 
            pnlHeader.BackColor = Color.FromArgb(10, 10, 15);
            pnlHeader.Controls.Add(btnClose);
            pnlHeader.Controls.Add(btnRefreshData);
            pnlHeader.Controls.Add(cmbLeague);
            pnlHeader.Controls.Add(lblCurrency);
            pnlHeader.Controls.Add(lblLeague);
            pnlHeader.Dock = DockStyle.Top;
            pnlHeader.Location = new Point(0, 0);
            pnlHeader.Margin = new Padding(0);
            pnlHeader.Name = "pnlHeader";
            pnlHeader.Padding = new Padding(20, 15, 20, 15);
            pnlHeader.Size = new Size(1046, 72);
            pnlHeader.TabIndex = 0;
            // 
            // lblLeague
            // 
            lblLeague.BackColor = Color.Transparent;
            lblLeague.Font = new Font("EnterCommand", 11F, FontStyle.Bold, GraphicsUnit.Point, 0);
            lblLeague.ForeColor = Color.ForestGreen;
            lblLeague.Location = new Point(187, 42);
            lblLeague.Margin = new Padding(0);
            lblLeague.Name = "lblLeague";
            lblLeague.Size = new Size(86, 25);
            lblLeague.TabIndex = 0;
            lblLeague.Text = "LEAGUE :";
            lblLeague.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // lblCurrency
            // 
            lblCurrency.AutoSize = true;
            lblCurrency.BackColor = Color.Transparent;
            lblCurrency.Font = new Font("EnterCommand", 11F, FontStyle.Bold, GraphicsUnit.Point, 0);
            lblCurrency.ForeColor = Color.FromArgb(200, 200, 210);
            lblCurrency.Location = new Point(383, 42);
            lblCurrency.Margin = new Padding(0);
            lblCurrency.Name = "lblCurrency";
            lblCurrency.Size = new Size(107, 25);
            lblCurrency.TabIndex = 1;
            lblCurrency.Text = "CURRENCY : ";
            lblCurrency.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // cmbLeague
            // 
            cmbLeague.BackColor = Color.FromArgb(30, 30, 45);
            cmbLeague.Font = new Font("Franklin Gothic Medium", 10F);
            cmbLeague.ForeColor = Color.FromArgb(220, 220, 230);
            cmbLeague.Location = new Point(279, 42);
            cmbLeague.Margin = new Padding(0);
            cmbLeague.Name = "cmbLeague";
            cmbLeague.Size = new Size(98, 25);
            cmbLeague.TabIndex = 2;
            // 
            // btnRefreshData
            // 
            btnRefreshData.BackColor = Color.FromArgb(220, 38, 38);
            btnRefreshData.FlatAppearance.BorderSize = 0;
            btnRefreshData.Font = new Font("EnterCommand", 10F, FontStyle.Bold, GraphicsUnit.Point, 0);
            btnRefreshData.ForeColor = Color.White;
            btnRefreshData.Location = new Point(804, 38);
            btnRefreshData.Margin = new Padding(0);
            btnRefreshData.Name = "btnRefreshData";
            btnRefreshData.Size = new Size(90, 32);
            btnRefreshData.TabIndex = 3;
            btnRefreshData.Text = "Refresh";
            btnRefreshData.UseVisualStyleBackColor = false;
            btnRefreshData.Click += OnRefreshDataClicked;
            // 
            // btnClose
            // 
            btnClose.BackColor = Color.FromArgb(161, 95, 80);
            btnClose.FlatAppearance.BorderSize = 0;
            btnClose.Font = new Font("EnterCommand", 10F, FontStyle.Bold, GraphicsUnit.Point, 0);
            btnClose.ForeColor = Color.White;
            btnClose.Location = new Point(897, 38);
            btnClose.Margin = new Padding(0);
            btnClose.Name = "btnClose";
            btnClose.Size = new Size(90, 32);
            btnClose.TabIndex = 4;
            btnClose.Text = "Close";
            btnClose.UseVisualStyleBackColor = false;
            btnClose.Click += btnClose_Click;
            // 
            // panel11
            // 
            panel11.BackColor = Color.FromArgb(10, 5, 15);
            tableLayoutPanel.SetColumnSpan(panel11, 22);
            panel11.Controls.Add(label21);
            panel11.Controls.Add(label22);
            panel11.Controls.Add(label23);
            panel11.Controls.Add(label24);
            panel11.Controls.Add(label25);
            panel11.Controls.Add(label26);
            panel11.Controls.Add(label27);
            panel11.Controls.Add(label28);
            panel11.Dock = DockStyle.Top;
            panel11.Location = new Point(0, 92);
            panel11.Margin = new Padding(0);
            panel11.Name = "panel11";
            panel11.Padding = new Padding(20, 15, 20, 15);
            panel11.Size = new Size(1046, 72);
            panel11.TabIndex = 15;
            // 
            // label21
            // 
            label21.BackColor = Color.Transparent;
            label21.Font = new Font("EnterCommand", 11F, FontStyle.Bold, GraphicsUnit.Point, 0);
            label21.ForeColor = Color.ForestGreen;
            label21.Location = new Point(187, 42);
            label21.Margin = new Padding(0);
            label21.Name = "label21";
            label21.Size = new Size(86, 25);
            label21.TabIndex = 0;
            label21.Text = "DATE & TIME";
            label21.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // label22
            // 
            label22.BackColor = Color.Transparent;
            label22.Font = new Font("EnterCommand", 11F, FontStyle.Bold, GraphicsUnit.Point, 0);
            label22.ForeColor = Color.FromArgb(200, 200, 210);
            label22.Location = new Point(379, 42);
            label22.Margin = new Padding(0);
            label22.Name = "label22";
            label22.Size = new Size(44, 25);
            label22.TabIndex = 1;
            label22.Text = "COUNT";
            label22.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // label23
            // 
            label23.BackColor = Color.Transparent;
            label23.Font = new Font("EnterCommand", 11F, FontStyle.Bold, GraphicsUnit.Point, 0);
            label23.ForeColor = Color.FromArgb(200, 200, 210);
            label23.Location = new Point(521, 42);
            label23.Margin = new Padding(0);
            label23.Name = "label23";
            label23.Size = new Size(72, 25);
            label23.TabIndex = 1;
            label23.Text = "MIN PRICE";
            label23.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // label24
            // 
            label24.BackColor = Color.Transparent;
            label24.Font = new Font("EnterCommand", 11F, FontStyle.Bold, GraphicsUnit.Point, 0);
            label24.ForeColor = Color.FromArgb(200, 200, 210);
            label24.Location = new Point(671, 42);
            label24.Margin = new Padding(0);
            label24.Name = "label24";
            label24.Size = new Size(72, 25);
            label24.TabIndex = 1;
            label24.Text = "MAX PRICE";
            label24.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // label25
            // 
            label25.BackColor = Color.Transparent;
            label25.Font = new Font("EnterCommand", 11F, FontStyle.Bold, GraphicsUnit.Point, 0);
            label25.ForeColor = Color.FromArgb(200, 200, 210);
            label25.Location = new Point(820, 42);
            label25.Margin = new Padding(0);
            label25.Name = "label25";
            label25.Size = new Size(83, 25);
            label25.TabIndex = 1;
            label25.Text = "MIN VOLUME";
            label25.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // label26
            // 
            label26.BackColor = Color.Transparent;
            label26.Font = new Font("EnterCommand", 11F, FontStyle.Bold, GraphicsUnit.Point, 0);
            label26.ForeColor = Color.FromArgb(200, 200, 210);
            label26.Location = new Point(969, 42);
            label26.Margin = new Padding(0);
            label26.Name = "label26";
            label26.Size = new Size(89, 25);
            label26.TabIndex = 1;
            label26.Text = "MAX VOLUME";
            label26.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // label27
            // 
            label27.BackColor = Color.Transparent;
            label27.Font = new Font("EnterCommand", 10F, FontStyle.Bold, GraphicsUnit.Point, 0);
            label27.ForeColor = Color.White;
            label27.Location = new Point(817, 23);
            label27.Margin = new Padding(0);
            label27.Name = "label27";
            label27.Size = new Size(80, 19);
            label27.TabIndex = 1;
            label27.Text = "History";
            label27.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // label28
            // 
            label28.BackColor = Color.Transparent;
            label28.Font = new Font("EnterCommand", 10F, FontStyle.Bold, GraphicsUnit.Point, 0);
            label28.ForeColor = Color.FromArgb(219, 190, 170);
            label28.Location = new Point(749, 4);
            label28.Margin = new Padding(0);
            label28.Name = "label28";
            label28.Size = new Size(203, 19);
            label28.TabIndex = 1;
            label28.Text = "Poe.WTF History";
            label28.TextAlign = ContentAlignment.MiddleRight;
            // 
            // panel12
            // 
            panel12.BackColor = Color.FromArgb(18, 18, 28);
            panel12.Controls.Add(dgvHistory);
            panel12.Dock = DockStyle.Fill;
            panel12.Location = new Point(956, 258);
            panel12.Margin = new Padding(0);
            panel12.Name = "panel12";
            panel12.Paint += OnSparkLinePaint;
            panel12.Size = new Size(70, 384);
            panel12.TabIndex = 0;
            // 
            // panel13
            // 
            panel13.BackColor = Color.FromArgb(10, 10, 15);
            panel13.Controls.Add(panel19);
            panel13.Controls.Add(panel26);
            panel13.Dock = DockStyle.Fill;
            panel13.Location = new Point(20, 258);
            panel13.Margin = new Padding(0);
            panel13.Name = "panel13";
            panel13.Size = new Size(936, 384);
            panel13.TabIndex = 1;
            // 
            // panel18
            // 
            panel18.BackColor = Color.FromArgb(10, 10, 15);
            tableLayoutPanel.SetColumnSpan(panel18, 22);
            panel18.Controls.Add(label30);
            panel18.Dock = DockStyle.Fill;
            panel18.Location = new Point(0, 642);
            panel18.Margin = new Padding(0);
            panel18.Name = "panel18";
            panel18.Padding = new Padding(20);
            panel18.Size = new Size(1046, 150);
            panel18.TabIndex = 16;
            // 
            // label30
            // 
            label30.BackColor = Color.Transparent;
            label30.Dock = DockStyle.Top;
            label30.Font = new Font("Franklin Gothic Medium", 10F);
            label30.ForeColor = Color.LightYellow;
            label30.Location = new Point(0, 20);
            label30.Name = "label30";
            label30.Size = new Size(1046, 150);
            label30.TabIndex = 1;
            label30.Text = "Currency history data from poe.watch, updated hourly.";
            label30.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // panel26
            // 
            panel26.BackColor = Color.FromArgb(18, 18, 28);
            panel26.Location = new Point(582, 0);
            panel26.Name = "panel26";
            panel26.Size = new Size(41, 384);
            panel26.TabIndex = 3;
            // 
            // dgvHistory
            // 
            dgvHistory.AllowUserToAddRows = false;
            dgvHistory.AllowUserToOrderColumns = true;
            dgvHistory.AutoGenerateColumns = false;
            dataGridViewCellStyle1.Alignment = DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle1.BackColor = Color.FromArgb(20, 20, 30);
            dataGridViewCellStyle1.Font = new Font("Franklin Gothic Medium", 10F, FontStyle.Bold, GraphicsUnit.Point, 0);
            dataGridViewCellStyle1.ForeColor = Color.AntiqueWhite;
            dataGridViewCellStyle1.SelectionBackColor = Color.FromArgb(70, 10, 10);
            dataGridViewCellStyle1.SelectionForeColor = Color.White;
            dataGridViewCellStyle1.WrapMode = DataGridViewTriState.False;
            dgvHistory.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            dgvHistory.ColumnHeadersHeight = 29;
            dgvHistory.Columns.AddRange(new DataGridViewColumn[] { Timestamp, DataPoints, MinPrice, MaxPrice, MinVolume, MaxVolume });
            dataGridViewCellStyle2.Alignment = DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = Color.FromArgb(10, 10, 15);
            dataGridViewCellStyle2.Font = new Font("Consolas", 11.25F);
            dataGridViewCellStyle2.ForeColor = Color.White;
            dataGridViewCellStyle2.SelectionBackColor = Color.FromArgb(70, 10, 10);
            dataGridViewCellStyle2.SelectionForeColor = Color.White;
            dataGridViewCellStyle2.WrapMode = DataGridViewTriState.False;
            dgvHistory.DefaultCellStyle = dataGridViewCellStyle2;
            dgvHistory.Dock = DockStyle.Fill;
            dgvHistory.EnableHeadersVisualStyles = false;
            dgvHistory.Location = new Point(-2, 6);
            dgvHistory.Margin = new Padding(0);
            dgvHistory.Name = "dgvHistory";
            dgvHistory.ReadOnly = true;
            dgvHistory.RowTemplate.Resizable = DataGridViewTriState.False;
            dgvHistory.Size = new Size(874, 708);
            dgvHistory.TabIndex = 0;
            // 
            // Timestamp
            // 
            Timestamp.DataPropertyName = "Timestamp";
            dataGridViewCellStyle3.BackColor = Color.FromArgb(14, 14, 20);
            dataGridViewCellStyle3.Font = new Font("EnterCommand", 10.25F);
            dataGridViewCellStyle3.ForeColor = Color.White;
            dataGridViewCellStyle3.Padding = new Padding(6, 0, 0, 0);
            Timestamp.DefaultCellStyle = dataGridViewCellStyle3;
            Timestamp.HeaderText = "DATE & TIME";
            Timestamp.Name = "Timestamp";
            Timestamp.ReadOnly = true;
            Timestamp.Width = 137;
            // 
            // DataPoints
            // 
            DataPoints.DataPropertyName = "DataPoints";
            dataGridViewCellStyle4.BackColor = Color.FromArgb(14, 14, 20);
            dataGridViewCellStyle4.Font = new Font("EnterCommand", 10.25F);
            dataGridViewCellStyle4.ForeColor = Color.White;
            dataGridViewCellStyle4.Padding = new Padding(6, 0, 0, 0);
            DataPoints.DefaultCellStyle = dataGridViewCellStyle4;
            DataPoints.HeaderText = "COUNT";
            DataPoints.Name = "DataPoints";
            DataPoints.ReadOnly = true;
            DataPoints.Width = 130;
            // 
            // MinPrice
            // 
            MinPrice.DataPropertyName = "MinPrice";
            dataGridViewCellStyle5.BackColor = Color.FromArgb(14, 14, 20);
            dataGridViewCellStyle5.Font = new Font("EnterCommand", 10.25F);
            dataGridViewCellStyle5.ForeColor = Color.White;
            dataGridViewCellStyle5.Padding = new Padding(6, 0, 0, 0);
            MinPrice.DefaultCellStyle = dataGridViewCellStyle5;
            MinPrice.HeaderText = "MIN PRICE";
            MinPrice.Name = "MinPrice";
            MinPrice.ReadOnly = true;
            MinPrice.Width = 160;
            // 
            // MaxPrice
            // 
            MaxPrice.DataPropertyName = "MaxPrice";
            dataGridViewCellStyle6.BackColor = Color.FromArgb(14, 14, 20);
            dataGridViewCellStyle6.Font = new Font("EnterCommand", 10.25F);
            dataGridViewCellStyle6.ForeColor = Color.White;
            dataGridViewCellStyle6.Padding = new Padding(6, 0, 0, 0);
            MaxPrice.DefaultCellStyle = dataGridViewCellStyle6;
            MaxPrice.HeaderText = "MAX PRICE";
            MaxPrice.Name = "MaxPrice";
            MaxPrice.ReadOnly = true;
            MaxPrice.Width = 155;
            // 
            // MinVolume
            // 
            MinVolume.DataPropertyName = "MinVolume";
            MinVolume.HeaderText = "MIN VOLUME";
            MinVolume.Name = "MinVolume";
            MinVolume.ReadOnly = true;
            MinVolume.Width = 154;
            // 
            // MaxVolume
            // 
            MaxVolume.DataPropertyName = "MaxVolume";
            MaxVolume.HeaderText = "MAX VOLUME";
            MaxVolume.Name = "MaxVolume";
            MaxVolume.ReadOnly = true;
            MaxVolume.Width = 153;
            // 
            // panel19
            // 
            panel19.BackColor = Color.FromArgb(20, 8, 12);
            panel19.Controls.Add(dgvHistory);
            panel19.Dock = DockStyle.Fill;
            panel19.Location = new Point(0, 0);
            panel19.Margin = new Padding(0);
            panel19.Name = "panel19";
            panel19.Padding = new Padding(0, 4, 0, 6);
            panel19.Size = new Size(936, 384);
            panel19.TabIndex = 2;
            // 
            // label1
            // 
            label1.BackColor = Color.FromArgb(10, 10, 15);
            label1.BorderStyle = BorderStyle.FixedSingle;
            label1.Dock = DockStyle.Top;
            label1.Font = new Font("EnterCommand", 9.25F, FontStyle.Regular);
            label1.ForeColor = Color.FromArgb(130, 130, 190);
            label1.Location = new Point(20, 231);
            label1.Name = "label1";
            label1.Size = new Size(1006, 27);
            label1.TabIndex = 17;
            label1.Text = "Currency History For The Last 24 Hours";
            label1.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // label2
            // 
            label2.BackColor = Color.FromArgb(40, 33, 40);
            label2.BorderStyle = BorderStyle.FixedSingle;
            label2.Dock = DockStyle.Top;
            label2.Font = new Font("EnterCommand", 9.25F, FontStyle.Regular);
            label2.ForeColor = Color.FromArgb(130, 130, 190);
            label2.Location = new Point(20, 204);
            label2.Name = "label2";
            label2.Size = new Size(1006, 27);
            label2.TabIndex = 18;
            label2.Text = "This is an additional graph showing the price history for the selected currency over the last 24 hours";
            label2.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // CurrencyHistoryForm
            // 
            AutoScaleDimensions = new SizeF(9F, 20F);
            BackColor = Color.White;
            ClientSize = new Size(1046, 662);
            Controls.Add(label1);
            Controls.Add(tableLayoutPanel);
            Controls.Add(label2);
            DoubleBuffered = true;
            Margin = new Padding(3, 4, 3, 4);
            Name = "CurrencyHistoryForm";
            StartPosition = FormStartPosition.CenterParent;
            TopMost = true;
            tableLayoutPanel.ResumeLayout(false);
            panel10.ResumeLayout(false);
            pnlHeader.ResumeLayout(false);
            panel11.ResumeLayout(false);
            panel12.ResumeLayout(false);
            panel13.ResumeLayout(false);
            panel18.ResumeLayout(false);
            panel26.ResumeLayout(false);
            ((ISupportInitialize)dgvHistory).EndInit();
            panel19.ResumeLayout(false);
            ResumeLayout(false);
        }

        /// <summary>
        /// Maps each hour's timestamp to primary plus secondary volume, skipping hours with no
        /// timestamp or a price of zero or less. A total of zero becomes null, and a repeated hour
        /// keeps its last entry. Example: primary 3 and secondary null give 3; both null give 0,
        /// stored as null.
        /// </summary>
        private static Dictionary<long, decimal?> BuildVolumeMap(IEnumerable<HourlyMarketPrice> history)
        {
            var lookup = new Dictionary<long, decimal?>();
            foreach (var entry in history)
            {
                if (!entry.HourTimestampMs.HasValue)
                    continue;

                decimal value = entry.ValueChaos ?? 0m;
                if (value <= 0)
                    continue;

                decimal volume = (entry.VolumePrimaryValue ?? 0m) + (entry.VolumeSecondaryValue ?? 0m);
                lookup[entry.HourTimestampMs.Value] = volume > 0 ? volume : null;
            }

            return lookup;
        }

        // --- Core Logic ---
        private async Task LoadInitialDataAsync()
        {
            // Kept disabled until the list and its selection handler are in place.
            cmbLeague!.Enabled = false;
            try
            {
                await _client.EnsureKnownLeaguesAsync();
                var leagues = await _client.GetAllLeaguesAsync();

                // Sorting to keep standard leagues at the top, then SSF, then HCSSF
                var standardLeagues = leagues.Where(l => !l.ToUpper().Contains("SSF") && !l.ToUpper().Contains("HCSSF")).OrderBy(l => l).ToList();
                // A name containing "HCSSF" also contains "SSF", so it is excluded here explicitly
                // and only listed in the third group.
                var ssfLeagues = leagues.Where(l => l.ToUpper().Contains("SSF") && !l.ToUpper().Contains("HCSSF")).OrderBy(l => l).ToList();
                var hcssfLeagues = leagues.Where(l => l.ToUpper().Contains("HCSSF")).OrderBy(l => l).ToList();

                var sortedLeagues = new List<string>();
                sortedLeagues.AddRange(standardLeagues);
                sortedLeagues.AddRange(ssfLeagues);
                sortedLeagues.AddRange(hcssfLeagues);

                cmbLeague.DataSource = sortedLeagues;
                // Attached after DataSource is set, so binding the list raises no fetch. Setting
                // SelectedItem below may still raise the handler; the counter in
                // RefreshHistoryAsync then keeps only the newest result.
                cmbLeague.SelectedIndexChanged += OnLeagueSelectionChanged;
                // A listed league set by SetCurrency before the list arrived is kept; otherwise the
                // first one, and an empty list falls back to the client's default league.
                _selectedLeague = sortedLeagues.FirstOrDefault(l => string.Equals(l, _selectedLeague, StringComparison.OrdinalIgnoreCase)) ?? sortedLeagues.FirstOrDefault() ?? PoeEconomyClient.DefaultLeague;
                cmbLeague.SelectedItem = _selectedLeague;
            }
            catch
            {
                // On any failure the default league is the only choice offered.
                var fallback = new[] { PoeEconomyClient.DefaultLeague };
                cmbLeague.DataSource = fallback;
                _selectedLeague = PoeEconomyClient.DefaultLeague;
            }
            finally
            {
                cmbLeague.Enabled = true;
            }

            // Runs after both paths, so the label and first fetch happen even if loading leagues
            // failed; the fetch is skipped while no currency is set.
            DisplaySelectedItemDetails();
            await RefreshHistoryAsync(force: false).ConfigureAwait(false);
        }

        private bool IsReady() => true;

        private void DisplaySelectedItemDetails()
        {
                // With no currency selected this shows "CURRENCY : ".
                lblCurrency!.Text = $"CURRENCY : {_selectedCurrencyId}".ToUpper();
        }

        /// <summary>
        /// force is passed straight to the client. A failure shows an empty list instead of rows
        /// from an earlier selection.
        /// </summary>
        private async Task RefreshHistoryAsync(bool force)
        {
            if (string.IsNullOrEmpty(_selectedLeague) || string.IsNullOrEmpty(_selectedCurrencyId)) return;

            // Only the latest fetch is shown, so an older one that finishes later is dropped.
            int refresh = ++_refreshCount;
            try
            {
                // Example: fetch A takes count 1 and fetch B takes count 2. When A returns after B
                // started, 1 != 2, so A's result is dropped.
                var history = await _client.GetCurrencyHistoryAsync(_selectedCurrencyId, _selectedLeague!, force).ConfigureAwait(false);
                if (refresh != _refreshCount) return;
                _lastHistory = history;
                UpdateHistoryList();
            }
            catch
            {
                if (refresh != _refreshCount) return;
                _lastHistory = new List<HourlyMarketPrice>();
                UpdateHistoryList();
            }
        }

        private void UpdateHistoryList()
        {
            // After ConfigureAwait(false) this may run off the UI thread; BeginInvoke re-runs it
            // on the UI thread.
            if (InvokeRequired) { BeginInvoke(new Action(UpdateHistoryList)); return; }

            dgvHistory!.Rows.Clear();
            // Repaints the line even when no rows follow.
            panel12!.Invalidate();

            // Rows skip hours with no price, a price of zero or less, or no timestamp. The line
            // also draws zero or negative prices.
            foreach (var entry in _lastHistory.Where(h => h.ValueChaos != null && h.ValueChaos > 0 && h.HourTimestampMs != null))
            {
                // Values are added by position, so their order must match the column order
                // Timestamp, DataPoints, MinPrice, MaxPrice, MinVolume, MaxVolume.
                dgvHistory.Rows.Add(
                    FormatTimestamp(entry),
                    entry.SparkLineMetadata?.Count.ToString() ?? "-",
                    FormatNumberElegant(entry.MinValue),
                    FormatNumberElegant(entry.MaxValue),
                    FormatNumberElegant(entry.MinVolumeValue),
                    FormatNumberElegant(entry.MaxVolumeValue)
                );
            }
        }

        private void OnLeagueSelectionChanged(object? sender, EventArgs e)
        {
            // A selected item that is not a string keeps the previous league.
            _selectedLeague = cmbLeague!.SelectedItem as string ?? _selectedLeague;
            _ = RefreshHistoryAsync(force: false);
        }

        /// <summary>
        /// Milliseconds since the Unix epoch, shown in local time; 0 is midnight 1970-01-01 UTC
        /// converted to the local zone.
        /// </summary>
        private string? FormatTimestamp(HourlyMarketPrice a) => !a.HourTimestampMs.HasValue ? "Unknown" : DateTimeOffset.FromUnixTimeMilliseconds(a.HourTimestampMs.Value).ToLocalTime().ToString("MM/dd/yyyy HH:mm");

        private static string ConvertToAsciiQuotes(string input)
        {
            return input
                   .Replace("‘", "'")
                   .Replace("’", "'")
                   .Replace("“", "\"")
                   .Replace("”", "\"");
        }

        /// <summary>
        /// Curly quotes become ASCII quotes, then the string is normalized to form C and trimmed.
        /// </summary>
        private string? cleanString(string input) => ConvertToAsciiQuotes(input).Normalize().Trim();

        /// <summary>
        /// Both parts null gives "0"; a single null part counts as zero. Example: 1500 and null
        /// give "1.5k".
        /// </summary>
        private string GetVolumeString(HourlyMarketPrice entry)
        {
            if (entry.VolumePrimaryValue == null && entry.VolumeSecondaryValue == null)
                return "0";

            decimal total = (entry.VolumePrimaryValue ?? 0) + (entry.VolumeSecondaryValue ?? 0);
            return FormatNumberElegant(total);
        }
        
        /// <summary>
        /// Examples: 2345678 gives "2.35M", 1234 gives "1.2k" and 12.5 gives "12.5". Values below
        /// 1000, negatives included, take the last branch, and the separator follows the current
        /// culture.
        /// </summary>
        private static string FormatNumberElegant(decimal value) => value >= 1000000 ? (value / 1000000M).ToString("0.##") + "M" : (value >= 1000 ? (value / 1000M).ToString("0.#") + "k" : value.ToString("0.################"));
        private static decimal? AmendNaN(decimal? a) => a;
        /// <summary>
        /// A missing value shows as "-".
        /// </summary>
        private static string FormatNumberElegant(decimal? value) => !value.HasValue ? "-" : FormatNumberElegant(value.Value);

        // --- Drawing ---
        private void OnSparkLinePaint(object? sender, PaintEventArgs e)
        {
            if (!(_lastHistory?.Any() ?? false)) return;

            // Entries are sorted by hour because x is measured from the earliest timestamp.
            var data = _lastHistory.Where(h => h.HourTimestampMs != null).OrderBy(h => h.HourTimestampMs!.Value).ToList();
            if (data.Count < 2) return;

            long minTimeStamp = data[0].HourTimestampMs!.Value;
            long maxTimestamp = data[data.Count - 1].HourTimestampMs!.Value;
            // Hours without a price still count toward the time span, so such hours at either end
            // leave empty margins.
            float timeRange = (float)(maxTimestamp - minTimeStamp);
            if (timeRange == 0) return;
            // Hours without a price draw nothing.
            if (!data.Any(item => item.ValueChaos.HasValue)) return;

            decimal minValue = data.Where(item => item.ValueChaos.HasValue).Min(item => item.ValueChaos!.Value);
            decimal maxValue = data.Where(item => item.ValueChaos.HasValue).Max(item => item.ValueChaos!.Value);
            decimal range = maxValue - minValue;
            // The drawing area's size comes from the clip rectangle of this paint.
            var w = e.ClipRectangle.Width;
            var h = e.ClipRectangle.Height;
            // Example: h = 100, min 10, max 20 gives yScale 10, so price 15 lands at y = 100 - 50
            // = 50.
            float xScale = w / timeRange;
            // A higher price is drawn higher; a flat series (range 0) lies on the bottom edge.
            float yScale = ((range <= 0) ? h : (float)(h / range));

            using var pen = new Pen(Color.FromArgb(255, 220, 38, 38), 2f);
            decimal value = 0m;
            long timestamp = 0;
            bool valueSet = false;
            // Joins consecutive priced hours, so an hour without a price is bridged by one
            // straight segment.
            foreach (var item in data.Where(item => item.ValueChaos.HasValue).OrderBy(item => item.HourTimestampMs!.Value))
            {
                // The first point only sets the starting position; lines begin with the second.
                if (!valueSet)
                {
                    value = item.ValueChaos!.Value;
                    timestamp = item.HourTimestampMs!.Value;
                    valueSet = true;
                    continue;
                }

                decimal value2 = item.ValueChaos!.Value;
                PointF pos = new PointF((float)(timestamp - minTimeStamp) * xScale, h - (float)(value - minValue) * yScale);
                PointF pos2 = new PointF((float)(item.HourTimestampMs!.Value - minTimeStamp) * xScale, h - (float)(value2 - minValue) * yScale);
                e.Graphics.DrawLine(pen, pos, pos2);
                value = value2;
                timestamp = item.HourTimestampMs!.Value;
            }
        }

        // --- Form Lifecycle ---

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
        }

        private void onAppTheme_Changed(bool applyTheme)
        {
            // Takes its colors from the shared UiTheme; the flag argument is not read.
            tableLayoutPanel!.BackColor = JalbeLio.UiTheme.AppBackground;
            BackColor = JalbeLio.UiTheme.AppBackground;
            ForeColor = JalbeLio.UiTheme.AppInputTextAndBorderColor;

            pnlHeader!.BackColor = JalbeLio.UiTheme.AppBackground;
            pnlHeader.ForeColor = JalbeLio.UiTheme.ButtonPressed;
        }

        /// <summary>
        /// Scales a 3-pixel top padding to row height. Rows up to 31 get 0; 40 gives 3*40/31 =
        /// 3.87, rounded to 4; 62 gives 6.
        /// </summary>
        private int GetAdjustedCellTopPadding()
        {
            return dgvHistory!.RowTemplate.Height <= 31
                ? 0
                : Math.Max(1, (int)Math.Round(3.0 * dgvHistory.RowTemplate.Height / 31.0, MidpointRounding.AwayFromZero));
        }

        /// <summary>
        /// Redraws the current rows at once, then a forced fetch replaces them when it finishes.
        /// </summary>
        private async void OnRefreshDataClicked(object? sender, EventArgs a)
        {
            if (_lastHistory.Count != 0)
            {
                UpdateHistoryList();
            }

            await RefreshHistoryAsync(force: true);
        }

        private void ApplyThemeStyles()
        {
        }

        private void btnClose_Click(object? sender, EventArgs e)
        {
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            // Disposes the components container created in InitializeComponent before the base
            // form is disposed.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
