/*
 * Declares the state of a Windows Forms window: string lists, counters, text values, a table of
 * Prophecy entries keyed by ushort, a timer and two string-keyed dictionaries, followed by the
 * controls that make up its tabbed layout. Many controls and several values are public fields, so
 * code outside the class can read and change them directly, without properties or events in
 * between. Fields with no initializer, including every control, the timer, dictionary1 and
 * dictionary2, are null until assigned, so anything touching them has to run after they are
 * created. Controls may only be touched from the thread that created them, which matters for any
 * work started from the timer. A static field holds one AutoMaker reference for the whole process.
 */
using JalbeLio.PoE_API;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using PresentationControls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Net.Http;
using System.Net.Security;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Timers;
using System.Web;
using System.Web.Script.Serialization;
using System.Windows.Forms;

namespace JalbeLio
{
    public partial class AutoMaker : Form
    {
        /// <summary>
        /// These public flags and fields can be read and written directly by other forms, and
        /// changing them raises no event. Controls bound to them do not refresh on their own.
        /// </summary>
        public bool flag1 = false;

        /// <summary>
        /// An int field with no initializer is 0. Being public, any other class may overwrite it at
        /// any time, and this class is not told.
        /// </summary>
        public int number1;

        /// <summary>
        /// Each name list starts empty rather than null, so it can be iterated or appended to at
        /// once. Clearing one keeps the same instance for anyone already holding it.
        /// </summary>
        private List<string> list1 = new List<string>();

        private List<string> list2 = new List<string>();

        private List<string> list3 = new List<string>();

        private List<string> list4 = new List<string>();

        private List<string> list5 = new List<string>();

        private List<string> list6 = new List<string>();

        private List<string> list7 = new List<string>();

        /// <summary>
        /// Null until a Main form is assigned. Code that calls back into it has to run after that
        /// assignment.
        /// </summary>
        private Main mainForm = null;

        /// <summary>
        /// number2 through number5 are set to 0 explicitly, which is the value the runtime gives an
        /// int field anyway, so the explicit value changes nothing.
        /// </summary>
        private int number2 = 0;

        private int number3 = 0;

        private int number4 = 0;

        private int number5 = 0;

        /// <summary>
        /// The text values start as empty strings rather than null. Comparisons and string
        /// operations on them need no null check until something assigns null.
        /// </summary>
        public string text1 = "";

        /// <summary>
        /// text1 through text3 are public, so any other class can assign null to them, and that
        /// would end the no-null-check guarantee described above.
        /// </summary>
        public string text2 = "";

        public string text3 = "";

        /// <summary>
        /// Private, so unlike flag1, flag3 and flag4, only code inside AutoMaker can change it.
        /// </summary>
        private bool flag2 = false;

        /// <summary>
        /// text4 through text23 are private, so only code in this class, across all its partial
        /// parts, can replace the empty starting value with null.
        /// </summary>
        private string text4 = "";

        private string text5 = "";

        private string text6 = "";

        private string text7 = "";

        private string text8 = "";

        private string text9 = "";

        private string text10 = "";

        private string text11 = "";

        private string text12 = "";

        private string text13 = "";

        private string text14 = "";

        private string text15 = "";

        private string text16 = "";

        private string text17 = "";

        private string text18 = "";

        private string text19 = "";

        private string text20 = "";

        private string text21 = "";

        private string text22 = "";

        private string text23 = "";

        /// <summary>
        /// Keys are ushort, so the table holds at most 65536 distinct entries. A duplicate key
        /// passed to Add throws, while assigning through the indexer silently replaces the earlier
        /// entry.
        /// </summary>
        private Dictionary<ushort, Prophecy> prophecies = new Dictionary<ushort, Prophecy>();

        /// <summary>
        /// These are 64-bit values starting at 0. On a 32-bit process, reads and writes of a long
        /// are not guaranteed to be atomic if another thread, such as the timer callback, touches
        /// them.
        /// </summary>
        public long value1 = 0;

        public long value2 = 0;

        /// <summary>
        /// Point is a struct, so this holds (0, 0) until set. Because it is a public field, code
        /// that reads it gets a copy, and changing that copy's X or Y does not update the field.
        /// </summary>
        public Point location1;

        /// <summary>
        /// A bool write is atomic, but without volatile or a lock, a thread that polls flag3 or
        /// flag4 in a loop is not guaranteed to see a change made on another thread.
        /// </summary>
        public bool flag3 = false;

        public bool flag4 = false;

        private string text24 = "";

        private string text25 = "";

        /// <summary>
        /// With no initializer this value starts at 0.0f.
        /// </summary>
        private float floatValue1;

        /// <summary>
        /// This counter starts at 1 while the other counters start at 0. Code that resets it to 0
        /// changes that starting value.
        /// </summary>
        private int number6 = 1;

        /// <summary>
        /// This System.Timers.Timer raises Elapsed on a thread-pool thread unless
        /// SynchronizingObject is set. Any handler that touches the controls declared in this class
        /// must marshal back to the UI thread first. The field starts null, so it must be created
        /// before it is started or read.
        /// </summary>
        private System.Timers.Timer timer1;

        /// <summary>
        /// Public and given no initial value, so this stays null until assigned. Reading or adding
        /// to it before then throws NullReferenceException.
        /// </summary>
        public Dictionary<string, string> dictionary1;

        /// <summary>
        /// number7 and number8 both start at 0, in contrast to number6.
        /// </summary>
        private int number7 = 0;

        private int number8 = 0;

        /// <summary>
        /// Also starts null, unlike the name lists above. It must be assigned before any lookup or
        /// Add.
        /// </summary>
        private Dictionary<string, Tuple<int, int>> dictionary2;

        /// <summary>
        /// With no initializer this field is 0, the same as the counters that set 0 explicitly.
        /// </summary>
        private int number9;

        /// <summary>
        /// The designer-style container that owns the non-control components created for this form.
        /// </summary>
        private IContainer components;

        /// <summary>
        /// Controls declared without an initializer are null until something constructs them and
        /// adds them to a Controls collection. Until then they exist only as fields, and nothing is
        /// drawn for them.
        /// </summary>
        public TableLayoutPanel tableLayoutPanel1;

        /// <summary>
        /// Private controls such as this panel and label1 can be reached only from inside
        /// AutoMaker, while the public ones around them can be changed by any class holding a
        /// reference to the form.
        /// </summary>
        private Panel panel1;

        private Label label1;

        /// <summary>
        /// A tab page is shown only after it is added to a TabControl's TabPages collection, and
        /// declaring the field alone places nothing on screen.
        /// </summary>
        public TabControl tabControl1;

        public TabPage tabPage1;

        public GroupBox groupBox1;

        /// <summary>
        /// CheckBox.Checked is a bool. With ThreeState set to true, CheckState can also be
        /// Indeterminate, and Checked still reads true in that case, so code that must tell the two
        /// apart has to read CheckState.
        /// </summary>
        public CheckBox checkBox1;

        public CheckBox checkBox2;

        /// <summary>
        /// What a MaskedTextBox returns from Text depends on its TextMaskFormat setting, for
        /// example whether literals and prompt characters are included. MaskCompleted tells whether
        /// every required position has been filled.
        /// </summary>
        public MaskedTextBox maskedTextBox1;

        public Label label2;

        public TextBox textBox1;

        public Label label3;

        public GroupBox groupBox2;

        public CheckBox checkBox3;

        /// <summary>
        /// NumericUpDown.Value is a decimal, and setting it below Minimum or above Maximum throws
        /// ArgumentOutOfRangeException, so code that copies a number into it must clamp the number
        /// first.
        /// </summary>
        public NumericUpDown numericUpDown1;

        public Label label4;

        public TextBox textBox2;

        public Label label5;

        /// <summary>
        /// When a GroupBox has Enabled set to false, every child inside it reports Enabled as
        /// false, whatever that child's own setting is.
        /// </summary>
        public GroupBox groupBox3;

        public CheckBox checkBox4;

        public NumericUpDown numericUpDown2;

        public Label label6;

        public TextBox textBox3;

        public Label label7;

        public TableLayoutPanel tableLayoutPanel2;

        /// <summary>
        /// panel2 is public while panel1 is private, so only this panel can be reached through a
        /// field from another class.
        /// </summary>
        public Panel panel2;

        /// <summary>
        /// Because buttons like this one are public, another class can change Enabled or call
        /// PerformClick directly. PerformClick raises Click only when the button can be selected,
        /// which means it must be visible and enabled.
        /// </summary>
        public Button button1;

        public RichTextBox richTextBox1;

        public NumericUpDown numericUpDown3;

        public Label label8;

        public NumericUpDown numericUpDown4;

        public Label label9;

        public TextBox textBox4;

        public Label label10;

        public TextBox textBox5;

        public TextBox textBox6;

        public TextBox textBox7;

        public TextBox textBox8;

        public TextBox textBox9;

        public Label label11;

        public Label label12;

        public Label label13;

        public Label label14;

        public Label label15;

        public TabPage tabPage2;

        public TextBox textBox10;

        /// <summary>
        /// On a RichTextBox, assigning Text replaces the whole content and drops existing
        /// formatting, while AppendText adds to the end and keeps what is already there.
        /// </summary>
        public RichTextBox richTextBox2;

        public TextBox textBox11;

        public TextBox textBox12;

        public Label label16;

        public CheckBox checkBox5;

        public Label label17;

        public Label label18;

        public Label label19;

        public Button button2;

        public NumericUpDown numericUpDown5;

        public Label label20;

        public NumericUpDown numericUpDown6;

        public Label label21;

        /// <summary>
        /// A ListBox's SelectedIndex is -1 when nothing is selected, and SelectedItem is then null,
        /// so code reading it must handle that case.
        /// </summary>
        public ListBox listBox1;

        public TextBox textBox13;

        public Label label22;

        public TextBox textBox14;

        public TextBox textBox15;

        public Label label23;

        public Label label24;

        public TextBox textBox16;

        public Label label25;

        public TextBox textBox17;

        private Label label26;

        public TextBox textBox18;

        public TextBox textBox19;

        public TextBox textBox20;

        public Label label27;

        public Button button3;

        private Label label28;

        private Label label29;

        public NumericUpDown numericUpDown7;

        public Label label30;

        public clsCustomAutoCompleteTextbox autoCompleteTextbox1;

        public Button button4;

        /// <summary>
        /// A ToolTip is a component rather than a control, so it never appears in a Controls
        /// collection. One instance can hold text for many controls through SetToolTip.
        /// </summary>
        public ToolTip toolTip1;

        public NumericUpDown numericUpDown8;

        public Label label31;

        private Label label32;

        public Button button5;

        public TextBox textBox21;

        public Label label33;

        public RichTextBox richTextBox3;

        private Label label34;

        /// <summary>
        /// tabPage3 is private while the other tab pages are public, so other classes cannot reach
        /// it through this field.
        /// </summary>
        private TabPage tabPage3;

        public TextBox textBox22;

        public Label label35;

        public CheckBox checkBox6;

        public CheckBox checkBox7;

        public CheckBox checkBox8;

        public TextBox textBox23;

        public Button button6;

        public Label label36;

        public NumericUpDown numericUpDown9;

        public Label label37;

        public Label label38;

        public CheckBox checkBox9;

        public Label label39;

        public Label label40;

        public Label label41;

        public CheckBox checkBox10;

        private GroupBox groupBox4;

        private GroupBox groupBox5;

        private GroupBox groupBox6;

        public CheckBox checkBox11;

        public CheckBox checkBox12;

        public CheckBox checkBox13;

        public CheckBox checkBox14;

        public CheckBox checkBox15;

        public CheckBox checkBox16;

        public CheckBox checkBox17;

        public NumericUpDown numericUpDown10;

        public NumericUpDown numericUpDown11;

        public NumericUpDown numericUpDown12;

        public NumericUpDown numericUpDown13;

        public NumericUpDown numericUpDown14;

        public NumericUpDown numericUpDown15;

        public Label label42;

        public Label label43;

        private Label label44;

        public NumericUpDown numericUpDown16;

        public Label label45;

        public NumericUpDown numericUpDown17;

        public CheckBox checkBox18;

        public CheckBox checkBox19;

        public CheckBox checkBox20;

        public CheckBox checkBox21;

        public CheckBox checkBox22;

        public TextBox textBox24;

        public Label label46;

        public TextBox textBox25;

        private GroupBox groupBox7;

        public CheckBox checkBox23;

        private Label label47;

        public TextBox textBox26;

        public CheckBox checkBox24;

        public Label label48;

        public TextBox textBox27;

        public CheckBox checkBox25;

        /// <summary>
        /// A ComboBox's SelectedIndex is -1 when nothing is chosen. With the DropDown style, its
        /// Text can hold a value that is not in Items, so Text and SelectedItem can disagree.
        /// </summary>
        public ComboBox comboBox1;

        private Button button7;

        private Button button8;

        private Button button9;

        private Label label49;

        private Label label50;

        public CheckBox checkBox26;

        public CheckBox checkBox27;

        public TabPage tabPage4;

        public TextBox textBox28;

        public Label label51;

        public NumericUpDown numericUpDown18;

        public Label label52;

        public CheckBox checkBox28;

        private Label label53;

        private clsCustomAutoCompleteTextbox autoCompleteTextbox2;

        public CheckBox checkBox29;

        public RichTextBox richTextBox4;

        public CheckBox checkBox30;

        private Button button10;

        private Button button11;

        public CheckBox checkBox31;

        private Button button12;

        public TextBox textBox29;

        public TextBox textBox30;

        public CheckBox checkBox32;

        public Button button13;

        public Label label54;

        public Button button14;

        public Label label55;

        public Label label56;

        public NumericUpDown numericUpDown19;

        public Label label57;

        public NumericUpDown numericUpDown20;

        public Label label58;

        public CheckBox checkBox33;

        public CheckBox checkBox34;

        public CheckBox checkBox35;

        public CheckBox checkBox36;

        public CheckBox checkBox37;

        public CheckBox checkBox38;

        public TabPage tabPage5;

        public NumericUpDown numericUpDown21;

        public Label label59;

        private Label label60;

        private clsCustomAutoCompleteTextbox autoCompleteTextbox3;

        public RichTextBox richTextBox5;

        private Button button15;

        private Button button16;

        public Button button17;

        public Label label61;

        public Button button18;

        public NumericUpDown numericUpDown22;

        public Label label62;

        public NumericUpDown numericUpDown23;

        public Label label63;

        public CheckBox checkBox39;

        public DataGridView dataGridView1;

        public TextBox textBox31;

        public TextBox textBox32;

        public TextBox textBox33;

        public Label label64;

        public Label label65;

        public ComboBox comboBox2;

        public ComboBox comboBox3;

        public Label label66;

        private Label label67;

        public CheckBox checkBox40;

        public CheckBox checkBox41;

        public TextBox textBox34;

        /// <summary>
        /// RadioButton controls that share one parent container uncheck each other automatically
        /// when one is checked. Buttons placed in different containers do not affect each other.
        /// </summary>
        public RadioButton radioButton1;

        public RadioButton radioButton2;

        public Label label68;

        /// <summary>
        /// column1 through column3 are text box columns that appear only once added to a
        /// DataGridView's Columns collection. Their cells hold values as object, so reading them
        /// needs a null check and a cast.
        /// </summary>
        private DataGridViewTextBoxColumn column1;

        private DataGridViewTextBoxColumn column2;

        private DataGridViewTextBoxColumn column3;

        public CheckBox checkBox42;

        public CheckBox checkBox43;

        public NumericUpDown numericUpDown24;

        public CheckBox checkBox44;

        public CheckBox checkBox45;

        public CheckBox checkBox46;

        public TextBox textBox35;

        public CheckBox checkBox47;

        public CheckBox checkBox48;

        public ComboBox comboBox4;

        public ComboBox comboBox5;

        public CheckBox checkBox49;

        public CheckBox checkBox50;

        public CheckBox checkBox51;

        public CheckBox checkBox52;

        public CheckBox checkBox53;

        public ComboBox comboBox6;

        public CheckBox checkBox54;

        public CheckBoxComboBox checkBoxComboBox1;

        public CheckBox checkBox55;

        public CheckBox checkBox56;

        public TextBox textBox36;

        public CheckBox checkBox57;

        public CheckBox checkBox58;

        public CheckBox checkBox59;

        public CheckBox checkBox60;

        public CheckBox checkBox61;

        public CheckBox checkBox62;

        public ComboBox comboBox7;

        public Label label69;

        private Button button19;

        public ComboBox comboBox8;

        public CheckBox checkBox63;

        public CheckBox checkBox64;

        public CheckBox checkBox65;

        public RadioButton radioButton3;

        public Label label70;

        public Label label71;

        public Button button20;

        public TextBox textBox37;

        public CheckBox checkBox66;

        public CheckBox checkBox67;

        public CheckBox checkBox68;

        public CheckBox checkBox69;

        public CheckBox checkBox70;

        public CheckBox checkBox71;

        public CheckBox checkBox72;

        public CheckBox checkBox73;

        public CheckBox checkBox74;

        public CheckBox checkBox75;

        public TextBox textBox38;

        public Label label72;

        /// <summary>
        /// A FlowLayoutPanel places its children one after another in the order they were added,
        /// and it wraps them when WrapContents is true. The order of adding therefore sets where
        /// each child appears.
        /// </summary>
        private FlowLayoutPanel flowLayoutPanel1;

        /// <summary>
        /// checkBox76 through checkBox89 are declared right after the flow panel, but whether they
        /// sit inside it depends only on which Controls collection they are added to.
        /// </summary>
        public CheckBox checkBox76;

        public CheckBox checkBox77;

        public CheckBox checkBox78;

        public CheckBox checkBox79;

        public CheckBox checkBox80;

        public CheckBox checkBox81;

        public CheckBox checkBox82;

        public CheckBox checkBox83;

        public CheckBox checkBox84;

        public CheckBox checkBox85;

        public CheckBox checkBox86;

        public CheckBox checkBox87;

        public CheckBox checkBox88;

        public CheckBox checkBox89;

        public TextBox textBox39;

        public Label label73;

        public Label label74;

        public CheckBox checkBox90;

        public CheckBox checkBox91;

        public CheckBox checkBox92;

        public CheckBox checkBox93;

        public CheckBox checkBox94;

        public CheckBox checkBox95;

        public CheckBox checkBox96;

        public CheckBox checkBox97;

        public CheckBox checkBox98;

        public CheckBox checkBox99;

        public CheckBox checkBox100;

        public CheckBox checkBox101;

        public CheckBox checkBox102;

        public CheckBox checkBox103;

        public TextBox textBox40;

        public TextBox textBox41;

        public Label label75;

        public Label label76;

        public Label label77;

        public CheckBox checkBox104;

        public ComboBox comboBox9;

        public CheckBox checkBox105;

        public NumericUpDown numericUpDown25;

        public NumericUpDown numericUpDown26;

        public NumericUpDown numericUpDown27;

        public CheckBox checkBox106;

        public TextBox textBox42;

        public CheckBox checkBox107;

        public CheckBox checkBox108;

        public CheckBox checkBox109;

        public ComboBox comboBox10;

        public CheckBox checkBox110;

        public CheckBox checkBox111;

        public CheckBox checkBox112;

        public CheckBox checkBox113;

        public CheckBox checkBox114;

        public CheckBox checkBox115;

        public NumericUpDown numericUpDown28;

        public CheckBox checkBox116;

        public CheckBox checkBox117;

        public CheckBox checkBox118;

        public CheckBox checkBox119;

        public CheckBox checkBox120;

        public NumericUpDown numericUpDown29;

        public Label label78;

        public TextBox textBox43;

        public CheckBox checkBox121;

        public Label label79;

        public NumericUpDown numericUpDown30;

        public Label label80;

        public NumericUpDown numericUpDown31;

        public CheckBox checkBox122;

        public CheckBox checkBox123;

        public NumericUpDown numericUpDown32;

        public Label label81;

        public TextBox textBox44;

        public Label label82;

        public CheckBox checkBox124;

        public CheckBox checkBox125;

        public CheckBox checkBox126;

        public CheckBox checkBox127;

        public CheckBox checkBox128;

        public CheckBox checkBox129;

        public CheckBox checkBox130;

        public CheckBox checkBox131;

        public CheckBox checkBox132;

        public CheckBox checkBox133;

        public CheckBox checkBox134;

        public CheckBox checkBox135;

        public CheckBox checkBox136;

        public CheckBox checkBox137;

        public CheckBox checkBox138;

        public CheckBox checkBox139;

        public CheckBox checkBox140;

        public CheckBox checkBox141;

        public CheckBox checkBox142;

        public CheckBox checkBox143;

        public CheckBox checkBox144;

        public CheckBox checkBox145;

        public CheckBox checkBox146;

        public CheckBox checkBox147;

        public CheckBox checkBox148;

        public CheckBox checkBox149;

        public CheckBox checkBox150;

        public CheckBox checkBox151;

        public CheckBox checkBox152;

        public CheckBox checkBox153;

        public CheckBox checkBox154;

        public CheckBox checkBox155;

        public CheckBox checkBox156;

        public CheckBox checkBox157;

        public CheckBox checkBox158;

        public CheckBox checkBox159;

        public CheckBox checkBox160;

        public CheckBox checkBox161;

        public CheckBox checkBox162;

        public NumericUpDown numericUpDown33;

        public Label label83;

        public Label label84;

        public Label label85;

        public NumericUpDown numericUpDown34;

        public NumericUpDown numericUpDown35;

        public TextBox textBox45;

        public Label label86;

        public Label label87;

        public TextBox textBox46;

        public CheckBox checkBox163;

        public CheckBox checkBox164;

        public Button button21;

        public CheckBox checkBox165;

        public ListBox listBox2;

        public CheckBox checkBox166;

        public CheckBox checkBox167;

        public CheckBox checkBox168;

        public CheckBox checkBox169;

        public CheckBox checkBox170;

        public CheckBox checkBox171;

        public CheckBox checkBox172;

        public CheckBox checkBox173;

        /// <summary>
        /// Casting NumericUpDown.Value, a decimal, to int truncates toward zero, so 2.9 becomes 2.
        /// The cast throws OverflowException if Maximum allows a value outside the int range.
        /// </summary>
        public NumericUpDown numericUpDown36;

        public Label label88;

        public Button button22;

        /// <summary>
        /// tabPage6 and tabPage7 are public like most tab pages, so other classes can select them
        /// or change their controls through these fields.
        /// </summary>
        public TabPage tabPage6;

        public TabPage tabPage7;

        public Button button23;

        public Panel panel3;

        public Label label89;

        public CheckBox checkBox174;

        public CheckBox checkBox175;

        public CheckBox checkBox176;

        public CheckBox checkBox177;

        public CheckBox checkBox178;

        public CheckBox checkBox179;

        public NumericUpDown numericUpDown37;

        public CheckBox checkBox180;

        public CheckBox checkBox181;

        public Label label90;

        public Label label91;

        public NumericUpDown numericUpDown38;

        public NumericUpDown numericUpDown39;

        /// <summary>
        /// TreeView nodes live in its Nodes collection. Wrapping a large batch of additions in
        /// BeginUpdate and EndUpdate stops the control from redrawing after each node.
        /// </summary>
        public TreeView treeView1;

        public ComboBox comboBox11;

        /// <summary>
        /// checkBox182 is the last control field, and like the others it stays null until it is
        /// constructed.
        /// </summary>
        public CheckBox checkBox182;

        /// <summary>
        /// Static, so one reference is shared by every AutoMaker rather than held per window.
        /// Whatever form it points at stays reachable until the field is cleared.
        /// </summary>
        private static AutoMaker instance;
    }
}
