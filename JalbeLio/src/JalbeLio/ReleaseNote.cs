/*
 * Shows release notes in a Windows Forms dialog. The constructor builds the fixed layout, then
 * reads a text file from the program's base directory into a rich text box and records the file's
 * last write time; if the file is absent, the box stays empty. Clicking a link in the text passes
 * the link text to Process.Start. The Close button clears the shared static Instance and closes
 * the form.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using JalbeLio.Properties;

namespace JalbeLio
{
    internal class ReleaseNote : Form
    {
        public ReleaseNote(Main main)
        {
            // This must run first, because it creates releaseNoteTextBox, which the file read
            // below writes to.
            this.InitializeComponent();
            this.mainForm = main;
            // The notes ship beside the program as a plain text file.
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ReleaseNotes.txt");
            if (File.Exists(path))
            {
                this.lastUpdate = File.GetLastWriteTime(path);
                this.releaseNoteTextBox.Text = File.ReadAllText(path);
            }
        }

        private void BannerPictureBox_Click(object sender, EventArgs e)
        {
        }

        private void ReleaseNoteTextBox_LinkClicked(object sender, LinkClickedEventArgs e)
        {
            Process.Start(e.LinkText);
        }

        private void CloseButton_Click(object sender, EventArgs e)
        {
            // Cleared before closing so the static reference stops pointing at this dialog.
            ReleaseNote.Instance = null;
            this.Close();
        }

        private int CenterOffset(int width, int height)
        {
            // Half the difference, truncated toward zero: 700 and 150 give 275; if height exceeds
            // width the result is negative.
            return (width - height) / 2;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // InitializeComponent never creates components, so it can be null here.
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.releaseNoteTextBox = new RichTextBox();
            this.closeButton = new Button();
            this.bannerPictureBox = new PictureBox();
            this.headerLabel = new Label();
            ((ISupportInitialize)this.bannerPictureBox).BeginInit();
            this.SuspendLayout();
            this.releaseNoteTextBox.Location = new Point(24, 159);
            this.releaseNoteTextBox.Name = "releaseNoteTextBox";
            this.releaseNoteTextBox.Size = new Size(663, 349);
            this.releaseNoteTextBox.TabIndex = 1;
            this.releaseNoteTextBox.Text = "";
            this.releaseNoteTextBox.LinkClicked += new LinkClickedEventHandler(this.ReleaseNoteTextBox_LinkClicked);
            this.closeButton.Location = new Point(623, 514);
            this.closeButton.Name = "closeButton";
            this.closeButton.Size = new Size(64, 23);
            this.closeButton.TabIndex = 0;
            this.closeButton.Text = "Close";
            this.closeButton.UseVisualStyleBackColor = true;
            this.closeButton.Click += new EventHandler(this.CloseButton_Click);
            this.bannerPictureBox.BackColor = Color.Transparent;
            this.bannerPictureBox.Image = Resources.ExileWrath800_150trans;
            this.bannerPictureBox.Location = new Point(0, 10);
            this.bannerPictureBox.Name = "bannerPictureBox";
            this.bannerPictureBox.Size = new Size(700, 150);
            this.bannerPictureBox.TabIndex = 0;
            this.bannerPictureBox.TabStop = false;
            this.bannerPictureBox.Click += new EventHandler(this.BannerPictureBox_Click);
            this.headerLabel.AutoSize = true;
            this.headerLabel.Location = new Point(21, 139);
            this.headerLabel.Name = "headerLabel";
            this.headerLabel.Size = new Size(242, 13);
            this.headerLabel.TabIndex = 0;
            this.headerLabel.Text = "What's new in JalbeLio update (1.0.0.36) - (1.0.0.37):";
            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(715, 544);
            this.Controls.AddRange(new Control[]
            {
                this.releaseNoteTextBox,
                this.headerLabel,
                this.closeButton,
                this.bannerPictureBox
            });
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Release note";
            ((ISupportInitialize)this.bannerPictureBox).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private Main mainForm;

        private DateTime lastUpdate;

        private IContainer components;

        private PictureBox bannerPictureBox;

        private Button closeButton;

        private Label headerLabel;

        public RichTextBox releaseNoteTextBox;

        /// <summary>
        /// Only the Close button assigns this field here, and it sets it to null.
        /// </summary>
        internal static ReleaseNote Instance;
    }
}
