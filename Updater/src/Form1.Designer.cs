using System.Drawing;
using System.Windows.Forms;

namespace Updater
{
    partial class Form1
    {
        private System.ComponentModel.IContainer components = null;
        private Panel panelHeader;
        private Label lblLogo;
        private Label lblTitle;
        private Label lblSubtitle;
        private Label lblVersion;
        private Panel panelContent;
        private Label lblStage;
        private Label lblDetail;
        private Panel panelProgressTrack;
        private Panel panelProgressFill;
        private Label lblPercent;
        private Button btnCancel;
        private Label lblHint;

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.panelHeader = new Panel();
            this.lblVersion = new Label();
            this.lblSubtitle = new Label();
            this.lblTitle = new Label();
            this.lblLogo = new Label();
            this.panelContent = new Panel();
            this.lblPercent = new Label();
            this.panelProgressTrack = new Panel();
            this.panelProgressFill = new Panel();
            this.lblDetail = new Label();
            this.lblStage = new Label();
            this.btnCancel = new Button();
            this.lblHint = new Label();
            this.panelHeader.SuspendLayout();
            this.panelContent.SuspendLayout();
            this.panelProgressTrack.SuspendLayout();
            this.SuspendLayout();

            // panelHeader
            this.panelHeader.BackColor = Color.FromArgb(24, 37, 67);
            this.panelHeader.Controls.Add(this.lblVersion);
            this.panelHeader.Controls.Add(this.lblSubtitle);
            this.panelHeader.Controls.Add(this.lblTitle);
            this.panelHeader.Controls.Add(this.lblLogo);
            this.panelHeader.Dock = DockStyle.Top;
            this.panelHeader.Location = new Point(0, 0);
            this.panelHeader.Margin = new Padding(4);
            this.panelHeader.Name = "panelHeader";
            this.panelHeader.Size = new System.Drawing.Size(582, 93);
            this.panelHeader.TabIndex = 0;

            // lblVersion
            this.lblVersion.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.lblVersion.Font = new Font("Microsoft JhengHei UI", 8.25F);
            this.lblVersion.ForeColor = Color.FromArgb(164, 176, 203);
            this.lblVersion.Location = new Point(421, 19);
            this.lblVersion.Margin = new Padding(4, 0, 4, 0);
            this.lblVersion.Name = "lblVersion";
            this.lblVersion.Size = new System.Drawing.Size(135, 22);
            this.lblVersion.TabIndex = 3;
            this.lblVersion.Text = "更新器";
            this.lblVersion.TextAlign = ContentAlignment.TopRight;

            // lblSubtitle
            this.lblSubtitle.AutoSize = true;
            this.lblSubtitle.Font = new Font("Microsoft JhengHei UI", 9F);
            this.lblSubtitle.ForeColor = Color.FromArgb(181, 193, 218);
            this.lblSubtitle.Location = new Point(102, 56);
            this.lblSubtitle.Margin = new Padding(4, 0, 4, 0);
            this.lblSubtitle.Name = "lblSubtitle";
            this.lblSubtitle.Size = new System.Drawing.Size(189, 19);
            this.lblSubtitle.TabIndex = 2;
            this.lblSubtitle.Text = "更新最新版本，請稍候片刻";

            // lblTitle
            this.lblTitle.AutoSize = true;
            this.lblTitle.Font = new Font("Microsoft JhengHei UI", 15.75F, FontStyle.Bold);
            this.lblTitle.ForeColor = Color.White;
            this.lblTitle.Location = new Point(100, 16);
            this.lblTitle.Margin = new Padding(4, 0, 4, 0);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(216, 35);
            this.lblTitle.TabIndex = 1;
            this.lblTitle.Text = "JalbeLio 自動更新";

            // lblLogo
            this.lblLogo.BackColor = Color.FromArgb(48, 115, 246);
            this.lblLogo.Font = new Font("Segoe UI Symbol", 20F, FontStyle.Bold);
            this.lblLogo.ForeColor = Color.White;
            this.lblLogo.Location = new Point(28, 19);
            this.lblLogo.Margin = new Padding(4, 0, 4, 0);
            this.lblLogo.Name = "lblLogo";
            this.lblLogo.Size = new System.Drawing.Size(55, 55);
            this.lblLogo.TabIndex = 0;
            this.lblLogo.Text = "↻";
            this.lblLogo.TextAlign = ContentAlignment.MiddleCenter;

            // panelContent
            this.panelContent.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right)));
            this.panelContent.BackColor = Color.WhiteSmoke;
            this.panelContent.Controls.Add(this.lblPercent);
            this.panelContent.Controls.Add(this.panelProgressTrack);
            this.panelContent.Controls.Add(this.lblDetail);
            this.panelContent.Controls.Add(this.lblStage);
            this.panelContent.Location = new Point(25, 102);
            this.panelContent.Margin = new Padding(4);
            this.panelContent.Name = "panelContent";
            this.panelContent.Size = new System.Drawing.Size(532, 139);
            this.panelContent.TabIndex = 1;

            // lblPercent
            this.lblPercent.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.lblPercent.Font = new Font("Segoe UI", 9F, FontStyle.Bold);
            this.lblPercent.ForeColor = Color.FromArgb(48, 115, 246);
            this.lblPercent.Location = new Point(439, 30);
            this.lblPercent.Margin = new Padding(4, 0, 4, 0);
            this.lblPercent.Name = "lblPercent";
            this.lblPercent.Size = new System.Drawing.Size(60, 22);
            this.lblPercent.TabIndex = 3;
            this.lblPercent.Text = "0%";
            this.lblPercent.TextAlign = ContentAlignment.TopRight;

            // panelProgressTrack
            this.panelProgressTrack.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
            this.panelProgressTrack.BackColor = Color.FromArgb(229, 234, 242);
            this.panelProgressTrack.Controls.Add(this.panelProgressFill);
            this.panelProgressTrack.Location = new Point(32, 104);
            this.panelProgressTrack.Margin = new Padding(4);
            this.panelProgressTrack.Name = "panelProgressTrack";
            this.panelProgressTrack.Size = new System.Drawing.Size(467, 12);
            this.panelProgressTrack.TabIndex = 2;

            // panelProgressFill
            this.panelProgressFill.BackColor = Color.FromArgb(48, 115, 246);
            this.panelProgressFill.Dock = DockStyle.Left;
            this.panelProgressFill.Location = new Point(0, 0);
            this.panelProgressFill.Margin = new Padding(4);
            this.panelProgressFill.Name = "panelProgressFill";
            this.panelProgressFill.Size = new System.Drawing.Size(0, 12);
            this.panelProgressFill.TabIndex = 0;

            // lblDetail
            this.lblDetail.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
            this.lblDetail.AutoEllipsis = true;
            this.lblDetail.Font = new Font("Microsoft JhengHei UI", 9F);
            this.lblDetail.ForeColor = Color.FromArgb(100, 116, 139);
            this.lblDetail.Location = new Point(30, 62);
            this.lblDetail.Margin = new Padding(4, 0, 4, 0);
            this.lblDetail.Name = "lblDetail";
            this.lblDetail.Size = new System.Drawing.Size(469, 25);
            this.lblDetail.TabIndex = 1;
            this.lblDetail.Text = "正在啟動更新程序…";

            // lblStage
            this.lblStage.AutoSize = true;
            this.lblStage.Font = new Font("Microsoft JhengHei UI", 11.25F, FontStyle.Bold);
            this.lblStage.ForeColor = Color.FromArgb(30, 41, 59);
            this.lblStage.Location = new Point(29, 26);
            this.lblStage.Margin = new Padding(4, 0, 4, 0);
            this.lblStage.Name = "lblStage";
            this.lblStage.Size = new System.Drawing.Size(124, 24);
            this.lblStage.TabIndex = 0;
            this.lblStage.Text = "正在準備更新";

            // btnCancel
            this.btnCancel.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.btnCancel.BackColor = Color.WhiteSmoke;
            this.btnCancel.Cursor = Cursors.Hand;
            this.btnCancel.FlatAppearance.BorderColor = Color.FromArgb(203, 213, 225);
            this.btnCancel.FlatAppearance.MouseDownBackColor = Color.FromArgb(226, 232, 240);
            this.btnCancel.FlatAppearance.MouseOverBackColor = Color.FromArgb(241, 245, 249);
            this.btnCancel.FlatStyle = FlatStyle.Flat;
            this.btnCancel.Font = new Font("Microsoft JhengHei UI", 9F);
            this.btnCancel.ForeColor = Color.FromArgb(71, 85, 105);
            this.btnCancel.Location = new Point(442, 254);
            this.btnCancel.Margin = new Padding(4);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(115, 40);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "取消更新";
            this.btnCancel.UseVisualStyleBackColor = false;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);

            // lblHint
            this.lblHint.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            this.lblHint.AutoSize = true;
            this.lblHint.Font = new Font("Microsoft JhengHei UI", 8.25F);
            this.lblHint.ForeColor = Color.FromArgb(148, 163, 184);
            this.lblHint.Location = new Point(26, 261);
            this.lblHint.Margin = new Padding(4, 0, 4, 0);
            this.lblHint.Name = "lblHint";
            this.lblHint.Size = new System.Drawing.Size(246, 18);
            this.lblHint.TabIndex = 3;
            this.lblHint.Text = "更新期間請勿開啟程式資料夾中的檔案";

            // Form1
            this.AutoScaleDimensions = new System.Drawing.SizeF(120F, 120F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.BackColor = Color.FromArgb(244, 247, 251);
            this.ClientSize = new System.Drawing.Size(582, 306);
            this.ControlBox = false;
            this.Controls.Add(this.lblHint);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.panelContent);
            this.Controls.Add(this.panelHeader);
            this.Font = new Font("Microsoft JhengHei UI", 9F);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new Padding(4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Form1";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "JalbeLio 更新程式";
            this.TopMost = true;
            this.FormClosing += new FormClosingEventHandler(this.Form1_FormClosing);
            this.Shown += new System.EventHandler(this.Form1_Shown);
            this.panelHeader.ResumeLayout(false);
            this.panelHeader.PerformLayout();
            this.panelContent.ResumeLayout(false);
            this.panelContent.PerformLayout();
            this.panelProgressTrack.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
