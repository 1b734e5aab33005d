/*
 * Lets the user edit the notification token and choose which crucible tiers are notified, reading
 * and writing both through the Settings of the Main instance passed in. The constructor fills the
 * controls from Settings after InitializeComponent has wired every check box handler, so the
 * initial load and later clicks go through the same handlers. Each tier box stores its inverted
 * state on every toggle, while the token reaches Settings only through the Save label. A link
 * label opens the token authorization page in the default browser.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace JalbeLio
{
    /// <summary>
    /// Dialog for the notification token and the tier choices. Each tier choice is written to
    /// settings as soon as its box changes, not on Save.
    /// </summary>
    public class LineNotify : Form
    {
        /// <summary>
        /// Source of Settings and of RefreshFilter; every handler below reaches the application
        /// only through this field.
        /// </summary>
        private Main main;
        private IContainer components;
        private Label labelToken;
        private TextBox textBox1;
        private LinkLabel linkLabelToken;
        private Label labelInfo;
        private CheckBox checkBoxOrib;
        private CheckBox checkBoxUnknown;
        private CheckBox checkBoxMap;
        private CheckBox checkBoxNova;
        private Label labelTiers;
        private CheckBox checkBoxStar;
        private CheckBox checkBoxSovereign;
        private CheckBox checkBoxAscended;
        private Label labelNote;
        private GroupBox groupBoxCrucible;
        private Label labelSave;

        public LineNotify(Main main)
        {
            InitializeComponent();
            textBox1.Enabled = true;
            // Must be assigned before the Checked assignments below, because those raise
            // CheckedChanged and the handlers dereference this field; assigning it later would
            // throw NullReferenceException.
            this.main = main;
            linkLabelToken.LinkBehavior = LinkBehavior.NeverUnderline;
            linkLabelToken.BackColor = Color.Transparent;
            labelToken.BackColor = Color.Transparent;
            linkLabelToken.LinkClicked += new LinkLabelLinkClickedEventHandler(this.linkLabelToken_LinkClicked);
            // Settings hold the inverse of each box, so a checked box is stored as false. The
            // handlers are already wired, so a box that becomes checked here raises CheckedChanged
            // and writes the same value back.
            this.checkBoxUnknown.Checked = !main.Settings.GetCrucibleTierUnknown();
            this.checkBoxMap.Checked = !main.Settings.GetCrucibleTierMap();
            this.checkBoxOrib.Checked = !main.Settings.GetCrucibleTierOrib();
            this.checkBoxNova.Checked = !main.Settings.GetCrucibleTierNova();
            this.checkBoxStar.Checked = !main.Settings.GetCrucibleTierStar();
            this.checkBoxSovereign.Checked = !main.Settings.GetCrucibleTierSovereign();
            this.checkBoxAscended.Checked = !main.Settings.GetCrucibleTierAscended();
            // Setting Text raises TextChanged, whose handler does nothing, so loading the token
            // writes nothing back to Settings.
            this.textBox1.Text = main.Settings.GetLineToken();
        }

        /// <summary>
        /// On .NET Framework, Process.Start with a URL opens it in the default browser through the
        /// shell.
        /// </summary>
        private void linkLabelToken_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // The new colour stays for as long as this dialog is open, and each click launches the
            // page again.
            linkLabelToken.LinkColor = Color.FromArgb(75, 75, 255);
            Process.Start("https://notify-bot.line.me/oauth/authorize?response_type=code&client_id=YOUR_CLIENT_ID&redirect_uri=http://localhost/Callback/&scope=notify&state=NO_STATE");
        }

        /// <summary>
        /// Only the token is saved here, as the box shows it (the saved token when the dialog
        /// opens). Closing another way keeps tier changes but drops an edit of the token.
        /// </summary>
        private void labelSave_Click(object sender, EventArgs e)
        {
            // The text is stored unchanged, with no trimming or check, so an empty box saves an
            // empty token.
            main.Settings.SetLineToken(textBox1.Text);
            base.Close();
        }

        private void textBox1_TextChanged(object sender, EventArgs e)
        {
        }

        private void checkBoxMap_CheckedChanged(object sender, EventArgs e)
        {
            // Example: ticking Map stores false and unticking it stores true; the other tier
            // handlers follow the same inversion.
            main.Settings.SetCrucibleTierMap(!checkBoxMap.Checked);
        }

        private void checkBoxOrib_CheckedChanged(object sender, EventArgs e)
        {
            main.Settings.SetCrucibleTierOrib(!checkBoxOrib.Checked);
        }

        private void checkBoxNova_CheckedChanged(object sender, EventArgs e)
        {
            main.Settings.SetCrucibleTierNova(!checkBoxNova.Checked);
        }

        private void checkBoxStar_CheckedChanged(object sender, EventArgs e)
        {
            main.Settings.SetCrucibleTierStar(!checkBoxStar.Checked);
        }

        private void checkBoxSovereign_CheckedChanged(object sender, EventArgs e)
        {
            main.Settings.SetCrucibleTierSovereign(!checkBoxSovereign.Checked);
        }

        private void checkBoxAscended_CheckedChanged(object sender, EventArgs e)
        {
            main.Settings.SetCrucibleTierAscended(!checkBoxAscended.Checked);
        }

        /// <summary>
        /// Unlike the other tiers, this one also calls RefreshFilter and Settings.Clear, including
        /// when the constructor checks the box.
        /// </summary>
        private void checkBoxUnknown_CheckedChanged(object sender, EventArgs e)
        {
            main.Settings.SetCrucibleTierUnknown(!checkBoxUnknown.Checked);
            // Runs on every toggle, unchecking included, not only when the box becomes checked.
            main.RefreshFilter();
            main.Settings.Clear();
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
        /// Every check box starts unchecked here, so in the constructor a tier whose stored value
        /// is true leaves its box unchecked, raises no event and skips the Unknown refresh.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelToken = new Label();
            this.textBox1 = new TextBox();
            this.linkLabelToken = new LinkLabel();
            this.labelInfo = new Label();
            this.groupBoxCrucible = new GroupBox();
            this.labelTiers = new Label();
            this.checkBoxUnknown = new CheckBox();
            this.checkBoxMap = new CheckBox();
            this.checkBoxOrib = new CheckBox();
            this.checkBoxNova = new CheckBox();
            this.checkBoxStar = new CheckBox();
            this.checkBoxSovereign = new CheckBox();
            this.checkBoxAscended = new CheckBox();
            this.labelNote = new Label();
            this.labelSave = new Label();
            this.groupBoxCrucible.SuspendLayout();
            this.SuspendLayout();

            this.labelToken.AutoSize = true;
            this.labelToken.Location = new Point(12, 15);
            this.labelToken.Name = "labelToken";
            this.labelToken.Size = new Size(37, 13);
            this.labelToken.TabIndex = 0;
            this.labelToken.Text = "Token";

            this.textBox1.Location = new Point(60, 12);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new Size(270, 21);
            this.textBox1.TabIndex = 1;
            this.textBox1.TextChanged += new EventHandler(this.textBox1_TextChanged);

            this.linkLabelToken.AutoSize = true;
            this.linkLabelToken.Location = new Point(12, 42);
            this.linkLabelToken.Name = "linkLabelToken";
            this.linkLabelToken.Size = new Size(54, 13);
            this.linkLabelToken.TabIndex = 2;
            this.linkLabelToken.TabStop = true;
            this.linkLabelToken.Text = "Get token";

            this.labelInfo.AutoSize = true;
            this.labelInfo.Location = new Point(100, 42);
            this.labelInfo.Name = "labelInfo";
            this.labelInfo.Size = new Size(150, 13);
            this.labelInfo.TabIndex = 3;
            this.labelInfo.Text = "Paste the token above.";

            this.groupBoxCrucible.Controls.Add(this.labelTiers);
            this.groupBoxCrucible.Controls.Add(this.checkBoxUnknown);
            this.groupBoxCrucible.Controls.Add(this.checkBoxMap);
            this.groupBoxCrucible.Controls.Add(this.checkBoxOrib);
            this.groupBoxCrucible.Controls.Add(this.checkBoxNova);
            this.groupBoxCrucible.Controls.Add(this.checkBoxStar);
            this.groupBoxCrucible.Controls.Add(this.checkBoxSovereign);
            this.groupBoxCrucible.Controls.Add(this.checkBoxAscended);
            this.groupBoxCrucible.Controls.Add(this.labelNote);
            this.groupBoxCrucible.Location = new Point(12, 70);
            this.groupBoxCrucible.Name = "groupBoxCrucible";
            this.groupBoxCrucible.Size = new Size(318, 130);
            this.groupBoxCrucible.TabIndex = 4;
            this.groupBoxCrucible.TabStop = false;
            this.groupBoxCrucible.Text = "Crucible";

            this.labelTiers.AutoSize = true;
            this.labelTiers.Location = new Point(10, 20);
            this.labelTiers.Name = "labelTiers";
            this.labelTiers.Size = new Size(90, 13);
            this.labelTiers.TabIndex = 0;
            this.labelTiers.Text = "Notify for tiers:";

            this.checkBoxUnknown.AutoSize = true;
            this.checkBoxUnknown.Location = new Point(10, 42);
            this.checkBoxUnknown.Name = "checkBoxUnknown";
            this.checkBoxUnknown.Size = new Size(72, 17);
            this.checkBoxUnknown.TabIndex = 1;
            this.checkBoxUnknown.Text = "Unknown";
            this.checkBoxUnknown.UseVisualStyleBackColor = true;
            this.checkBoxUnknown.CheckedChanged += new EventHandler(this.checkBoxUnknown_CheckedChanged);

            this.checkBoxMap.AutoSize = true;
            this.checkBoxMap.Location = new Point(90, 42);
            this.checkBoxMap.Name = "checkBoxMap";
            this.checkBoxMap.Size = new Size(46, 17);
            this.checkBoxMap.TabIndex = 2;
            this.checkBoxMap.Text = "Map";
            this.checkBoxMap.UseVisualStyleBackColor = true;
            this.checkBoxMap.CheckedChanged += new EventHandler(this.checkBoxMap_CheckedChanged);

            this.checkBoxOrib.AutoSize = true;
            this.checkBoxOrib.Location = new Point(160, 42);
            this.checkBoxOrib.Name = "checkBoxOrib";
            this.checkBoxOrib.Size = new Size(46, 17);
            this.checkBoxOrib.TabIndex = 3;
            this.checkBoxOrib.Text = "Orib";
            this.checkBoxOrib.UseVisualStyleBackColor = true;
            this.checkBoxOrib.CheckedChanged += new EventHandler(this.checkBoxOrib_CheckedChanged);

            this.checkBoxNova.AutoSize = true;
            this.checkBoxNova.Location = new Point(230, 42);
            this.checkBoxNova.Name = "checkBoxNova";
            this.checkBoxNova.Size = new Size(51, 17);
            this.checkBoxNova.TabIndex = 4;
            this.checkBoxNova.Text = "Nova";
            this.checkBoxNova.UseVisualStyleBackColor = true;
            this.checkBoxNova.CheckedChanged += new EventHandler(this.checkBoxNova_CheckedChanged);

            this.checkBoxStar.AutoSize = true;
            this.checkBoxStar.Location = new Point(10, 70);
            this.checkBoxStar.Name = "checkBoxStar";
            this.checkBoxStar.Size = new Size(46, 17);
            this.checkBoxStar.TabIndex = 5;
            this.checkBoxStar.Text = "Star";
            this.checkBoxStar.UseVisualStyleBackColor = true;
            this.checkBoxStar.CheckedChanged += new EventHandler(this.checkBoxStar_CheckedChanged);

            this.checkBoxSovereign.AutoSize = true;
            this.checkBoxSovereign.Location = new Point(90, 70);
            this.checkBoxSovereign.Name = "checkBoxSovereign";
            this.checkBoxSovereign.Size = new Size(76, 17);
            this.checkBoxSovereign.TabIndex = 6;
            this.checkBoxSovereign.Text = "Sovereign";
            this.checkBoxSovereign.UseVisualStyleBackColor = true;
            this.checkBoxSovereign.CheckedChanged += new EventHandler(this.checkBoxSovereign_CheckedChanged);

            this.checkBoxAscended.AutoSize = true;
            this.checkBoxAscended.Location = new Point(180, 70);
            this.checkBoxAscended.Name = "checkBoxAscended";
            this.checkBoxAscended.Size = new Size(74, 17);
            this.checkBoxAscended.TabIndex = 7;
            this.checkBoxAscended.Text = "Ascended";
            this.checkBoxAscended.UseVisualStyleBackColor = true;
            this.checkBoxAscended.CheckedChanged += new EventHandler(this.checkBoxAscended_CheckedChanged);

            this.labelNote.AutoSize = true;
            this.labelNote.Location = new Point(10, 105);
            this.labelNote.Name = "labelNote";
            this.labelNote.Size = new Size(160, 13);
            this.labelNote.TabIndex = 8;
            this.labelNote.Text = "Unchecked tiers are ignored.";

            this.labelSave.AutoSize = true;
            this.labelSave.Cursor = Cursors.Hand;
            this.labelSave.Location = new Point(12, 212);
            this.labelSave.Name = "labelSave";
            this.labelSave.Size = new Size(31, 13);
            this.labelSave.TabIndex = 5;
            this.labelSave.Text = "Save";
            this.labelSave.Click += new EventHandler(this.labelSave_Click);

            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(342, 240);
            this.Controls.Add(this.labelToken);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.linkLabelToken);
            this.Controls.Add(this.labelInfo);
            this.Controls.Add(this.groupBoxCrucible);
            this.Controls.Add(this.labelSave);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LineNotify";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "LINE Notify";
            this.groupBoxCrucible.ResumeLayout(false);
            this.groupBoxCrucible.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
