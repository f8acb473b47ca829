/*
 * Shows a three-tab dialog for one reflectometer trace: line and fiber details, measurement
 * settings, and read-only device labels. The caller fills the controls through the Set methods and
 * then shows the form. After it closes, the caller reads the values back through the Get methods
 * and GetButtonPressed. Range and pulse are linked: committing a range rebuilds the pulse list
 * from a prefix of PULSE_WIDTH. Free-text values are re-encoded through Encoding.Default before
 * they are returned.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace VisaViewer
{
    public partial class Params : Form
    {
        private TabControl tabControlParams;
        /// <summary>
        /// Ordered pulse options; the range handler offers only a leading slice of this array, so
        /// shorter pulses must stay first.
        /// </summary>
        private string[] PULSE_WIDTH;
        private string[] RANGE;
        private string[] T_AVERAGE;
        private string[] WAVE_LENGTH;
        private TabPage GeneralInformation;
        private TabPage Parameters;
        private Label label1;
        private TextBox TBOperator;
        private Label IF;
        private Label OVEnd;
        private Label OVBegin;
        private Label OVType;
        private Label OV;
        private Label Cable;
        private Label label9;
        private Label OTDRType;
        private TextBox TBComment;
        private Label label10;
        private Label LDateTime;
        private ComboBox CBVoloknoType;
        private TextBox TBVolokno;
        private TextBox TBCable;
        private TextBox TBEndLine;
        private TextBox TBBeginLine;
        private ComboBox CBIf;
        private ComboBox CBOtdrType;
        private GroupBox groupBox1;
        private Label label15;
        private Label label16;
        private Label label17;
        private Label label18;
        private Label label19;
        private Label label20;
        private GroupBox groupBox2;
        private ComboBox CBRange;
        private ComboBox CBWaveLength;
        private ComboBox CBAverageT;
        private ComboBox CBPulse;
        private Label LAverageN;
        private MaskedTextBox MTBN;
        private TabPage Device;
        private Label label21;
        private Label label22;
        private Label label23;
        private Label label24;
        private Label label25;
        private Label label26;
        private Label LMainModule;
        private Label LSerialNumberMainModule;
        private Label LProducer;
        private Label label27;
        private Label LSerialNumberModule;
        private Label LPOVersion;
        private Label LOther;
        private Label LModule;
        private Label label37;
        private Label label36;
        private Label label35;
        private MaskedTextBox maskedTextBox5;
        private Label label13;
        private MaskedTextBox maskedTextBox4;
        private MaskedTextBox maskedTextBox3;
        private MaskedTextBox maskedTextBox2;
        private Label label40;
        private Label label39;
        private Label label38;
        private Label label14;
        private Button BOk;
        private Button BEscape;

        private System.ComponentModel.Container components = null;

        public Params()
        {
            // Must run first, because it creates the combo boxes that the next lines fill.
            InitializeComponent();
            // the measurement's settings: a range for each sampling frequency of the device
            RANGE = new string[] { "1 км", "2 км", "4 км", "5 км", "10 км", "20 км", "40 км", "80 км", "160 км" };
            PULSE_WIDTH = new string[] { "10 нс", "30 нс", "100 нс", "300 нс", "1 мкс", "3 мкс", "10 мкс", "20 мкс" };
            T_AVERAGE = new string[] { "15 c", "30 c", "60 c", "180 c" };
            WAVE_LENGTH = new string[] { "1310 нм", "1550 нм", "1625 нм" };
            // The pulse list stays empty until a range is committed or SetPulseItems or
            // SetPulseText is called.
            CBRange.Items.AddRange(RANGE);
            CBAverageT.Items.AddRange(T_AVERAGE);
        }

        // the pulses that the chosen range allows: the longer the range, the longer the pulses
        void CBRange_SelectionChangeCommitted(object sender, EventArgs e)
        {
            // The index slicing below only means something against the full nine-entry list. After
            // SetRangeText leaves a single entry, the count differs and the pulse list is left as
            // it is.
            if (CBRange.Items.Count != RANGE.Length) return;
            // The previous pulse choice is kept so it survives the rebuild when it still fits.
            int p = CBPulse.SelectedIndex;
            // Offers the selected range index plus three pulses, capped at eight. Index 0 (1 km)
            // gives 10, 30 and 100 ns; index 4 (10 km) gives seven; index 5 and above give all
            // eight. With no selection (-1) it gives two.
            object[] pulses = new object[Math.Min(PULSE_WIDTH.Length, CBRange.SelectedIndex + 3)];
            Array.Copy(PULSE_WIDTH, pulses, pulses.Length);
            CBPulse.Items.Clear();
            SetPulseItems(pulses);
            // Clamps the old choice into the new list: p=6 with three pulses gives index 2, and
            // p=-1 gives 0.
            CBPulse.SelectedIndex = Math.Max(0, Math.Min(p, pulses.Length - 1));
        }

        /// <summary>
        /// Setting SelectedIndex in code does not raise SelectionChangeCommitted, so the handler is
        /// called directly to rebuild the pulses. A t past the item count throws.
        /// </summary>
        public void SetRI(byte t)
        {
            CBRange.SelectedIndex = t;
            CBRange_SelectionChangeCommitted(CBRange, EventArgs.Empty);
        }

        /// <summary>
        /// Clamps to the last pulse, so call it after SetRI has built the list. On an empty list,
        /// Count-1 is -1, which clears the selection.
        /// </summary>
        public void SetPI(byte t)
        {
            CBPulse.SelectedIndex = Math.Min(t, CBPulse.Items.Count - 1);
        }
      
        /// <summary>
        /// Builds the three tab pages, the two groups and the buttons. Texts, sizes and positions
        /// come from resources keyed by each control name. It wires the range, wavelength, OK and
        /// escape handlers. Layout stays suspended until every control has been added.
        /// </summary>
        void InitializeComponent()
        {
            ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Params));
            object[] cBVoloknoTypeItems = null;
            tabControlParams = new System.Windows.Forms.TabControl();
            GeneralInformation = new System.Windows.Forms.TabPage();
            TBOperator = new System.Windows.Forms.TextBox();
            CBOtdrType = new System.Windows.Forms.ComboBox();
            CBIf = new System.Windows.Forms.ComboBox();
            TBEndLine = new System.Windows.Forms.TextBox();
            TBBeginLine = new System.Windows.Forms.TextBox();
            CBVoloknoType = new System.Windows.Forms.ComboBox();
            TBVolokno = new System.Windows.Forms.TextBox();
            TBCable = new System.Windows.Forms.TextBox();
            LDateTime = new System.Windows.Forms.Label();
            TBComment = new System.Windows.Forms.TextBox();
            label10 = new System.Windows.Forms.Label();
            label9 = new System.Windows.Forms.Label();
            OTDRType = new System.Windows.Forms.Label();
            IF = new System.Windows.Forms.Label();
            OVEnd = new System.Windows.Forms.Label();
            OVBegin = new System.Windows.Forms.Label();
            OVType = new System.Windows.Forms.Label();
            OV = new System.Windows.Forms.Label();
            Cable = new System.Windows.Forms.Label();
            label1 = new System.Windows.Forms.Label();
            Parameters = new System.Windows.Forms.TabPage();
            groupBox2 = new System.Windows.Forms.GroupBox();
            label40 = new System.Windows.Forms.Label();
            label39 = new System.Windows.Forms.Label();
            label38 = new System.Windows.Forms.Label();
            label14 = new System.Windows.Forms.Label();
            maskedTextBox5 = new System.Windows.Forms.MaskedTextBox();
            label13 = new System.Windows.Forms.Label();
            maskedTextBox4 = new System.Windows.Forms.MaskedTextBox();
            maskedTextBox3 = new System.Windows.Forms.MaskedTextBox();
            maskedTextBox2 = new System.Windows.Forms.MaskedTextBox();
            label37 = new System.Windows.Forms.Label();
            label36 = new System.Windows.Forms.Label();
            label35 = new System.Windows.Forms.Label();
            groupBox1 = new System.Windows.Forms.GroupBox();
            MTBN = new System.Windows.Forms.MaskedTextBox();
            LAverageN = new System.Windows.Forms.Label();
            CBAverageT = new System.Windows.Forms.ComboBox();
            CBPulse = new System.Windows.Forms.ComboBox();
            CBRange = new System.Windows.Forms.ComboBox();
            CBWaveLength = new System.Windows.Forms.ComboBox();
            label15 = new System.Windows.Forms.Label();
            label16 = new System.Windows.Forms.Label();
            label17 = new System.Windows.Forms.Label();
            label18 = new System.Windows.Forms.Label();
            label19 = new System.Windows.Forms.Label();
            label20 = new System.Windows.Forms.Label();
            Device = new System.Windows.Forms.TabPage();
            LSerialNumberModule = new System.Windows.Forms.Label();
            LPOVersion = new System.Windows.Forms.Label();
            LOther = new System.Windows.Forms.Label();
            LModule = new System.Windows.Forms.Label();
            LMainModule = new System.Windows.Forms.Label();
            LSerialNumberMainModule = new System.Windows.Forms.Label();
            LProducer = new System.Windows.Forms.Label();
            label27 = new System.Windows.Forms.Label();
            label21 = new System.Windows.Forms.Label();
            label22 = new System.Windows.Forms.Label();
            label23 = new System.Windows.Forms.Label();
            label24 = new System.Windows.Forms.Label();
            label25 = new System.Windows.Forms.Label();
            label26 = new System.Windows.Forms.Label();
            BOk = new System.Windows.Forms.Button();
            BEscape = new System.Windows.Forms.Button();
            tabControlParams.SuspendLayout();
            GeneralInformation.SuspendLayout();
            Parameters.SuspendLayout();
            groupBox2.SuspendLayout();
            groupBox1.SuspendLayout();
            Device.SuspendLayout();
            SuspendLayout();
            // 
            // tabControlParams
            // 
            tabControlParams.Controls.Add(GeneralInformation);
            tabControlParams.Controls.Add(Parameters);
            tabControlParams.Controls.Add(Device);
            resources.ApplyResources(tabControlParams, "tabControlParams");
            tabControlParams.Name = "tabControlParams";
            tabControlParams.SelectedIndex = 0;
            // 
            // GeneralInformation
            // 
            GeneralInformation.BackColor = System.Drawing.SystemColors.Control;
            GeneralInformation.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            GeneralInformation.Controls.Add(TBOperator);
            GeneralInformation.Controls.Add(CBOtdrType);
            GeneralInformation.Controls.Add(CBIf);
            GeneralInformation.Controls.Add(TBEndLine);
            GeneralInformation.Controls.Add(TBBeginLine);
            GeneralInformation.Controls.Add(CBVoloknoType);
            GeneralInformation.Controls.Add(TBVolokno);
            GeneralInformation.Controls.Add(TBCable);
            GeneralInformation.Controls.Add(LDateTime);
            GeneralInformation.Controls.Add(TBComment);
            GeneralInformation.Controls.Add(label10);
            GeneralInformation.Controls.Add(label9);
            GeneralInformation.Controls.Add(OTDRType);
            GeneralInformation.Controls.Add(IF);
            GeneralInformation.Controls.Add(OVEnd);
            GeneralInformation.Controls.Add(OVBegin);
            GeneralInformation.Controls.Add(OVType);
            GeneralInformation.Controls.Add(OV);
            GeneralInformation.Controls.Add(Cable);
            GeneralInformation.Controls.Add(label1);
            resources.ApplyResources(GeneralInformation, "GeneralInformation");
            GeneralInformation.Name = "GeneralInformation";
            // 
            // TBOperator
            // 
            resources.ApplyResources(TBOperator, "TBOperator");
            TBOperator.Name = "TBOperator";
            // 
            // CBOtdrType
            // 
            CBOtdrType.FormattingEnabled = true;
            object[] cBOtdrType_Ts = new object[4];
            cBOtdrType_Ts[0] = resources.GetString("CBOtdrType.Items");
            cBOtdrType_Ts[1] = resources.GetString("CBOtdrType.Items1");
            cBOtdrType_Ts[2] = resources.GetString("CBOtdrType.Items2");
            cBOtdrType_Ts[3] = resources.GetString("CBOtdrType.Items3");
            CBOtdrType.Items.AddRange(cBOtdrType_Ts);
            resources.ApplyResources(CBOtdrType, "CBOtdrType");
            CBOtdrType.Name = "CBOtdrType";
            // 
            // CBIf
            // 
            CBIf.FormattingEnabled = true;
            object[] cBIfItems = new object[3];
            cBIfItems[0] = resources.GetString("CBIf.Items");
            cBIfItems[1] = resources.GetString("CBIf.Items1");
            cBIfItems[2] = resources.GetString("CBIf.Items2");
            CBIf.Items.AddRange(cBIfItems);
            resources.ApplyResources(CBIf, "CBIf");
            CBIf.Name = "CBIf";
            // 
            // TBEndLine
            // 
            resources.ApplyResources(TBEndLine, "TBEndLine");
            TBEndLine.Name = "TBEndLine";
            // 
            // TBBeginLine
            // 
            resources.ApplyResources(TBBeginLine, "TBBeginLine");
            TBBeginLine.Name = "TBBeginLine";
            // 
            // CBVoloknoType
            // 
            CBVoloknoType.FormattingEnabled = true;
            cBVoloknoTypeItems = new object[4];
            cBVoloknoTypeItems[0] = resources.GetString("CBVoloknoType.Items");
            cBVoloknoTypeItems[1] = resources.GetString("CBVoloknoType.Items1");
            cBVoloknoTypeItems[2] = resources.GetString("CBVoloknoType.Items2");
            cBVoloknoTypeItems[3] = resources.GetString("CBVoloknoType.Items3");
            CBVoloknoType.Items.AddRange(cBVoloknoTypeItems);
            resources.ApplyResources(CBVoloknoType, "CBVoloknoType");
            CBVoloknoType.Name = "CBVoloknoType";
            // 
            // TBVolokno
            // 
            resources.ApplyResources(TBVolokno, "TBVolokno");
            TBVolokno.Name = "TBVolokno";
            // 
            // TBCable
            // 
            resources.ApplyResources(TBCable, "TBCable");
            TBCable.Name = "TBCable";
            // 
            // LDateTime
            // 
            LDateTime.BackColor = System.Drawing.Color.Transparent;
            LDateTime.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            resources.ApplyResources(LDateTime, "LDateTime");
            LDateTime.Name = "LDateTime";
            // 
            // TBComment
            // 
            resources.ApplyResources(TBComment, "TBComment");
            TBComment.Name = "TBComment";
            // 
            // label10
            // 
            resources.ApplyResources(label10, "label10");
            label10.BackColor = System.Drawing.Color.Transparent;
            label10.Name = "label10";
            // 
            // label9
            // 
            resources.ApplyResources(label9, "label9");
            label9.BackColor = System.Drawing.Color.Transparent;
            label9.Name = "label9";
            // 
            // OTDRType
            // 
            resources.ApplyResources(OTDRType, "OTDRType");
            OTDRType.BackColor = System.Drawing.Color.Transparent;
            OTDRType.Name = "OTDRType";
            // 
            // IF
            // 
            resources.ApplyResources(IF, "IF");
            IF.BackColor = System.Drawing.Color.Transparent;
            IF.Name = "IF";
            // 
            // OVEnd
            // 
            resources.ApplyResources(OVEnd, "OVEnd");
            OVEnd.BackColor = System.Drawing.Color.Transparent;
            OVEnd.Name = "OVEnd";
            // 
            // OVBegin
            // 
            resources.ApplyResources(OVBegin, "OVBegin");
            OVBegin.BackColor = System.Drawing.Color.Transparent;
            OVBegin.Name = "OVBegin";
            // 
            // OVType
            // 
            resources.ApplyResources(OVType, "OVType");
            OVType.BackColor = System.Drawing.Color.Transparent;
            OVType.Name = "OVType";
            // 
            // OV
            // 
            resources.ApplyResources(OV, "OV");
            OV.BackColor = System.Drawing.Color.Transparent;
            OV.Name = "OV";
            // 
            // Cable
            // 
            resources.ApplyResources(Cable, "Cable");
            Cable.BackColor = System.Drawing.Color.Transparent;
            Cable.Name = "Cable";
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.BackColor = System.Drawing.Color.Transparent;
            label1.Name = "label1";
            // 
            // Parameters
            // 
            Parameters.BackColor = System.Drawing.SystemColors.Control;
            Parameters.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            Parameters.Controls.Add(groupBox2);
            Parameters.Controls.Add(groupBox1);
            resources.ApplyResources(Parameters, "Parameters");
            Parameters.Name = "Parameters";
            // 
            // groupBox2
            // 
            groupBox2.Controls.Add(label40);
            groupBox2.Controls.Add(label39);
            groupBox2.Controls.Add(label38);
            groupBox2.Controls.Add(label14);
            groupBox2.Controls.Add(maskedTextBox5);
            groupBox2.Controls.Add(label13);
            groupBox2.Controls.Add(maskedTextBox4);
            groupBox2.Controls.Add(maskedTextBox3);
            groupBox2.Controls.Add(maskedTextBox2);
            groupBox2.Controls.Add(label37);
            groupBox2.Controls.Add(label36);
            groupBox2.Controls.Add(label35);
            
            resources.ApplyResources(groupBox2, "groupBox2");
            groupBox2.FlatStyle = System.Windows.Forms.FlatStyle.System;
            groupBox2.Name = "groupBox2";
            groupBox2.TabStop = false;
            // 
            // label40
            // 
            resources.ApplyResources(label40, "label40");
            label40.BackColor = System.Drawing.Color.Transparent;
            label40.Name = "label40";
            // 
            // label39
            // 
            resources.ApplyResources(label39, "label39");
            label39.BackColor = System.Drawing.Color.Transparent;
            label39.Name = "label39";
            // 
            // label38
            // 
            resources.ApplyResources(label38, "label38");
            label38.BackColor = System.Drawing.Color.Transparent;
            label38.Name = "label38";
            // 
            // label14
            // 
            resources.ApplyResources(label14, "label14");
            label14.BackColor = System.Drawing.Color.Transparent;
            label14.Name = "label14";
            // 
            // maskedTextBox5
            // 
            maskedTextBox5.AsciiOnly = true;
            maskedTextBox5.BeepOnError = true;
            maskedTextBox5.Culture = new System.Globalization.CultureInfo("en-US");
            resources.ApplyResources(maskedTextBox5, "maskedTextBox5");
            maskedTextBox5.Name = "maskedTextBox5";
            // 
            // label13
            // 
            resources.ApplyResources(label13, "label13");
            label13.BackColor = System.Drawing.Color.Transparent;
            label13.Name = "label13";
            // 
            // maskedTextBox4
            // 
            maskedTextBox4.AsciiOnly = true;
            maskedTextBox4.BeepOnError = true;
            maskedTextBox4.Culture = new System.Globalization.CultureInfo("en-US");
            resources.ApplyResources(maskedTextBox4, "maskedTextBox4");
            maskedTextBox4.Name = "maskedTextBox4";
            // 
            // maskedTextBox3
            // 
            maskedTextBox3.AsciiOnly = true;
            maskedTextBox3.BeepOnError = true;
            maskedTextBox3.Culture = new System.Globalization.CultureInfo("en-US");
            resources.ApplyResources(maskedTextBox3, "maskedTextBox3");
            maskedTextBox3.Name = "maskedTextBox3";
            // 
            // maskedTextBox2
            // 
            maskedTextBox2.AsciiOnly = true;
            maskedTextBox2.BeepOnError = true;
            maskedTextBox2.Culture = new System.Globalization.CultureInfo("en-US");
            resources.ApplyResources(maskedTextBox2, "maskedTextBox2");
            maskedTextBox2.Name = "maskedTextBox2";
            // 
            // label37
            // 
            resources.ApplyResources(label37, "label37");
            label37.BackColor = System.Drawing.Color.Transparent;
            label37.Name = "label37";
            // 
            // label36
            // 
            resources.ApplyResources(label36, "label36");
            label36.BackColor = System.Drawing.Color.Transparent;
            label36.Name = "label36";
            // 
            // label35
            // 
            resources.ApplyResources(label35, "label35");
            label35.BackColor = System.Drawing.Color.Transparent;
            label35.Name = "label35";
            // 
            // groupBox1
            // 
            groupBox1.Controls.Add(MTBN);
            groupBox1.Controls.Add(LAverageN);
            groupBox1.Controls.Add(CBAverageT);
            groupBox1.Controls.Add(CBPulse);
            groupBox1.Controls.Add(CBRange);
            groupBox1.Controls.Add(CBWaveLength);
            groupBox1.Controls.Add(label15);
            groupBox1.Controls.Add(label16);
            groupBox1.Controls.Add(label17);
            groupBox1.Controls.Add(label18);
            groupBox1.Controls.Add(label19);
            groupBox1.Controls.Add(label20);
            resources.ApplyResources(groupBox1, "groupBox1");
            groupBox1.FlatStyle = FlatStyle.System;
            groupBox1.Name = "groupBox1";
            groupBox1.TabStop = false;
            // 
            // MTBN
            // 
            MTBN.AsciiOnly = true;
            MTBN.BeepOnError = true;
            MTBN.Culture = new System.Globalization.CultureInfo("");
            resources.ApplyResources(MTBN, "MTBN");
            MTBN.Name = "MTBN";
            // 
            // LAverageN
            // 
            LAverageN.BackColor = Color.Transparent;
            LAverageN.BorderStyle = BorderStyle.Fixed3D;
            LAverageN.FlatStyle = FlatStyle.Flat;
            resources.ApplyResources(LAverageN, "LAverageN");
            LAverageN.Name = "LAverageN";
            // 
            // CBAverageT
            // 
            resources.ApplyResources(CBAverageT, "CBAverageT");
            CBAverageT.FormattingEnabled = true;
            CBAverageT.DropDownStyle = ComboBoxStyle.DropDownList;
            CBAverageT.Name = "CBAverageT";
            // 
            // CBPulse
            // 
            resources.ApplyResources(CBPulse, "CBPulse");
            CBPulse.FormattingEnabled = true;
            CBPulse.DropDownStyle = ComboBoxStyle.DropDownList;
            CBPulse.Name = "CBPulse";
            // 
            // CBRange
            // 
            resources.ApplyResources(CBRange, "CBRange");
            CBRange.FormattingEnabled = true;
            CBRange.DropDownStyle = ComboBoxStyle.DropDownList;
            CBRange.Name = "CBRange";
            CBRange.SelectionChangeCommitted += CBRange_SelectionChangeCommitted;
            // 
            // CBWaveLength
            // 
            resources.ApplyResources(CBWaveLength, "CBWaveLength");
            CBWaveLength.FormattingEnabled = true;
            CBWaveLength.DropDownStyle = ComboBoxStyle.DropDownList;
            CBWaveLength.Name = "CBWaveLength";
            CBWaveLength.SelectedIndexChanged += CBWaveLength_SelectedIndexChanged;
            // 
            // label15
            // 
            resources.ApplyResources(label15, "label15");
            label15.BackColor = Color.Transparent;
            label15.Name = "label15";
            // 
            // label16
            // 
            resources.ApplyResources(label16, "label16");
            label16.BackColor = Color.Transparent;
            label16.Name = "label16";
            // 
            // label17
            // 
            resources.ApplyResources(label17, "label17");
            label17.BackColor = Color.Transparent;
            label17.Name = "label17";
            // 
            // label18
            // 
            resources.ApplyResources(label18, "label18");
            label18.BackColor = Color.Transparent;
            label18.Name = "label18";
            // 
            // label19
            // 
            resources.ApplyResources(label19, "label19");
            label19.BackColor = Color.Transparent;
            label19.Name = "label19";
            // 
            // label20
            // 
            resources.ApplyResources(label20, "label20");
            label20.BackColor = Color.Transparent;
            label20.Name = "label20";
            // 
            // Device
            // 
            Device.BackColor = SystemColors.Control;
            Device.Controls.Add(LSerialNumberModule);
            Device.Controls.Add(LPOVersion);
            Device.Controls.Add(LOther);
            Device.Controls.Add(LModule);
            Device.Controls.Add(LMainModule);
            Device.Controls.Add(LSerialNumberMainModule);
            Device.Controls.Add(LProducer);
            Device.Controls.Add(label27);
            Device.Controls.Add(label21);
            Device.Controls.Add(label22);
            Device.Controls.Add(label23);
            Device.Controls.Add(label24);
            Device.Controls.Add(label25);
            Device.Controls.Add(label26);
            resources.ApplyResources(Device, "Device");
            Device.Name = "Device";
            // 
            // LSerialNumberModule
            // 
            LSerialNumberModule.BackColor = Color.Transparent;
            LSerialNumberModule.BorderStyle = BorderStyle.Fixed3D;
            LSerialNumberModule.FlatStyle = FlatStyle.Flat;
            resources.ApplyResources(LSerialNumberModule, "LSerialNumberModule");
            LSerialNumberModule.Name = "LSerialNumberModule";
            // 
            // LPOVersion
            // 
            LPOVersion.BackColor = Color.Transparent;
            LPOVersion.BorderStyle = BorderStyle.Fixed3D;
            LPOVersion.FlatStyle = FlatStyle.Flat;
            resources.ApplyResources(LPOVersion, "LPOVersion");
            LPOVersion.Name = "LPOVersion";
            // 
            // LOther
            // 
            LOther.BackColor = Color.Transparent;
            LOther.BorderStyle = BorderStyle.Fixed3D;
            LOther.FlatStyle = FlatStyle.Flat;
            resources.ApplyResources(LOther, "LOther");
            LOther.Name = "LOther";
            // 
            // LModule
            // 
            LModule.BackColor = Color.Transparent;
            LModule.BorderStyle = BorderStyle.Fixed3D;
            LModule.FlatStyle = FlatStyle.Flat;
            resources.ApplyResources(LModule, "LModule");
            LModule.Name = "LModule";
            // 
            // LMainModule
            // 
            LMainModule.BackColor = Color.Transparent;
            LMainModule.BorderStyle = BorderStyle.Fixed3D;
            LMainModule.FlatStyle = FlatStyle.Flat;
            resources.ApplyResources(LMainModule, "LMainModule");
            LMainModule.Name = "LMainModule";
            // 
            // LSerialNumberMainModule
            // 
            LSerialNumberMainModule.BackColor = Color.Transparent;
            LSerialNumberMainModule.BorderStyle = BorderStyle.Fixed3D;
            LSerialNumberMainModule.FlatStyle = FlatStyle.Flat;
            resources.ApplyResources(LSerialNumberMainModule, "LSerialNumberMainModule");
            LSerialNumberMainModule.Name = "LSerialNumberMainModule";
            // 
            // LProducer
            // 
            LProducer.BackColor = Color.Transparent;
            LProducer.BorderStyle = BorderStyle.Fixed3D;
            LProducer.FlatStyle = FlatStyle.Flat;
            resources.ApplyResources(LProducer, "LProducer");
            LProducer.Name = "LProducer";
            // 
            // label27
            // 
            resources.ApplyResources(label27, "label27");
            label27.BackColor = Color.Transparent;
            label27.Name = "label27";
            // 
            // label21
            // 
            resources.ApplyResources(label21, "label21");
            label21.BackColor = Color.Transparent;
            label21.Name = "label21";
            // 
            // label22
            // 
            resources.ApplyResources(label22, "label22");
            label22.BackColor = Color.Transparent;
            label22.Name = "label22";
            // 
            // label23
            // 
            resources.ApplyResources(label23, "label23");
            label23.BackColor = Color.Transparent;
            label23.Name = "label23";
            // 
            // label24
            // 
            resources.ApplyResources(label24, "label24");
            label24.BackColor = Color.Transparent;
            label24.Name = "label24";
            // 
            // label25
            // 
            resources.ApplyResources(label25, "label25");
            label25.BackColor = Color.Transparent;
            label25.Name = "label25";
            // 
            // label26
            // 
            resources.ApplyResources(label26, "label26");
            label26.BackColor = Color.Transparent;
            label26.Name = "label26";
            // 
            // BOk
            // 
            resources.ApplyResources(BOk, "BOk");
            BOk.Name = "BOk";
            BOk.UseVisualStyleBackColor = true;
            BOk.Click += BOk_Click;
            // 
            // BEscape
            // 
            resources.ApplyResources(BEscape, "BEscape");
            BEscape.Name = "BEscape";
            BEscape.UseVisualStyleBackColor = true;
            BEscape.Click += BEscape_Click;
            // 
            // Params
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(BEscape);
            Controls.Add(BOk);
            Controls.Add(tabControlParams);
            FormBorderStyle = FormBorderStyle.Fixed3D;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "Params";
            tabControlParams.ResumeLayout(false);
            GeneralInformation.ResumeLayout(false);
            GeneralInformation.PerformLayout();
            Parameters.ResumeLayout(false);
            groupBox2.ResumeLayout(false);
            groupBox2.PerformLayout();
            groupBox1.ResumeLayout(false);
            groupBox1.PerformLayout();
            Device.ResumeLayout(false);
            Device.PerformLayout();
            ResumeLayout(false);
        }

        /// <summary>
        /// Stays 0 until a button is clicked: 1 means OK, 2 means escape. Closing from the window
        /// frame leaves it at 0.
        /// </summary>
        byte ButtonPressed;        

        public byte GetButtonPressed()
        {
            return ButtonPressed;
        }

        void BEscape_Click(object sender, EventArgs e)
        {
            ButtonPressed = 2;
            Close();            
        }

        void BOk_Click(object sender, EventArgs e)
        {
            ButtonPressed = 1;
            // The pulse index is captured only on OK, so GetI returns 0 on an instance where OK
            // was never clicked.
            index = CBPulse.SelectedIndex;
            Close();           
        }

        /// <summary>
        /// Appends without clearing; the range handler clears the list before calling this.
        /// </summary>
        public void SetPulseItems(object[] t)
        {            
            CBPulse.Items.AddRange(t);
        }
        
        /// <summary>
        /// Replaces the range list with one fixed entry. From then on the range handler will not
        /// rebuild pulses, and SetRI with t above 0 throws.
        /// </summary>
        public void SetRangeText(string t)
        {
            CBRange.Items.Clear();
            CBRange.Items.Add(t);
            CBRange.SelectedIndex=0;
        }

        public void SetPulseText(string t)
        {
            CBPulse.Items.Clear();
            CBPulse.Items.Add(t);
            CBPulse.SelectedIndex=0;
        }

        public void SetAverageTText(string t)
        {
            CBAverageT.Items.Clear();
            CBAverageT.Items.Add(t);
            CBAverageT.SelectedIndex = 0;
        }

        public void SetWaveLengthText(string t)
        {
            CBWaveLength.Items.Clear();
            CBWaveLength.Items.Add(t);
            CBWaveLength.SelectedIndex = 0;
        }

        /// <summary>
        /// Appends to any wavelengths already present; it does not clear them.
        /// </summary>
        public void SetWaveLengthItems(object[] t)
        {
            CBWaveLength.Items.AddRange(t);
        }

        public void SetDefIdxWaveLength(int t) {
            CBWaveLength.SelectedIndex = t;
        }
        
        public void SetProducer(string t)
        {
            LProducer.Text = t;
        }

        public void SetMainModule(string t)
        {
            LMainModule.Text = t;
        }

        public void SetModule(string t)
        {
            LModule.Text = t;
        }

        public void SetSerialNumberModule(string t)
        {
            LSerialNumberModule.Text = t;
        }

        public void SetSerialNumberMainModule(string t)
        {
            LSerialNumberMainModule.Text = t;
        }

        public void SetDateTime(string t)
        {
            LDateTime.Text = t;
        }

        /// <summary>
        /// The text is subject to the mask loaded from resources for MTBN.
        /// </summary>
        public void SetGI(string t)
        {
            MTBN.Text = t;
        }
        
        public void SetTBCable(string t)
        {
            TBCable.Text = t;
        }

        public void SetTBVolokno(string t)
        {
            TBVolokno.Text = t;
        }

        public void SetCBVoloknoType(int t)
        {
            CBVoloknoType.SelectedIndex = t;
        }

        public void SetTBBeginLine(string t)
        {
            TBBeginLine.Text = t;
        }

        public void SetTBEndLine(string t)
        {
            TBEndLine.Text = t;
        }

        public void SetTBOperator(string t)
        {
            TBOperator.Text = t;
        }

        public void SetTBComment(string t)
        {
            TBComment.Text = t;
        }

        public void SetCBIf(int t)
        {
            CBIf.SelectedIndex = t;
        }

        public void SetCBOtdrType(int t)
        {
            CBOtdrType.SelectedIndex = t;
        }

        int index;

        public int GetI() {
            return index;
        }
        
        /// <summary>
        /// Round-trips the text through Encoding.Default, so characters it cannot represent come
        /// back as replacement characters. The debug line is emitted only in builds where DEBUG is
        /// defined.
        /// </summary>
        string UnicodeToASCII(string str)
        {
            Encoding encASCII = Encoding.Default;
            Encoding encUnicode = Encoding.Unicode;

            byte[] unicodeBytes = encUnicode.GetBytes(str);
            byte[] asciiBytes = Encoding.Convert(encUnicode, encASCII, unicodeBytes);
            string convertedStr = encASCII.GetString(asciiBytes);
            System.Diagnostics.Debug.WriteLine("String" + convertedStr);
            return convertedStr;
        }
        
        public string GetTBCable()
        {
            return UnicodeToASCII(TBCable.Text);
        }

        public string GetTBVolokno()
        {
            return UnicodeToASCII(TBVolokno.Text);
        }

        public int GetCBVoloknoType()
        {
            return CBVoloknoType.SelectedIndex;
        }

        public string GetTBBeginLine()
        {
            return UnicodeToASCII(TBBeginLine.Text);
        }

        public string GetTBEndLine()
        {
            return UnicodeToASCII(TBEndLine.Text);
        }

        public string GetTBOperator()
        {
            return UnicodeToASCII(TBOperator.Text);
        }

        public string GetTBComment()
        {
            return UnicodeToASCII(TBComment.Text);
        }
        
        public int GetCBIf()
        {
            return CBIf.SelectedIndex;
        }

        public int GetCBOtdrType()
        {
            return CBOtdrType.SelectedIndex;
        }
        
        /// <summary>
        /// Returns the displayed text of the selected wavelength, as opposed to GetWaveIndex, which
        /// returns its position.
        /// </summary>
        public string GetWave()
        {
            return CBWaveLength.GetItemText(CBWaveLength.SelectedItem);
        }

        public string GetRange() {
            return CBRange.GetItemText(CBRange.SelectedItem);
        }

        public string GetPulse()
        {
            return CBPulse.GetItemText(CBPulse.SelectedItem);
        }

        public string GetAverageT()
        {
            return CBAverageT.GetItemText(CBAverageT.SelectedItem);
        }

        public string GetGI()
        {
            return MTBN.Text;
        }

        void CBWaveLength_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Not clamped: a t beyond the wavelength item count throws.
        /// </summary>
        public void SetWL(byte t)
        {
            CBWaveLength.SelectedIndex = t;
        }

        /// <summary>
        /// Not clamped: averaging-time indices 0 to 3 match the four T_AVERAGE entries loaded in
        /// the constructor, unless other items were set later.
        /// </summary>
        public void SetAT(byte t)
        {
           CBAverageT.SelectedIndex = t;
        }

        /// <summary>
        /// Convert.ToByte throws OverflowException when nothing is selected, because SelectedIndex
        /// is then -1.
        /// </summary>
        public byte GetRangeIndex() {
            return Convert.ToByte(CBRange.SelectedIndex);
        }

        public byte GetAvTIndex()
        {
            return Convert.ToByte(CBAverageT.SelectedIndex);
        }

        public byte GetWaveIndex() {
            return Convert.ToByte(CBWaveLength.SelectedIndex);
        }

        /// <summary>
        /// Reads and writes the masked field maskedTextBox2 in the second group, as raw text.
        /// </summary>
        public string GetSetLT
        {
            get { return maskedTextBox2.Text; }
            set { maskedTextBox2.Text = value; }
        }
        
        /// <summary>
        /// Only turns the wavelength box on; nothing in this form turns it off.
        /// </summary>
        public void SetWLTrue()
        {
            CBWaveLength.Enabled = true;
        }
        
        public string GetSetRT
        {
            get { return maskedTextBox3.Text; }
            set { maskedTextBox3.Text = value; }
        }

        public string GetSetET
        {
            get { return maskedTextBox4.Text; }
            set { maskedTextBox4.Text = value; }
        }

        public string GetSetBC
        {
            get { return maskedTextBox5.Text; }
            set { maskedTextBox5.Text = value; }
        }
        /// <summary>
        /// Guards against components being null.
        /// </summary>
        void DisposeComponents() {
            if(components != null)
                components.Dispose();
        }

        /// <summary>
        /// The finally block makes sure the base form is disposed even if disposing the components
        /// throws. The components are touched only when disposing is true, not during finalization.
        /// </summary>
        protected override void Dispose(bool disposing)
        {            
            
            if(disposing == true)
            {
                try { DisposeComponents(); } finally{ base.Dispose(true); }
            }
            else
            {
                base.Dispose(false);
            }            
        }
    }
}
