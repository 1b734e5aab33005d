/*
 * A modal dialog that edits the public URL, local URL and member-summary flag of a trade search
 * config. The constructor builds the controls and picks the config to edit. The Shown handler then
 * fills the fields, either normally or in update mode when the config carries both clone values.
 * OkButton_Click validates the boxes, writes them into that same config and closes with OK. Cancel
 * closes without writing, so callers should read ResultConfig only after OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace JalbeLio
{
    public class SearchEditor : Form
    {
        private readonly TradeSearchConfig _originalConfig;
        /// <summary>
        /// Set once in OnLoad. OkButton_Click reads it to relax the public URL check and to decide
        /// whether clone values are written.
        /// </summary>
        private bool _cloneMode = false;
        /// <summary>
        /// Hold LocalUrl and PublicUrl as they were when the form was shown. On OK these go into
        /// CloneLocal and ClonePublic, while the edited box text goes into LocalUrl and PublicUrl.
        /// </summary>
        private string _cloneLocal;
        private string _clonePublic;

        private readonly bool _showConfirmation;

        public TradeSearchConfig ResultConfig { get; private set; }

        private System.ComponentModel.IContainer components = null;
        private Panel _HeaderPanel;
        private Label _HeaderTitle;
        private Label _HeaderDescription;
        private GroupBox _UrlGroup;
        private Label _PublicUrlLabel;
        private TextBox _PublicUrl;
        private Label _LocalUrlLabel;
        private TextBox _LocalUrl;
        private CheckBox _IncludeMemberSummary;
        private Label _PublicUrlHint;
        private Label _LocalUrlHint;
        private Label _MemberSummaryHint;
        private Label _CloneHint;
        private Label _VerificationHint;
        private Panel _ButtonPanel;
        private Button _BtnOk;
        private Button _BtnCancel;

        /// <summary>
        /// Queried on each read, so the titles use the game configured at the moment OnLoad runs.
        /// </summary>
        private string GameName => PoeEconomy.PoeEconomyApi.GetConfiguredGame().ToString();

        /// <summary>
        /// The editor writes into the config object that was passed in; a new one is used only when
        /// none is given. Nothing is written until OK passes validation, so Cancel leaves it
        /// unchanged.
        /// </summary>
        public SearchEditor(TradeSearchConfig searchConfig = null, bool showConfirmation = true)
        {
            _showConfirmation = showConfirmation;
            InitializeComponent();

            _originalConfig = searchConfig;
            this.ResultConfig = searchConfig ?? new TradeSearchConfig();
            // Fields are filled on Shown, which fires only the first time the form is displayed.
            this.Shown += OnLoad;
        }

        void OnLoad(object sender, EventArgs e)
        {
            // A null League1 is taken as a new search. In update mode ApplyCloneModeUi replaces
            // this title.
            Text = ResultConfig.League1 == null ? $"Add new search in {GameName}" : $"Edit search in {GameName}: {ResultConfig.Name}";

            // Update mode needs both CloneLocal and ClonePublic to be non-empty; if only one is
            // set, the normal fields are shown.
            _cloneMode = !string.IsNullOrEmpty(ResultConfig.CloneLocal) && !string.IsNullOrEmpty(ResultConfig.ClonePublic);
            if (_cloneMode)
            {
                _BtnOk.Text = "Post Update";
                _BtnCancel.Text = "Cancel";

                // Keep the linked URLs of the existing search
                _cloneLocal = ResultConfig.LocalUrl;
                _clonePublic = ResultConfig.PublicUrl;

                ApplyCloneModeUi();
            }
            else
            {
                _LocalUrl.Text = ResultConfig.LocalUrl ?? "";
                _PublicUrl.Text = ResultConfig.PublicUrl ?? "";
                _IncludeMemberSummary.Checked = ResultConfig.IncludeMemberSummary;
            }
        }

        private void ApplyCloneModeUi()
        {
            var cloneModeTitle = "MODE: CLONE - Updating Existing Search";

            _HeaderTitle.Text = cloneModeTitle;
            _HeaderDescription.Text = "Clone mode operates via submission. Your resubmission will be verified with a 12-minute deadline.";

            Text = $"Clone Edit: {ResultConfig.Name}";

            // Update mode is entered only when both clone values are non-empty, so here the boxes
            // show CloneLocal and ClonePublic.
            _LocalUrl.Text = ResultConfig.CloneLocal ?? ResultConfig.LocalUrl ?? "";
            _PublicUrl.Text = ResultConfig.ClonePublic ?? ResultConfig.PublicUrl ?? "";
            _IncludeMemberSummary.Checked = ResultConfig.IncludeMemberSummary;
        }

        /// <summary>
        /// Example: in update mode, a blank public URL with local URL "x" passes, while a local URL
        /// of only spaces fails in either mode.
        /// </summary>
        private void OkButton_Click(object sender, EventArgs e)
        {
            // The public URL may be blank only in update mode; the local URL is always required.
            // On failure DialogResult stays unset, so the dialog remains open.
            if (string.IsNullOrWhiteSpace(_LocalUrl.Text) ||
                (string.IsNullOrWhiteSpace(_PublicUrl.Text) && !_cloneMode))
            {
                MessageBox.Show(this, "Du skal angive en URL for dientkanten og offentlig kant", "Fejl", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            var r = ResultConfig;
            // Text is stored as typed, without trimming, so surrounding spaces reach the config.
            r.LocalUrl = _LocalUrl.Text;
            r.PublicUrl = _PublicUrl.Text;
            r.IncludeMemberSummary = _IncludeMemberSummary.Checked;
            if (_cloneMode)
            {
                // Store both original URLs for the clone submission
                r.CloneLocal = _cloneLocal;
                r.ClonePublic = _clonePublic;
            }

            ResultConfig = r;
            // Setting DialogResult closes the modal dialog and reports OK to the caller.
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Controls added to the form are disposed by base.Dispose. Components is disposed here
        /// only when it was set.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout is suspended while controls are added and positioned, to avoid repeated layout
        /// passes. AcceptButton makes Enter run OkButton_Click. The Cancel button's DialogResult
        /// closes the dialog without a handler, so Cancel never writes to the config.
        /// </summary>
        private void InitializeComponent()
        {
            this._HeaderPanel = new Panel();
            this._HeaderTitle = new Label();
            this._HeaderDescription = new Label();
            this._UrlGroup = new GroupBox();
            this._PublicUrlLabel = new Label();
            this._PublicUrl = new TextBox();
            this._LocalUrlLabel = new Label();
            this._LocalUrl = new TextBox();
            this._IncludeMemberSummary = new CheckBox();
            this._PublicUrlHint = new Label();
            this._LocalUrlHint = new Label();
            this._MemberSummaryHint = new Label();
            this._CloneHint = new Label();
            this._VerificationHint = new Label();
            this._ButtonPanel = new Panel();
            this._BtnOk = new Button();
            this._BtnCancel = new Button();
            this._HeaderPanel.SuspendLayout();
            this._UrlGroup.SuspendLayout();
            this._ButtonPanel.SuspendLayout();
            this.SuspendLayout();
            //
            // _HeaderPanel
            //
            this._HeaderPanel.BackColor = Color.FromArgb(45, 45, 48);
            this._HeaderPanel.Controls.Add(this._HeaderTitle);
            this._HeaderPanel.Controls.Add(this._HeaderDescription);
            this._HeaderPanel.Location = new Point(0, 0);
            this._HeaderPanel.Size = new Size(584, 64);
            this._HeaderPanel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            //
            // _HeaderTitle
            //
            this._HeaderTitle.AutoSize = true;
            this._HeaderTitle.ForeColor = Color.White;
            this._HeaderTitle.Location = new Point(12, 10);
            this._HeaderTitle.Text = "Trade search";
            //
            // _HeaderDescription
            //
            this._HeaderDescription.AutoSize = true;
            this._HeaderDescription.ForeColor = Color.LightGray;
            this._HeaderDescription.Location = new Point(12, 34);
            this._HeaderDescription.Text = "Enter the links of the trade search.";
            //
            // _UrlGroup
            //
            this._UrlGroup.Controls.Add(this._PublicUrlLabel);
            this._UrlGroup.Controls.Add(this._PublicUrl);
            this._UrlGroup.Controls.Add(this._PublicUrlHint);
            this._UrlGroup.Controls.Add(this._LocalUrlLabel);
            this._UrlGroup.Controls.Add(this._LocalUrl);
            this._UrlGroup.Controls.Add(this._LocalUrlHint);
            this._UrlGroup.Controls.Add(this._IncludeMemberSummary);
            this._UrlGroup.Controls.Add(this._MemberSummaryHint);
            this._UrlGroup.Controls.Add(this._CloneHint);
            this._UrlGroup.Controls.Add(this._VerificationHint);
            this._UrlGroup.Location = new Point(12, 76);
            this._UrlGroup.Size = new Size(560, 240);
            this._UrlGroup.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this._UrlGroup.Text = "Search URLs";
            //
            // _PublicUrlLabel
            //
            this._PublicUrlLabel.AutoSize = true;
            this._PublicUrlLabel.Location = new Point(10, 22);
            this._PublicUrlLabel.Text = "Public URL:";
            //
            // _PublicUrl
            //
            this._PublicUrl.Location = new Point(10, 40);
            this._PublicUrl.Size = new Size(540, 20);
            this._PublicUrl.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this._PublicUrl.TabIndex = 0;
            //
            // _PublicUrlHint
            //
            this._PublicUrlHint.AutoSize = true;
            this._PublicUrlHint.ForeColor = Color.Gray;
            this._PublicUrlHint.Location = new Point(10, 63);
            this._PublicUrlHint.Text = "Link of the search as shared with others.";
            //
            // _LocalUrlLabel
            //
            this._LocalUrlLabel.AutoSize = true;
            this._LocalUrlLabel.Location = new Point(10, 88);
            this._LocalUrlLabel.Text = "Local URL:";
            //
            // _LocalUrl
            //
            this._LocalUrl.Location = new Point(10, 106);
            this._LocalUrl.Size = new Size(540, 20);
            this._LocalUrl.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this._LocalUrl.TabIndex = 1;
            //
            // _LocalUrlHint
            //
            this._LocalUrlHint.AutoSize = true;
            this._LocalUrlHint.ForeColor = Color.Gray;
            this._LocalUrlHint.Location = new Point(10, 129);
            this._LocalUrlHint.Text = "Link of the search as used on this computer.";
            //
            // _IncludeMemberSummary
            //
            this._IncludeMemberSummary.AutoSize = true;
            this._IncludeMemberSummary.Location = new Point(10, 156);
            this._IncludeMemberSummary.TabIndex = 2;
            this._IncludeMemberSummary.Text = "Include member summary";
            this._IncludeMemberSummary.UseVisualStyleBackColor = true;
            //
            // _MemberSummaryHint
            //
            this._MemberSummaryHint.AutoSize = true;
            this._MemberSummaryHint.ForeColor = Color.Gray;
            this._MemberSummaryHint.Location = new Point(28, 178);
            this._MemberSummaryHint.Text = "Adds a member summary to the results.";
            //
            // _CloneHint
            //
            this._CloneHint.AutoSize = true;
            this._CloneHint.ForeColor = Color.Gray;
            this._CloneHint.Location = new Point(10, 198);
            this._CloneHint.Text = "Editing an existing search posts an update.";
            //
            // _VerificationHint
            //
            this._VerificationHint.AutoSize = true;
            this._VerificationHint.ForeColor = Color.Gray;
            this._VerificationHint.Location = new Point(10, 216);
            this._VerificationHint.Text = "Updates are verified after submission.";
            //
            // _ButtonPanel
            //
            this._ButtonPanel.Controls.Add(this._BtnOk);
            this._ButtonPanel.Controls.Add(this._BtnCancel);
            this._ButtonPanel.Location = new Point(0, 324);
            this._ButtonPanel.Size = new Size(584, 44);
            this._ButtonPanel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            //
            // _BtnOk
            //
            this._BtnOk.Location = new Point(416, 10);
            this._BtnOk.Size = new Size(75, 25);
            this._BtnOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this._BtnOk.TabIndex = 3;
            this._BtnOk.Text = "OK";
            this._BtnOk.UseVisualStyleBackColor = true;
            this._BtnOk.Click += new EventHandler(this.OkButton_Click);
            //
            // _BtnCancel
            //
            this._BtnCancel.DialogResult = DialogResult.Cancel;
            this._BtnCancel.Location = new Point(497, 10);
            this._BtnCancel.Size = new Size(75, 25);
            this._BtnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this._BtnCancel.TabIndex = 4;
            this._BtnCancel.Text = "Cancel";
            this._BtnCancel.UseVisualStyleBackColor = true;
            //
            // SearchEditor
            //
            this.AcceptButton = this._BtnOk;
            this.CancelButton = this._BtnCancel;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(584, 368);
            this.Controls.Add(this._HeaderPanel);
            this.Controls.Add(this._UrlGroup);
            this.Controls.Add(this._ButtonPanel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SearchEditor";
            this.StartPosition = FormStartPosition.CenterParent;
            this._HeaderPanel.ResumeLayout(false);
            this._HeaderPanel.PerformLayout();
            this._UrlGroup.ResumeLayout(false);
            this._UrlGroup.PerformLayout();
            this._ButtonPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
