/*
 * A settings dialog for gem options. In the Load handler it reads the main form's gem settings
 * into the controls. In the FormClosing handler it builds a new GemSettings from the controls and
 * hands it back to the main form. The constructor stores the main form before Load can run, and
 * both handlers reach the settings only through it. Every close writes the settings back, whatever
 * the close reason.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace JalbeLio
{
    public partial class ChangeGemSettings : Form
    {
        public ChangeGemSettings(Main mainForm)
        {
            this.InitializeComponent();
            // Load fires only when the form is shown, after the constructor returns, so mainForm
            // is set by the time Load reads it.
            this.mainForm = mainForm;
        }

        /// <summary>
        /// The array order maps box i to Active[i], both when loading and when saving. The property
        /// builds a fresh array on each access.
        /// </summary>
        private CheckBox[] ActiveBoxes => new[] { this.checkBoxActive, this.checkBoxActive2, this.checkBoxActive3, this.checkBoxActive4, this.checkBoxActive5 };

        private void ChangeGemSettings_Load(object sender, EventArgs e)
        {
            Settings.GemSettings gem = this.mainForm.Settings.GetGemSettings();
            // Stored values are list indices, and 0 means "no change". The Alt boxes take 0 to 5
            // and the modifier boxes take 0 to 3. An index outside -1 to the last item makes
            // SelectedIndex throw.
            this.comboBoxAltQ.SelectedIndex = gem.AltQ;
            this.comboBoxAltA.SelectedIndex = gem.AltA;
            this.comboBoxAltZ.SelectedIndex = gem.AltZ;
            this.comboBoxModifier1.SelectedIndex = gem.Modifier1;
            this.comboBoxModifier2.SelectedIndex = gem.Modifier2;
            this.comboBoxModifier3.SelectedIndex = gem.Modifier3;
            // The stored delay is clamped into the control's range before assigning it, because
            // Value throws outside Minimum..Maximum. For example, 700 becomes 500 and -20 becomes
            // 0.
            this.numericDelay.Value = Math.Max(this.numericDelay.Minimum, Math.Min(this.numericDelay.Maximum, gem.Delay));
            for (int i = 0; i < this.ActiveBoxes.Length; i++)
            {
                // gem.Active needs at least five entries, or this indexing throws.
                this.ActiveBoxes[i].Checked = gem.Active[i];
            }
            this.checkBoxManualMouse.Checked = gem.ManualMouse;
            this.textBoxWheelClick.Text = gem.WheelClick;
        }

        private void ChangeGemSettings_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The cast to int keeps whole numbers because the control shows no decimal places. A
            // value such as 40 saves as 40.
            Settings.GemSettings gem = new Settings.GemSettings
            {
                AltQ = this.comboBoxAltQ.SelectedIndex,
                AltA = this.comboBoxAltA.SelectedIndex,
                AltZ = this.comboBoxAltZ.SelectedIndex,
                Modifier1 = this.comboBoxModifier1.SelectedIndex,
                Modifier2 = this.comboBoxModifier2.SelectedIndex,
                Modifier3 = this.comboBoxModifier3.SelectedIndex,
                Delay = (int)this.numericDelay.Value,
                Active = Array.ConvertAll(this.ActiveBoxes, box => box.Checked),
                ManualMouse = this.checkBoxManualMouse.Checked,
                WheelClick = this.textBoxWheelClick.Text
            };
            // The save runs on every close, including closing the window with its title-bar close
            // button.
            this.mainForm.Settings.SetGemSettings(gem);
        }

        /// <summary>
        /// Builds every control. Each Alt and modifier combo box lists "no change" as item 0.
        /// numericDelay allows 0 to 500 in steps of 10. The key text boxes are read-only, so they
        /// display keys and are never typed into.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.comboBoxAltQ = new System.Windows.Forms.ComboBox();
            this.comboBoxAltA = new System.Windows.Forms.ComboBox();
            this.comboBoxAltZ = new System.Windows.Forms.ComboBox();
            this.numericDelay = new System.Windows.Forms.NumericUpDown();
            this.checkBoxActive = new System.Windows.Forms.CheckBox();
            this.comboBoxModifier1 = new System.Windows.Forms.ComboBox();
            this.textBoxKeyA = new System.Windows.Forms.TextBox();
            this.comboBoxModifier2 = new System.Windows.Forms.ComboBox();
            this.textBoxKeyS = new System.Windows.Forms.TextBox();
            this.textBoxKeyD = new System.Windows.Forms.TextBox();
            this.checkBoxActive2 = new System.Windows.Forms.CheckBox();
            this.textBoxKeyF = new System.Windows.Forms.TextBox();
            this.textBoxKeyX = new System.Windows.Forms.TextBox();
            this.checkBoxActive3 = new System.Windows.Forms.CheckBox();
            this.textBoxKeyZ = new System.Windows.Forms.TextBox();
            this.textBoxKeyV = new System.Windows.Forms.TextBox();
            this.checkBoxActive4 = new System.Windows.Forms.CheckBox();
            this.textBoxKeyC = new System.Windows.Forms.TextBox();
            this.textBoxKeyB = new System.Windows.Forms.TextBox();
            this.checkBoxActive5 = new System.Windows.Forms.CheckBox();
            this.comboBoxModifier3 = new System.Windows.Forms.ComboBox();
            this.textBoxKeyG = new System.Windows.Forms.TextBox();
            this.textBoxKeyT = new System.Windows.Forms.TextBox();
            this.checkBoxManualMouse = new System.Windows.Forms.CheckBox();
            this.textBoxWheelClick = new System.Windows.Forms.TextBox();
            this.labelWheelClick = new System.Windows.Forms.Label();
            this.labelX12MouseButton = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.numericDelay)).BeginInit();
            base.SuspendLayout();
            this.comboBoxAltQ.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxAltQ.FormattingEnabled = true;
            this.comboBoxAltQ.Items.AddRange(new object[]
            {
                "no change",
                "Alt_q",
                "Alt_w",
                "Alt_e",
                "Alt_r",
                "Alt_t"
            });
            this.comboBoxAltQ.Location = new System.Drawing.Point(12, 20);
            this.comboBoxAltQ.Name = "comboBoxAltQ";
            this.comboBoxAltQ.Size = new System.Drawing.Size(78, 21);
            this.comboBoxAltQ.TabIndex = 0;
            this.comboBoxAltA.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxAltA.FormattingEnabled = true;
            this.comboBoxAltA.Items.AddRange(new object[]
            {
                "no change",
                "Alt_a",
                "Alt_s",
                "Alt_d",
                "Alt_f",
                "Alt_g"
            });
            this.comboBoxAltA.Location = new System.Drawing.Point(96, 20);
            this.comboBoxAltA.Name = "comboBoxAltA";
            this.comboBoxAltA.Size = new System.Drawing.Size(78, 21);
            this.comboBoxAltA.TabIndex = 0;
            this.comboBoxAltZ.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxAltZ.FormattingEnabled = true;
            this.comboBoxAltZ.Items.AddRange(new object[]
            {
                "no change",
                "Alt_z",
                "Alt_x",
                "Alt_c",
                "Alt_v",
                "Alt_b"
            });
            this.comboBoxAltZ.Location = new System.Drawing.Point(180, 20);
            this.comboBoxAltZ.Name = "comboBoxAltZ";
            this.comboBoxAltZ.Size = new System.Drawing.Size(78, 21);
            this.comboBoxAltZ.TabIndex = 0;
            this.numericDelay.Increment = new decimal(new int[]
            {
            10,
            0,
            0,
            0
            });
            this.numericDelay.Location = new System.Drawing.Point(264, 20);
            this.numericDelay.Maximum = new decimal(new int[]
            {
            500,
            0,
            0,
            0
            });
            this.numericDelay.Name = "numericDelay";
            this.numericDelay.Size = new System.Drawing.Size(57, 20);
            this.numericDelay.TabIndex = 1;
            this.checkBoxActive.AutoSize = true;
            this.checkBoxActive.Checked = true;
            this.checkBoxActive.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxActive.Location = new System.Drawing.Point(12, 49);
            this.checkBoxActive.Name = "checkBoxActive";
            this.checkBoxActive.Size = new System.Drawing.Size(56, 17);
            this.checkBoxActive.TabIndex = 2;
            this.checkBoxActive.Text = "Active";
            this.checkBoxActive.UseVisualStyleBackColor = true;
            this.comboBoxModifier1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxModifier1.FormattingEnabled = true;
            this.comboBoxModifier1.Items.AddRange(new object[]
            {
            "no change",
            "CapsLock",
            "Alt",
            "Alt_CapsLock"
            });
            this.comboBoxModifier1.Location = new System.Drawing.Point(601, 157);
            this.comboBoxModifier1.Name = "comboBoxModifier1";
            this.comboBoxModifier1.Size = new System.Drawing.Size(77, 21);
            this.comboBoxModifier1.TabIndex = 0;
            this.textBoxKeyA.Location = new System.Drawing.Point(601, 20);
            this.textBoxKeyA.Name = "textBoxKeyA";
            this.textBoxKeyA.ReadOnly = true;
            this.textBoxKeyA.Size = new System.Drawing.Size(34, 20);
            this.textBoxKeyA.TabIndex = 3;
            this.textBoxKeyA.Text = "A";
            this.comboBoxModifier2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxModifier2.FormattingEnabled = true;
            this.comboBoxModifier2.Items.AddRange(new object[]
            {
            "no change",
            "CapsLock",
            "Alt",
            "Alt_CapsLock"
            });
            this.comboBoxModifier2.Location = new System.Drawing.Point(601, 184);
            this.comboBoxModifier2.Name = "comboBoxModifier2";
            this.comboBoxModifier2.Size = new System.Drawing.Size(77, 21);
            this.comboBoxModifier2.TabIndex = 0;
            this.textBoxKeyS.Location = new System.Drawing.Point(601, 48);
            this.textBoxKeyS.Name = "textBoxKeyS";
            this.textBoxKeyS.ReadOnly = true;
            this.textBoxKeyS.Size = new System.Drawing.Size(34, 20);
            this.textBoxKeyS.TabIndex = 3;
            this.textBoxKeyS.Text = "S";
            this.textBoxKeyD.Location = new System.Drawing.Point(601, 75);
            this.textBoxKeyD.Name = "textBoxKeyD";
            this.textBoxKeyD.ReadOnly = true;
            this.textBoxKeyD.Size = new System.Drawing.Size(34, 20);
            this.textBoxKeyD.TabIndex = 3;
            this.textBoxKeyD.Text = "D";
            this.checkBoxActive2.AutoSize = true;
            this.checkBoxActive2.Checked = true;
            this.checkBoxActive2.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxActive2.Location = new System.Drawing.Point(709, 22);
            this.checkBoxActive2.Name = "checkBoxActive2";
            this.checkBoxActive2.Size = new System.Drawing.Size(56, 17);
            this.checkBoxActive2.TabIndex = 2;
            this.checkBoxActive2.Text = "Active";
            this.checkBoxActive2.UseVisualStyleBackColor = true;
            this.textBoxKeyF.Location = new System.Drawing.Point(709, 48);
            this.textBoxKeyF.Name = "textBoxKeyF";
            this.textBoxKeyF.ReadOnly = true;
            this.textBoxKeyF.Size = new System.Drawing.Size(34, 20);
            this.textBoxKeyF.TabIndex = 3;
            this.textBoxKeyF.Text = "F";
            this.textBoxKeyX.Location = new System.Drawing.Point(709, 75);
            this.textBoxKeyX.Name = "textBoxKeyX";
            this.textBoxKeyX.ReadOnly = true;
            this.textBoxKeyX.Size = new System.Drawing.Size(34, 20);
            this.textBoxKeyX.TabIndex = 3;
            this.textBoxKeyX.Text = "X";
            this.checkBoxActive3.AutoSize = true;
            this.checkBoxActive3.Checked = true;
            this.checkBoxActive3.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxActive3.Location = new System.Drawing.Point(817, 50);
            this.checkBoxActive3.Name = "checkBoxActive3";
            this.checkBoxActive3.Size = new System.Drawing.Size(56, 17);
            this.checkBoxActive3.TabIndex = 2;
            this.checkBoxActive3.Text = "Active";
            this.checkBoxActive3.UseVisualStyleBackColor = true;
            this.textBoxKeyZ.Location = new System.Drawing.Point(817, 21);
            this.textBoxKeyZ.Name = "textBoxKeyZ";
            this.textBoxKeyZ.ReadOnly = true;
            this.textBoxKeyZ.Size = new System.Drawing.Size(34, 20);
            this.textBoxKeyZ.TabIndex = 3;
            this.textBoxKeyZ.Text = "Z";
            this.textBoxKeyV.Location = new System.Drawing.Point(817, 75);
            this.textBoxKeyV.Name = "textBoxKeyV";
            this.textBoxKeyV.ReadOnly = true;
            this.textBoxKeyV.Size = new System.Drawing.Size(34, 20);
            this.textBoxKeyV.TabIndex = 3;
            this.textBoxKeyV.Text = "V";
            this.checkBoxActive4.AutoSize = true;
            this.checkBoxActive4.Checked = true;
            this.checkBoxActive4.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxActive4.Location = new System.Drawing.Point(925, 23);
            this.checkBoxActive4.Name = "checkBoxActive4";
            this.checkBoxActive4.Size = new System.Drawing.Size(56, 17);
            this.checkBoxActive4.TabIndex = 2;
            this.checkBoxActive4.Text = "Active";
            this.checkBoxActive4.UseVisualStyleBackColor = true;
            this.textBoxKeyC.Location = new System.Drawing.Point(925, 49);
            this.textBoxKeyC.Name = "textBoxKeyC";
            this.textBoxKeyC.ReadOnly = true;
            this.textBoxKeyC.Size = new System.Drawing.Size(34, 20);
            this.textBoxKeyC.TabIndex = 3;
            this.textBoxKeyC.Text = "C";
            this.textBoxKeyB.Location = new System.Drawing.Point(925, 76);
            this.textBoxKeyB.Name = "textBoxKeyB";
            this.textBoxKeyB.ReadOnly = true;
            this.textBoxKeyB.Size = new System.Drawing.Size(34, 20);
            this.textBoxKeyB.TabIndex = 3;
            this.textBoxKeyB.Text = "B";
            this.checkBoxActive5.AutoSize = true;
            this.checkBoxActive5.Checked = true;
            this.checkBoxActive5.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxActive5.Location = new System.Drawing.Point(602, 238);
            this.checkBoxActive5.Name = "checkBoxActive5";
            this.checkBoxActive5.Size = new System.Drawing.Size(56, 17);
            this.checkBoxActive5.TabIndex = 2;
            this.checkBoxActive5.Text = "Active";
            this.checkBoxActive5.UseVisualStyleBackColor = true;
            this.comboBoxModifier3.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxModifier3.FormattingEnabled = true;
            this.comboBoxModifier3.Items.AddRange(new object[]
            {
            "no change",
            "CapsLock",
            "Alt",
            "Alt_CapsLock"
            });
            this.comboBoxModifier3.Location = new System.Drawing.Point(925, 142);
            this.comboBoxModifier3.Name = "comboBoxModifier3";
            this.comboBoxModifier3.Size = new System.Drawing.Size(77, 21);
            this.comboBoxModifier3.TabIndex = 0;
            this.textBoxKeyG.Location = new System.Drawing.Point(817, 49);
            this.textBoxKeyG.Name = "textBoxKeyG";
            this.textBoxKeyG.ReadOnly = true;
            this.textBoxKeyG.Size = new System.Drawing.Size(34, 20);
            this.textBoxKeyG.TabIndex = 3;
            this.textBoxKeyG.Text = "G";
            this.textBoxKeyT.Location = new System.Drawing.Point(709, 21);
            this.textBoxKeyT.Name = "textBoxKeyT";
            this.textBoxKeyT.ReadOnly = true;
            this.textBoxKeyT.Size = new System.Drawing.Size(34, 20);
            this.textBoxKeyT.TabIndex = 3;
            this.textBoxKeyT.Text = "T";
            this.checkBoxManualMouse.AutoSize = true;
            this.checkBoxManualMouse.Checked = true;
            this.checkBoxManualMouse.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxManualMouse.Location = new System.Drawing.Point(709, 235);
            this.checkBoxManualMouse.Name = "checkBoxManualMouse";
            this.checkBoxManualMouse.Size = new System.Drawing.Size(141, 17);
            this.checkBoxManualMouse.TabIndex = 2;
            this.checkBoxManualMouse.Text = "Manual mode MOUSE BTN";
            this.checkBoxManualMouse.UseVisualStyleBackColor = true;
            this.textBoxWheelClick.Location = new System.Drawing.Point(817, 185);
            this.textBoxWheelClick.Name = "textBoxWheelClick";
            this.textBoxWheelClick.Size = new System.Drawing.Size(50, 20);
            this.textBoxWheelClick.TabIndex = 8;
            this.labelWheelClick.AutoSize = true;
            this.labelWheelClick.Location = new System.Drawing.Point(706, 187);
            this.labelWheelClick.Name = "labelWheelClick";
            this.labelWheelClick.Size = new System.Drawing.Size(95, 13);
            this.labelWheelClick.TabIndex = 7;
            this.labelWheelClick.Text = "Mouse wheel click";
            this.labelX12MouseButton.AutoSize = true;
            this.labelX12MouseButton.Location = new System.Drawing.Point(706, 161);
            this.labelX12MouseButton.Name = "labelX12MouseButton";
            this.labelX12MouseButton.Size = new System.Drawing.Size(90, 13);
            this.labelX12MouseButton.TabIndex = 7;
            this.labelX12MouseButton.Text = "X12 MOUSE BTN";
            base.AutoSize = true;
            base.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowOnly;
            base.ClientSize = new System.Drawing.Size(990, 262);
            base.Controls.Add(this.textBoxWheelClick);
            base.Controls.Add(this.labelWheelClick);
            base.Controls.Add(this.labelX12MouseButton);
            base.Controls.Add(this.textBoxKeyB);
            base.Controls.Add(this.textBoxKeyV);
            base.Controls.Add(this.textBoxKeyC);
            base.Controls.Add(this.textBoxKeyG);
            base.Controls.Add(this.textBoxKeyX);
            base.Controls.Add(this.textBoxKeyD);
            base.Controls.Add(this.textBoxKeyS);
            base.Controls.Add(this.textBoxKeyT);
            base.Controls.Add(this.textBoxKeyF);
            base.Controls.Add(this.textBoxKeyZ);
            base.Controls.Add(this.textBoxKeyA);
            base.Controls.Add(this.comboBoxModifier3);
            base.Controls.Add(this.comboBoxModifier2);
            base.Controls.Add(this.checkBoxManualMouse);
            base.Controls.Add(this.checkBoxActive4);
            base.Controls.Add(this.checkBoxActive3);
            base.Controls.Add(this.checkBoxActive5);
            base.Controls.Add(this.checkBoxActive2);
            base.Controls.Add(this.checkBoxActive);
            base.Controls.Add(this.numericDelay);
            base.Controls.Add(this.comboBoxModifier1);
            base.Controls.Add(this.comboBoxAltZ);
            base.Controls.Add(this.comboBoxAltA);
            base.Controls.Add(this.comboBoxAltQ);
            this.Icon = Properties.Resources.skilltree;
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "ChangeGemSettings";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "ChangeGemSettings";
            base.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ChangeGemSettings_FormClosing);
            base.Load += new System.EventHandler(this.ChangeGemSettings_Load);
            ((System.ComponentModel.ISupportInitialize)(this.numericDelay)).EndInit();
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        protected override void Dispose(bool disposing)
        {
            // components holds only non-control components. Child controls are disposed by
            // base.Dispose through the Controls collection.
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private Main mainForm;

        private IContainer components = null;

        public TextBox textBoxKeyA;

        public TextBox textBoxWheelClick;

        private Label labelX12MouseButton;

        private CheckBox checkBoxActive;

        public TextBox textBoxKeyS;

        public TextBox textBoxKeyD;

        private CheckBox checkBoxActive2;

        public TextBox textBoxKeyF;

        public TextBox textBoxKeyX;

        private CheckBox checkBoxActive3;

        private ComboBox comboBoxAltQ;

        private ComboBox comboBoxAltA;

        private ComboBox comboBoxAltZ;

        public NumericUpDown numericDelay;

        public Label labelWheelClick;

        private Button buttonSave;

        private ComboBox comboBoxModifier1;

        private ComboBox comboBoxModifier2;

        public TextBox textBoxKeyZ;

        public TextBox textBoxKeyV;

        private CheckBox checkBoxActive4;

        public TextBox textBoxKeyC;

        public TextBox textBoxKeyB;

        private CheckBox checkBoxActive5;

        private ComboBox comboBoxModifier3;

        public TextBox textBoxKeyG;

        public TextBox textBoxKeyT;

        private CheckBox checkBoxManualMouse;
    }
}
