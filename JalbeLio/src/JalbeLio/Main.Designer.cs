using System.Drawing;
using System.Windows.Forms;

namespace JalbeLio
{
    public partial class Main
    {
        /// <summary>
        /// UiTheme keeps buttons of this colour as primary buttons: green with white text.
        /// </summary>
        private static readonly Color PrimaryButtonColor = Color.FromArgb(44, 110, 73);

        private Button lineNotifyButton;
        private Button gemSettingsButton;
        private Button releaseNoteButton;
        private MyGroupBox searchGroup;
        private ListBox searchList;
        private Button addSearchButton;
        private Button editSearchButton;
        private Label filterLabel;
        private Button loginButton;
        private TextBox currencyBox;
        private Button currencyHistoryButton;
        private Button voyageButton;
        private Button startMonitorButton;
        private Button stopMonitorButton;
        private TextBox logBox;

        private void InitializeComponent()
        {
            this.lineNotifyButton = new Button();
            this.gemSettingsButton = new Button();
            this.releaseNoteButton = new Button();
            this.searchGroup = new MyGroupBox();
            this.searchList = new ListBox();
            this.addSearchButton = new Button();
            this.editSearchButton = new Button();
            this.filterLabel = new Label();
            this.loginButton = new Button();
            this.currencyBox = new TextBox();
            this.currencyHistoryButton = new Button();
            this.voyageButton = new Button();
            this.startMonitorButton = new Button();
            this.stopMonitorButton = new Button();
            this.logBox = new TextBox();
            this.searchGroup.SuspendLayout();
            this.SuspendLayout();
            //
            // lineNotifyButton
            //
            this.lineNotifyButton.Location = new Point(12, 12);
            this.lineNotifyButton.BackColor = PrimaryButtonColor;
            this.lineNotifyButton.Name = "lineNotifyButton";
            this.lineNotifyButton.Size = new Size(110, 25);
            this.lineNotifyButton.Text = "LINE Notify";
            this.lineNotifyButton.Click += new System.EventHandler(this.lineNotifyButton_Click);
            //
            // gemSettingsButton
            //
            this.gemSettingsButton.Location = new Point(128, 12);
            this.gemSettingsButton.BackColor = PrimaryButtonColor;
            this.gemSettingsButton.Name = "gemSettingsButton";
            this.gemSettingsButton.Size = new Size(110, 25);
            this.gemSettingsButton.Text = "Gem settings";
            this.gemSettingsButton.Click += new System.EventHandler(this.gemSettingsButton_Click);
            //
            // releaseNoteButton
            //
            this.releaseNoteButton.Location = new Point(244, 12);
            this.releaseNoteButton.BackColor = PrimaryButtonColor;
            this.releaseNoteButton.Name = "releaseNoteButton";
            this.releaseNoteButton.Size = new Size(110, 25);
            this.releaseNoteButton.Text = "Release notes";
            this.releaseNoteButton.Click += new System.EventHandler(this.releaseNoteButton_Click);
            //
            // searchGroup
            //
            this.searchGroup.Controls.Add(this.searchList);
            this.searchGroup.Controls.Add(this.addSearchButton);
            this.searchGroup.Controls.Add(this.editSearchButton);
            this.searchGroup.Location = new Point(12, 48);
            this.searchGroup.Name = "searchGroup";
            this.searchGroup.Size = new Size(300, 220);
            this.searchGroup.Text = "Trade searches";
            //
            // searchList
            //
            this.searchList.Location = new Point(10, 20);
            this.searchList.Name = "searchList";
            this.searchList.Size = new Size(280, 160);
            this.searchList.FormattingEnabled = true;
            this.searchList.Format += new ListControlConvertEventHandler(this.searchList_Format);
            //
            // addSearchButton
            //
            this.addSearchButton.Location = new Point(10, 186);
            this.addSearchButton.BackColor = PrimaryButtonColor;
            this.addSearchButton.Name = "addSearchButton";
            this.addSearchButton.Size = new Size(75, 25);
            this.addSearchButton.Text = "Add";
            this.addSearchButton.Click += new System.EventHandler(this.addSearchButton_Click);
            //
            // editSearchButton
            //
            this.editSearchButton.Location = new Point(91, 186);
            this.editSearchButton.BackColor = PrimaryButtonColor;
            this.editSearchButton.Name = "editSearchButton";
            this.editSearchButton.Size = new Size(75, 25);
            this.editSearchButton.Text = "Edit";
            this.editSearchButton.Click += new System.EventHandler(this.editSearchButton_Click);
            //
            // filterLabel
            //
            this.filterLabel.AutoSize = true;
            this.filterLabel.Location = new Point(12, 280);
            this.filterLabel.Name = "filterLabel";
            //
            // loginButton
            //
            this.loginButton.BackColor = PrimaryButtonColor;
            this.loginButton.Location = new Point(360, 12);
            this.loginButton.Name = "loginButton";
            this.loginButton.Size = new Size(110, 25);
            this.loginButton.Text = "Log in";
            this.loginButton.Click += new System.EventHandler(this.loginButton_Click);
            //
            // currencyBox
            //
            this.currencyBox.Location = new Point(12, 310);
            this.currencyBox.Name = "currencyBox";
            this.currencyBox.Size = new Size(120, 20);
            this.currencyBox.Text = "divine";
            //
            // currencyHistoryButton
            //
            this.currencyHistoryButton.BackColor = PrimaryButtonColor;
            this.currencyHistoryButton.Location = new Point(140, 308);
            this.currencyHistoryButton.Name = "currencyHistoryButton";
            this.currencyHistoryButton.Size = new Size(130, 25);
            this.currencyHistoryButton.Text = "Currency history";
            this.currencyHistoryButton.Click += new System.EventHandler(this.currencyHistoryButton_Click);
            //
            // voyageButton
            //
            this.voyageButton.BackColor = PrimaryButtonColor;
            this.voyageButton.Location = new Point(12, 340);
            this.voyageButton.Name = "voyageButton";
            this.voyageButton.Size = new Size(130, 25);
            this.voyageButton.Text = "Voyage Builder";
            this.voyageButton.Click += new System.EventHandler(this.voyageButton_Click);
            //
            // startMonitorButton
            //
            this.startMonitorButton.Location = new Point(324, 68);
            this.startMonitorButton.BackColor = PrimaryButtonColor;
            this.startMonitorButton.Name = "startMonitorButton";
            this.startMonitorButton.Size = new Size(140, 25);
            this.startMonitorButton.Text = "Start monitoring";
            this.startMonitorButton.Click += new System.EventHandler(this.startMonitorButton_Click);
            //
            // stopMonitorButton
            //
            this.stopMonitorButton.Location = new Point(474, 68);
            this.stopMonitorButton.BackColor = PrimaryButtonColor;
            this.stopMonitorButton.Name = "stopMonitorButton";
            this.stopMonitorButton.Size = new Size(140, 25);
            this.stopMonitorButton.Text = "Stop monitoring";
            this.stopMonitorButton.Click += new System.EventHandler(this.stopMonitorButton_Click);
            //
            // logBox
            //
            this.logBox.Location = new Point(324, 100);
            this.logBox.Multiline = true;
            this.logBox.Name = "logBox";
            this.logBox.ReadOnly = true;
            this.logBox.ScrollBars = ScrollBars.Vertical;
            this.logBox.Size = new Size(304, 300);
            //
            // Main
            //
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(640, 420);
            this.Controls.Add(this.lineNotifyButton);
            this.Controls.Add(this.gemSettingsButton);
            this.Controls.Add(this.releaseNoteButton);
            this.Controls.Add(this.searchGroup);
            this.Controls.Add(this.filterLabel);
            this.Controls.Add(this.loginButton);
            this.Controls.Add(this.currencyBox);
            this.Controls.Add(this.currencyHistoryButton);
            this.Controls.Add(this.voyageButton);
            this.Controls.Add(this.startMonitorButton);
            this.Controls.Add(this.stopMonitorButton);
            this.Controls.Add(this.logBox);
            this.Name = "Main";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "JalbeLio";
            this.searchGroup.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
