/*
 * Holds one reflectometer trace and its header values, and shows them in a two-tab panel: a list
 * of labelled parameters under a strip with a radio button, a visibility check box and a colour
 * label. Samples enter through SetDbData, or through CreateDataMas followed by CopyDbData. They
 * must be present before SetXYData, SetMapData, GetdBInArray or the filter run. SetXYData and
 * SetMapData turn the samples into one pair of pixel levels per screen column. FillData fills the
 * list once, and Params_FormClosing takes edited values back from a Params dialog. Dec and OffsetY
 * are static, so the last SetXYData call on any instance sets them for every instance.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Diagnostics;
using System.Windows.Forms;

namespace VisaViewer
{
    /// <summary>
    /// Derives from TabControl, so the panel is itself the container: the constructor adds both
    /// pages to its own Controls.
    /// </summary>
    public class Info : TabControl 
    {
        /// <summary>
        /// Set from the constructor's measure flag and later through P_InfoMeasure;
        /// Params_FormClosing stores the dialog's list indexes only while it is true.
        /// </summary>
        private bool InfoMeasure = false;
        public float ZoomMinValue_dB;
        public float ZoomMaxValue_dB;
        public float ZoomMinMeters =0.0F;
        public float ZoomMaxMeters;
        /// <summary>
        /// Static, so every Info shares it. It is the pixel shift that moves min to zero,
        /// recomputed by each SetXYData as round(-H*min/(max-min)); for H = 300, min = -5 and max =
        /// 25 it is 50.
        /// </summary>
        private static int OffsetY = 0;
        /// <summary>
        /// Static as well: columns per sample, written by the last SetXYData call on any instance
        /// and read by GetdBInArray to map a column back to a sample.
        /// </summary>
        private static float Dec = 1f;

 #region Global
        private ushort MaxValue_dB;
        private ushort MinValue_dB;
        private Color GraphColor;

        private ListView InfoList;

        private TabPage tabInfo;
        private TabPage tabMap;

        private ListView listViewInfo;
        private ColumnHeader columnHeader1;
        private ColumnHeader columnHeader2;
        private RadioButton radioButtonReper;
        public CheckBox checkBoxVisible;
        /// <summary>
        /// Its BackColor is the trace colour. It starts black, labelColor_Click changes it and
        /// GetColorGraph reads it.
        /// </summary>
        private Label labelColor;
        private SplitContainer splitContainerInfo;
        
        /// <summary>
        /// Parameter rows. Each starts with only its label, and FillData or Params_FormClosing add
        /// the value as the second sub-item; FileName gets its value in the constructor.
        /// </summary>
        private ListViewItem FileName;
        private ListViewItem Data;
        private ListViewItem Device;
        private ListViewItem MainModule;   // первый модуль (платформа)
        private ListViewItem Module;        // второй модуль (если есть)
        private ListViewItem MainModuleSerialNumber;
        private ListViewItem ModuleSerialNumber;
        private ListViewItem WaveLength;
        private ListViewItem Pulse;
        private ListViewItem Range;
        private ListViewItem TAverage;
        private ListViewItem NAverage;
        private ListViewItem n;
       	/// <summary>
       	/// Public copy of the constructor's measure flag; P_InfoMeasure changes InfoMeasure but not
       	/// this field.
       	/// </summary>
       	public bool MeasureInfo = false;
        
        /// <summary>
        /// Each point is a pair of levels for one screen column, not a coordinate: X is where that
        /// column's vertical segment starts and Y where it ends. SetXYData moves Y one pixel when
        /// the two are equal.
        /// </summary>
        public Point[] XYData = null;        
        /// <summary>
        /// Same pair layout as XYData, built by SetMapData without the margin, zoom or scroll.
        /// </summary>
        public Point[] MapData = null;
        /// <summary>
        /// Trace samples in thousandths of a dB: GetdBInArray divides by 1000, and the pixel
        /// scaling divides by 1000 before applying pixels per dB. Adaptive_filtration rewrites it
        /// in place.
        /// </summary>
        private ushort[] DbData = null;
        private bool filtered;
        
        /// <summary>
        /// Unfiltered copy of DbData, filled alongside it by SetDbData and CopyDbData; CancelFilter
        /// copies it back.
        /// </summary>
        private ushort[] DefData = null;
        
        private float[] PtData;
        private short NB;                   //Block header identifier
        private string CID;                 //Идентификатор кабеля
        private String str;
        private string FID;                 //Идентификатор волокна
        private ushort MBN;                 //Main Block number (1 or 2)
        private int MBS;                    //Main Block size (Bytes)
        private int t = 0;
        private int t1 = 0;
        
        private short FT;                   //Тип волокна
        private short NW;                   //Длина волны, нм
        private string OL;                  //Начало линии (теоретическое)
        private string TL;                  //Конец линии (расчётный оконечный блок)
        private string CCD;                 //Идентификатор кабеля
        private string CDF;                 //Unambiguous designation (Obligatory For Ownership Tracing)
        private int UO = 0;                 //Unambiguous Offset of field from block beginning
        private int UOD = 0;                //Unambiguous designation page dimension (фактический размер поля)
        private string OP;                  //Имя оператора
        private string CMT;                 //Поле для комментариев
        private string CSupP;               //Поле для комментариев к блоку GPS_data
        private string SN;                  //Тип измерителя
        private string MFID;                //Ид. платформы
        private string OTDR;                //Сер. номер платформы
        private string OMID;                //Ид. модуля OTDR
        private string OMSN;                //Сер. номер модуля OTDR
        private string SR;                  //ID измерителя и программы с которой сделаны записи
        private string OT;                  // patch panel ID обязательно для оборудования wave tester
        
        
        private string CFxdP;               //Поле для вычислений 
        private uint DTS;                  //Дата и время измерения
        private string UD;                  //Дополнительный текстовый блок
		private short AW;                   //Длина волны перед усреднением
		private int AO = 0;                 //Смещение выбранной подтраницы полей усреднения
		private int AOD = 0;                //Занятый размер страницы полей усреднения
		private short TPW;                  //Количество длин волн ?
		private short PWU ;                   //Длительность импульса
		private int DS;                    //Dolume distance scale factor
		private int NPPW;                   //Количество точек в трассе
		private int GI;               //Display scale factor - масштаб трассы в метрах GI=T*e8/0x2FAF080     T = 1/F ; GI = e8 / F ; где F частота импульса в МГц
		private short BC = 0;               //Backscattering Coefficient
		private int NAV;                   //Число усреднений
		private ushort AT;                   //Усреднённое время с начала измерения в секундах
		private int AR;                    //Номинальное число точек трассы внутри основного блока данных
		private int ARD;                    //Actually Recorded Data fact.размер поля в байтах
        private int FPO = 0;                //Offset of traces data
        private ushort NF = 0;              //Number of distinct wavelengths
		private short NFSF;                 //Код метода получения файла
		private ushort PO = 0;              //Смещение массива в файле
		private ushort LT = 0;
		private ushort RT = 0;
        private ushort ET = 0;              //Размер пакета в байтах
		private string TT;                  //Тип рефлектометра
		private int WC1;                    //Setup 1: DS
		private int WC2;                    //Setup 2: PW
		private int WC3;                    //Setup 3: FR
		private int WC4;                    //Setup 4: TT
		private string DPID;
		private int TNDP;                  //Количество точек данных в трассе
		private short TSF;                   //Код формата данных в трассе
		private int TPS1;                   //Трасса 1: Смещение полей параметров
		private short SF1;                  //Трасса 1: Код формата параметров
		private string FullFileName;    //full physical name (path + file name)
        private string SafeFileName;    //file name
        private string SaveDirectory;
        
		private string DateText;            //Дата окончания измерения
        private bool pshow;                 //Проверка на кол-во окон
        
        /// <summary>
        /// Dialog list indexes written by Params_FormClosing only while InfoMeasure is true, and
        /// exposed as P_NWL, P_RaI, P_PuI and P_TAI.
        /// </summary>
        private ushort NWL;
        private byte rangeIndex;
        private byte pulseIndex;
        private byte tAverageIndex;
        
 #endregion 
 #region Events
 		/// <summary>
 		/// Event count as given to SetKeyEvents; SetEventsMas and IncrementEventMas change the
 		/// array lengths but leave this count as it is.
 		/// </summary>
 		private short TNKE;              // Кол-во отображаемых контрольных событий
		/// <summary>
		/// The twelve event arrays are parallel: index h describes the same event in each.
		/// SetKeyEvents, SetEventsMas and IncrementEventMas therefore size all of them together,
		/// while the P_ setters replace one array at a time.
		/// </summary>
		private int[] EPT;              //Event point position [s(4)]
		private int[] ER;               //Event Reflection [e4]
		private int[] ML1;              //Measurement line position [s(4)]
		private int[] ML2;              //Measurement line position [s(4)]
		private int[] ML3;              //Measurement line position [s(4)]
		private int[] ML4;              //Measurement line position [s(4)]
		private int[] ML5;              //Measurement line position [s(4)]
		private short[] ACI;            //Attenuation coefficient (value)[e-3]
        private short[] EL;             //Loss (value) or ORL for SE[н2]
		private string[] EC;            //Номер/Тип линии на который установлен маркер контрольного события
		private string[] LMT;           //Text of Line Measurement
		private string[] evCMT;             //Полое для комментариев к контр. событиям
		
        private int EEL;                   //End-to-End loss (EEL)
		private int ELMP1;                  //line measurement position EEL
		private int ELMP2;                  //line measurement position EEL
		private int RLMP1;                  //line measurement position ORL
		private int RLMP2;                  //line measurement position ORL
		private ushort ORL;                  //Total Return loss
#endregion

        /// <summary>
        /// Builds all controls in code. PFileName fills the file name row at once. When measure is
        /// set, the list gets a cyan background and DbData and XYData get 4096-entry buffers before
        /// any data is loaded.
        /// </summary>
        public Info(string PFileName,bool measure)
        {
            this.MeasureInfo = measure;
            string[] fileNameTexts = { "Имя файла",PFileName};
            this.FileName = new ListViewItem(fileNameTexts, -1);

            this.Data = new ListViewItem("Дата");
            this.Device = new ListViewItem("Производитель");

            this.MainModule = new ListViewItem("Платформа");
            this.MainModuleSerialNumber = new ListViewItem("Серийный № платформы");
            this.Module = new ListViewItem("Модуль");
            this.ModuleSerialNumber = new ListViewItem("Серийный № модуля");
            this.WaveLength = new ListViewItem("Длина волны");
            this.Pulse = new ListViewItem("Импульс");
            this.Range = new ListViewItem("Диапазон");
            this.TAverage = new ListViewItem("T усреднен.");
            this.NAverage = new ListViewItem("N усреднен.");
            this.n = new ListViewItem("n");

            this.tabInfo = new TabPage();
            this.tabMap = new TabPage();

            this.splitContainerInfo = new SplitContainer();
            this.listViewInfo = new ListView();
            this.listViewInfo.ColumnClick += new ColumnClickEventHandler(this.listViewInfo_ColumnClick);
            this.columnHeader1 = new ColumnHeader();
            this.columnHeader2 = new ColumnHeader();
            this.radioButtonReper = new RadioButton();
            this.radioButtonReper.MouseDown += new MouseEventHandler(this.radioButtonReper_MouseDown);
            this.checkBoxVisible = new CheckBox();
            this.labelColor = new Label();

            // Layout is suspended on every container touched, so the many property changes below
            // cost one layout pass; the matching ResumeLayout calls close the method.
            this.splitContainerInfo.Panel1.SuspendLayout();
            this.splitContainerInfo.Panel2.SuspendLayout();
            this.splitContainerInfo.SuspendLayout();
            this.SuspendLayout();

            this.tabInfo.SuspendLayout();

            //
            // tabControlInfo
            //
            this.Controls.Add(this.tabInfo);
            this.Controls.Add(this.tabMap);
            this.Dock = DockStyle.Top;
            this.Name = "tabControlInfo";
            // The parameter tab was added first, so index 0 opens on the list.
            this.SelectedIndex = 0;
            this.Size = new Size(271, 350);
            this.TabIndex = 0;
            //
            // splitContainerInfo
            //
            this.splitContainerInfo.Dock = DockStyle.Top;
            // Panel1 is a fixed 55-pixel strip for the radio button and check box. The splitter
            // cannot move, and Panel2 with the colour label takes the rest of the 18-pixel row.
            this.splitContainerInfo.FixedPanel = FixedPanel.Panel1;
            this.splitContainerInfo.Location = new Point(3, 3);
            this.splitContainerInfo.Name = "splitContainer1";
            this.tabInfo.Controls.Add(this.splitContainerInfo);
            this.splitContainerInfo.Panel1.Controls.Add(this.checkBoxVisible);
            this.splitContainerInfo.Panel1.Controls.Add(this.radioButtonReper);
            this.splitContainerInfo.Panel1MinSize = 55;
            this.splitContainerInfo.Dock = DockStyle.Top;
            this.splitContainerInfo.IsSplitterFixed = true;
            this.splitContainerInfo.Panel2.Controls.Add(this.labelColor);
            this.splitContainerInfo.Size = new Size(257, 18);
            this.splitContainerInfo.SplitterDistance = 55;
            this.splitContainerInfo.SplitterWidth = 1;
            this.splitContainerInfo.TabIndex = 1;
            //
            // tabPage1
            //
            this.tabInfo.Controls.Add(this.listViewInfo);
            this.tabInfo.Location = new Point(4, 25);
            this.tabInfo.Name = "tabInfo";
            this.tabInfo.Padding = new Padding(3);
            this.tabInfo.Size = new Size(263, 320);
            this.tabInfo.TabIndex = 0;
            this.tabInfo.Text = "Параметры";
            this.tabInfo.UseVisualStyleBackColor = true;
            //
            // tabPage2
            //
            this.tabMap.Location = new Point(4, 25);
            this.tabMap.Name = "tabMap";
            this.tabMap.Padding = new Padding(3);
            this.tabMap.Size = new Size(263, 320);
            this.tabMap.TabIndex = 1;
            this.tabMap.Text = "Карта";
            this.tabMap.UseVisualStyleBackColor = true;

            //
            // InfoMeasure      Один график или несколько
            // 
            this.InfoMeasure = measure;
            if(measure == true)
            {
            	// The 4096-entry buffers let CopyDbData write into DbData without CreateDataMas.
            	// DefData stays null here, and CopyDbData also writes into it, so SetDbData or
            	// CreateDataMas must still run first.
            	this.listViewInfo.BackColor = System.Drawing.Color.FromArgb(128, 255, 255);
                this.XYData = new Point[4096];
                this.DbData = new ushort[4096];
            }
            //        
            // listViewInfo
            //      
            ColumnHeader[] columns = { this.columnHeader1, this.columnHeader2 };
            this.listViewInfo.Columns.AddRange(columns);
            this.listViewInfo.Dock = DockStyle.Fill;
            this.listViewInfo.GridLines = true;
            // BringToFront puts the list first in z-order. WinForms docks the frontmost control
            // last, so the Fill list takes the space left under the Top-docked strip instead of
            // lying beneath it.
            this.listViewInfo.BringToFront();
            // The order of this array is the row order on screen.
            ListViewItem[] items = {this.FileName, 
                this.Data,
                this.Device,
                this.MainModule,
                this.MainModuleSerialNumber,
                this.Module,
                this.ModuleSerialNumber,
                this.WaveLength, 
                this.Pulse,
                this.Range,
				this.TAverage,
				this.NAverage,
				this.n};
            this.listViewInfo.Items.AddRange(items);
            this.listViewInfo.Location = new Point(3, 23);
            this.listViewInfo.Name = "listViewInfo";
            this.listViewInfo.Size = new Size(257, 300);
            this.listViewInfo.TabIndex = 0;
            this.listViewInfo.UseCompatibleStateImageBehavior = false;
            this.listViewInfo.View = View.Details;
            this.columnHeader1.Text = "";
            this.columnHeader1.Width = 104;
            this.columnHeader2.Text = "";
            this.columnHeader2.Width = 148;
            //
            // radioButton1
            //
            this.radioButtonReper.AutoSize = false;
            this.radioButtonReper.Location = new Point(2, 1);
            this.radioButtonReper.Name = "radioButton1";
            this.radioButtonReper.Size = new Size(17, 16);
            this.radioButtonReper.TabIndex = 1;
            this.radioButtonReper.TabStop = true;
            this.radioButtonReper.UseVisualStyleBackColor = true;
            //
            // checkBoxVisible
            //
            this.checkBoxVisible.AutoSize = false;
            this.checkBoxVisible.Location = new Point(30, 1);
            this.checkBoxVisible.Name = "checkBoxVisible";
            this.checkBoxVisible.Size = new Size(18, 16);
            this.checkBoxVisible.TabIndex = 2;
            this.checkBoxVisible.UseVisualStyleBackColor = true;
            //
            // labelColor
            // 
            this.labelColor.BackColor = Color.Black;
            this.labelColor.Dock = DockStyle.Fill;
            this.labelColor.BorderStyle = BorderStyle.Fixed3D;
            this.labelColor.AutoSize = false;
            this.labelColor.Location = new Point(0, 0);
            this.labelColor.Name = "labelColor";
            this.labelColor.Size = new Size(197, 18);
            this.labelColor.TabIndex = 3;
            // The only place in this class that changes labelColor.BackColor.
            this.labelColor.Click += new System.EventHandler(this.labelColor_Click);
            this.Appearance = TabAppearance.FlatButtons;
            // Children resume before parents with false, then PerformLayout runs once on the pages
            // whose contents changed, so the docking above is applied in one pass.
            this.tabInfo.ResumeLayout(false);
            this.tabInfo.PerformLayout();
            this.splitContainerInfo.Panel1.ResumeLayout(false);
            this.splitContainerInfo.Panel1.PerformLayout();
            this.splitContainerInfo.Panel2.ResumeLayout(false);
            this.splitContainerInfo.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Called only from Dispose(true). Debug.WriteLine is compiled out of builds without DEBUG,
        /// so there it does nothing.
        /// </summary>
        void TraceDisposal()
        {
            Debug.WriteLine("Destructor INFO");
        }

        /// <summary>
        /// Reads and writes the static OffsetY, so a set on one instance is seen by all and is
        /// overwritten by the next SetXYData call.
        /// </summary>
        public int GetSetOffsetY
        {
            get
            {
                return OffsetY;
            }
            set
            {
                OffsetY = value;
            }
        }
        
        /// <summary>
        /// Same static sharing as GetSetOffsetY; a value set here changes how GetdBInArray maps
        /// columns until SetXYData recomputes it.
        /// </summary>
        public float GetSetDec
        {
            get
            {
                return Dec;
            }
            set
            {
                Dec = value;
            }
        }
        
        /// <summary>
        /// Reduces the whole trace to numpts columns, keeping the lowest and highest level per
        /// column. With k = numpts / sample count, column i takes every sample whose position
        /// (int)(j*k + 0.5) is at most i. With 8 samples and 4 columns, k = 0.5: column 1 gets
        /// samples 1 and 2, and column 2 gets 3 and 4. Needs a non-empty DbData and max different
        /// from min.
        /// </summary>
        public void SetMapData(int H, float min, float max, int numpts)
        {
            if (MapData != null)
            {
                MapData = null;
            }
            MapData = new Point[numpts];
            int i;
            int j;
            ushort l;
            ushort sMax;

            float k = (float)(MapData.Length) / (float)(DbData.Length);
            j = 0;
            l = DbData[j];

            sMax = l;
            for (i = 0; i < MapData.Length; i++)
            {
                if (j < DbData.Length)
                {
                    while (i >= (int)(((float)j) * (float)k + 0.5))
                    {
                        l = Math.Min(l, DbData[j]);
                        sMax = Math.Max(sMax, DbData[j]);
                        j = j + 1;
                    }

                    // Level to pixels: value / 1000 is dB, times H / (max - min) pixels per dB,
                    // rounded by adding 0.5 before truncation. With H = 300, max - min = 30 and a
                    // sample of 15000 this gives 150.
                    MapData[i].X = (int)(H * l / (1000 * (max - min)) + 0.5);
                    MapData[i].Y = (int)(H * sMax / (1000 * (max - min)) + 0.5);
                    // Equal ends would give a zero-length segment, so Y moves one pixel to keep
                    // the column visible.
                    if (MapData[i].X == MapData[i].Y)
                    {
                        MapData[i].Y = MapData[i].Y + 1;
                    }
                    // The next column starts from the last sample taken, so consecutive segments
                    // join. A column that takes no new sample (k above 1) repeats that level.
                    l = DbData[j - 1];
                    sMax = DbData[j - 1];
                }
            }
        }

        /// <summary>
        /// Builds the visible part of the trace as numpts columns starting at absolute column f. It
        /// applies a 20-pixel offset, vertical zoom ky and vertical scroll fy, with Dec = k *
        /// numpts / samples * d columns per sample. With d up to 1, each column gets the min-max of
        /// its samples as in SetMapData. With d above 1, columns are filled by linear interpolation
        /// between neighbouring samples. Nothing happens when H is 0.
        /// </summary>
        public void SetXYData(int H, float min, float max, int numpts, float k, int f, float d, float ky, int fy)
        {
            int i;
            int j;
            ushort l;
            int columns;
            ushort sMax;
            if (H != 0)
            {
                if (XYData != null)
                {
                    // The old points are dropped and a new array of numpts is made, so the width
                    // may change between calls; PtData is cleared with them.
                    XYData = null;
                    PtData = null;
                }
                XYData = new Point[numpts];
                // Example: k = 1, numpts = 500, 2000 samples and d = 1 give Dec = 0.25, four
                // samples per column.
                Dec = (float)((k * (float)(XYData.GetLength(0)) / (float)(DbData.GetLength(0))) * d);
                j = 0;
                // Skips to the first sample whose column position (int)(j*Dec + 0.5) reaches f,
                // the first visible column; with Dec = 0.25 and f = 100 this stops at j = 398.
                while (f - 1 >= (int)((float)j * Dec + 0.5))
                {
                    j++;
                }
                // When f lies past the end of the data, no points are computed and XYData keeps
                // its zeroed points.
                if (j < DbData.Length)
                {
                    l = DbData[j];
                    sMax = DbData[j];
                    OffsetY = (int)Math.Round(-H * min / (max - min));
                    // This overload picks the branch from d alone.
                    if (d <= 1)
                    {
                        for (i = 0; i < XYData.Length; i++)
                        {
                            if (j < DbData.Length)
                            {
                                // i + f is the absolute column; samples are taken while their
                                // position does not pass it, and the loop stops at the last sample
                                // so DbData[j] is never read past the end.
                                while (i + f >= (int)((float)j * Dec + 0.5))
                                {
                                    l = Math.Min(l, DbData[j]);
                                    sMax = Math.Max(sMax, DbData[j]);
                                    j = j + 1;
                                    if (j >= DbData.Length)
                                    {
                                        break;
                                    }
                                }
                                // The scaled level is zoomed by ky and rounded by Convert.ToInt32,
                                // then 20 is added and fy subtracted. A scaled level of 150 with
                                // ky = 2 and fy = 100 gives 20 + 301 - 100 = 221.
                                XYData[i].X = 20 + Convert.ToInt32((H * Convert.ToSingle(l) / (1000 * (max - min)) + 0.5) * ky) - fy;
                                XYData[i].Y = 20 + Convert.ToInt32((H * Convert.ToSingle(sMax) / (1000 * (max - min)) + 0.5) * ky) - fy;
                                if (XYData[i].X == XYData[i].Y)
                                {
                                    XYData[i].Y = XYData[i].Y + 1;
                                }
                                l = DbData[j - 1];
                                sMax = DbData[j - 1];
                            }
                        }
                    }
                    else
                    {
                        // Each sample spans several columns here. Column 0's start level comes
                        // from the first sample, and is set only when the view starts at column 0.
                        if (f == 0)
                        {
                            XYData[0].X = (int)(20 + H * DbData[0] / (1000 * (max - min)) + 0.5);
                        }
                        // columns counts absolute columns from 1. j restarts at 1, so the sample
                        // found by the skip loop is not used in this branch, and columns before f
                        // are computed but not stored.
                        columns = 1;
                        bool flg = false;
                        for (j = 1; j < DbData.GetLength(0); j++)
                        {
                            float delt = Convert.ToSingle(Math.Abs(DbData[j] - DbData[j - 1]));
                            // Every column up to j*Dec lies between samples j-1 and j, and y is
                            // its fraction of that gap. With Dec = 2.5, columns 1 and 2 sit at y =
                            // 0.4 and 0.8 between samples 0 and 1; column 3 sits at y = 0.2
                            // between samples 1 and 2.
                            while (columns <= (float)(j * Dec))
                            {
                                float f1 = DbData[j - 1];
                                float y = (columns - (j - 1) * Dec) / Dec;
                                float value;
                                // Adding or subtracting the absolute difference by the comparison
                                // equals f1 + (DbData[j] - f1) * y.
                                if (DbData[j] > DbData[j - 1])
                                {
                                    value = f1 + delt * y;
                                }
                                else
                                {
                                    value = f1 - delt * y;
                                }
                                if (columns - f >= 0 && columns - f < numpts)
                                {
                                    // Each interpolated level ends the previous column's segment
                                    // (its Y) and starts the current one (its X), so adjacent
                                    // segments share an endpoint. The first visible column gets
                                    // only its start.
                                    if (columns - 1 - f >= 0)
                                    {
                                        XYData[columns - 1 - f].Y = 20 + Convert.ToInt32((H * value / (1000 * (max - min)) + 0.5) * ky) - fy;
                                        XYData[columns - f].X = XYData[columns - 1 - f].Y;
                                        if (XYData[columns - 1 - f].X == XYData[columns - 1 - f].Y)
                                        {
                                            XYData[columns - 1 - f].Y = XYData[columns - 1 - f].Y + 1;
                                        }
                                    }
                                    else
                                    {
                                        XYData[columns - f].X = 20 + Convert.ToInt32((H * value / (1000 * (max - min)) + 0.5) * ky) - fy;
                                    }
                                }
                                columns = columns + 1;
                                // Stops once the last visible column is filled; the flag carries
                                // the break out of the sample loop.
                                if (columns - f >= XYData.GetLength(0))
                                {
                                    flg = true;
                                    break;
                                }
                            }
                            if (flg == true)
                            {
                                break;
                            }
                        }
                        // The last column's end level is taken from sample j - 1, where the walk
                        // stopped.
                        if (j - 1 < DbData.GetLength(0))
                        {
                            XYData[XYData.GetLength(0) - 1].Y = 20 + Convert.ToInt32((H * Convert.ToSingle(DbData[j - 1]) / (1000 * (max - min)) + 0.5) * ky) - fy;
                        }
                        else
                        {
                            XYData[XYData.GetLength(0) - 1].Y = 0;
                        }
                        if (XYData[XYData.GetLength(0) - 1].X == XYData[XYData.GetLength(0) - 1].Y)
                        {
                            XYData[XYData.GetLength(0) - 1].Y = XYData[XYData.GetLength(0) - 1].Y + 1;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same construction as the overload with d, but with d fixed at 1, so Dec = k * numpts /
        /// samples, and the branch chosen from Dec itself. It also makes a fresh PtData of numpts
        /// and truncates pixel values with an int cast after adding 20. f must lie within the data,
        /// because DbData[j] is read right after the skip.
        /// </summary>
        public void SetXYData(int H, float min, float max, int numpts, float k, int f, float ky, int fy)
        {
            int i;
            int j;
            ushort l;
            int columns;
            ushort sMax;
            if (H != 0)
            {
                if (XYData != null)
                {
                    XYData = null;
                }
                XYData = new Point[numpts];
                PtData = new float[numpts];

                // k stretches the view: k = 2 with 1000 columns and 1000 samples gives Dec = 2,
                // two columns per sample, so the interpolating branch runs.
                Dec = (float)(k * (float)(XYData.GetLength(0)) / (float)(DbData.GetLength(0)));
                j = 0;
                while (f - 1 >= (int)((float)j * Dec + 0.5))
                {
                    j++;
                }
                l = DbData[j];
                sMax = DbData[j];
                OffsetY = (int)Math.Round(-H * min / (max - min));
                // Below 1, several samples share a column and get the min-max treatment; from 1
                // up, columns are interpolated between samples.
                if (Dec < 1)
                {

                    for (i = 0; i < XYData.Length; i++)
                    {
                        if (j < DbData.Length)
                        {
                            while (i + f >= (int)((float)j * Dec + 0.5))
                            {
                                l = Math.Min(l, DbData[j]);
                                sMax = Math.Max(sMax, DbData[j]);
                                j = j + 1;
                                if (j >= DbData.Length)
                                {
                                    break;
                                }
                            }

                            // Example: H = 200, max - min = 20, a sample of 5250, ky = 1 and fy =
                            // 0 give 52.5 + 0.5 = 53, then (int)(20 + 53) = 73.
                            XYData[i].X = (int)(20 + (H * Convert.ToSingle(l) / (1000 * (max - min)) + 0.5) * ky) - fy;
                            XYData[i].Y = (int)(20 + (H * Convert.ToSingle(sMax) / (1000 * (max - min)) + 0.5) * ky) - fy;
                            if (XYData[i].X == XYData[i].Y)
                            {
                                XYData[i].Y = XYData[i].Y + 1;
                            }
                            l = DbData[j - 1];
                            sMax = DbData[j - 1];
                        }
                    }

                }
                else
                {
                    if (f == 0)
                    {
                        // Start level of column 0, set only when the view starts there, with the
                        // same zoom and scroll as every other point.
                        XYData[0].X = (int)(20 + (H * Convert.ToSingle(DbData[0]) / (1000 * (max - min)) + 0.5) * ky) - fy;
                    }
                    columns = 1;
                    bool flg = false;
                    for (j = 1; j < DbData.GetLength(0); j++)
                    {
                        float delt = Convert.ToSingle(Math.Abs(DbData[j] - DbData[j - 1]));
                        // The same column walk as the other overload: y is the fraction of the gap
                        // from sample j-1 to sample j, so value runs linearly between them.
                        while (columns <= (float)(j * Dec))
                        {
                            float f1 = DbData[j - 1];
                            float y = (columns - (j - 1) * Dec) / Dec;
                            float value;
                            if (DbData[j] > DbData[j - 1])
                            {
                                value = f1 + delt * y;
                            }
                            else
                            {
                                value = f1 - delt * y;
                            }
                            // Only columns f to f + numpts - 1 are stored; earlier columns are
                            // walked but skipped.
                            if (columns - f >= 0 && columns - f < numpts)
                            {
                                if (columns - 1 - f >= 0)
                                {
                                    XYData[columns - 1 - f].Y = (int)(20 + (H * value / (1000 * (max - min)) + 0.5) * ky) - fy;
                                    XYData[columns - f].X = XYData[columns - 1 - f].Y;
                                    if (XYData[columns - 1 - f].X == XYData[columns - 1 - f].Y)
                                    {
                                        XYData[columns - 1 - f].Y = XYData[columns - 1 - f].Y + 1;
                                    }
                                }
                                else
                                {
                                    XYData[columns - f].X = (int)(20 + (H * value / (1000 * (max - min)) + 0.5) * ky) - fy;
                                }
                            }
                            columns = columns + 1;
                            if (columns - f >= XYData.GetLength(0))
                            {
                                flg = true;
                                break;
                            }
                        }
                        if (flg == true)
                        {
                            break;
                        }
                    }

                    // After an early stop, j is the sample being interpolated towards, so its
                    // level ends the last column. If the loop ran out of samples, the final sample
                    // is used.
                    if (j < DbData.GetLength(0))
                    {
                        XYData[XYData.GetLength(0) - 1].Y = (int)(20 + (H * Convert.ToSingle(DbData[j]) / (1000 * (max - min)) + 0.5) * ky) - fy;
                    }
                    else
                    {
                        XYData[XYData.GetLength(0) - 1].Y = (int)(20 + (H * Convert.ToSingle(DbData[DbData.Length - 1]) / (1000 * (max - min)) + 0.5) * ky) - fy;
                    }
                    if (XYData[XYData.GetLength(0) - 1].X == XYData[XYData.GetLength(0) - 1].Y)
                    {
                        XYData[XYData.GetLength(0) - 1].Y = XYData[XYData.GetLength(0) - 1].Y + 1;
                    }
                }
            }
        }

 #region Параметры
        public void OpenParamsWindow()
        {
        }

        private void listViewInfo_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
        {
            OpenParamsWindow();
        }

        private void radioButtonReper_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {

        }
  
        private void listViewInfo_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            OpenParamsWindow();
        }

        /// <summary>
        /// FormClosing handler for a Params dialog; sender is cast to Params, so any other sender
        /// throws InvalidCastException. When GetButtonPressed returns 1, the dialog's wavelength,
        /// range, pulse, averaging time and n replace the shown ones, and its fields overwrite this
        /// trace's header values. Any other result leaves everything as it was.
        /// </summary>
        public void Params_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            Params p = (Params)sender;
            if (p.GetButtonPressed() == 1)
            {
                // A value is removed only when the row holds exactly its label and one value, so
                // the new value always lands in the second, visible column.
                if (Range.SubItems.Count == 2)
                {
                    Range.SubItems.RemoveAt(1);
                }
                if (WaveLength.SubItems.Count == 2)
                {
                    WaveLength.SubItems.RemoveAt(1);
                }
                if (TAverage.SubItems.Count == 2)
                {
                    TAverage.SubItems.RemoveAt(1);
                }
                if (Pulse.SubItems.Count == 2)
                {
                    Pulse.SubItems.RemoveAt(1);
                }
                if (n.SubItems.Count == 2)
                {
                    n.SubItems.RemoveAt(1);
                }
                WaveLength.SubItems.Add(p.GetWave());
                Range.SubItems.Add(p.GetRange());
                Pulse.SubItems.Add(p.GetPulse());
                TAverage.SubItems.Add(p.GetAverageT());
                n.SubItems.Add(p.GetGI());
                // Empty text boxes keep the current identifiers, so the dialog cannot clear them;
                // the same holds for FID, OL, TL, OP and CMT below.
                if (p.GetTBCable() != "")
                {
                    CID = p.GetTBCable();

                }
                Debug.WriteLine("CID" + CID);
                if (p.GetTBVolokno() != "")
                {
                    FID = p.GetTBVolokno();
                }
                if (p.GetTBBeginLine() != "")
                {
                    OL = p.GetTBBeginLine();
                }
                if (p.GetTBEndLine() != "")
                {
                    TL = p.GetTBEndLine();
                }
                if (p.GetTBOperator() != "")
                {
                    OP = p.GetTBOperator();
                }
                if (p.GetTBComment() != "")
                {
                    CMT = p.GetTBComment();
                }
                // Combo indexes 0 to 3 map to fibre type codes 651, 652, 653 and 655; any other
                // index keeps the previous FT.
                if (p.GetCBVoloknoType() == 0)
                {
                    FT = 651;
                }
                if (p.GetCBVoloknoType() == 1)
                {
                    FT = 652;
                }
                if (p.GetCBVoloknoType() == 2)
                {
                    FT = 653;
                }
                if (p.GetCBVoloknoType() == 3)
                {
                    FT = 655;
                }
                // The same pattern sets CDF to BC, RC or OT and TT to ST, RT or DT; an index
                // outside 0 to 2 leaves the field unchanged.
                if (p.GetCBIf() == 0)
                {
                    CDF = "BC";
                }
                if (p.GetCBIf() == 1)
                {
                    CDF = "RC";
                }
                if (p.GetCBIf() == 2)
                {
                    CDF = "OT";
                }
                if (p.GetCBOtdrType() == 0)
                {
                    TT = "ST";
                }
                if (p.GetCBOtdrType() == 1)
                {
                    TT = "RT";
                }
                if (p.GetCBOtdrType() == 2)
                {
                    TT = "DT";
                }
                decimal v;                          // in the units OpenParamsWindow shows; an empty box keeps the value
                // Text 1.4682 becomes GI = 146820, which FillData shows back as n = 1.4682; LT, RT
                // and ET are kept in thousandths and BC in tenths. decimal.TryParse follows the
                // current culture's decimal separator. A scaled value outside the target type
                // makes the explicit decimal conversion throw OverflowException: 70 for LT gives
                // 70000, above 65535.
                if (decimal.TryParse(p.GetGI(), out v)) GI = (int)Math.Round(v * 100000);
                if (decimal.TryParse(p.GetSetLT, out v)) LT = (ushort)Math.Round(v * 1000);
                if (decimal.TryParse(p.GetSetRT, out v)) RT = (ushort)Math.Round(v * 1000);
                if (decimal.TryParse(p.GetSetET, out v)) ET = (ushort)Math.Round(v * 1000);
                if (decimal.TryParse(p.GetSetBC, out v)) BC = (short)Math.Round(v * 10);
                // Otherwise NWL and the three indexes keep their earlier values.
                if (InfoMeasure)
                {
                    NWL = p.GetWaveIndex();
                    rangeIndex = p.GetRangeIndex();
                    pulseIndex = (byte)p.GetI();
                    tAverageIndex = p.GetAvTIndex();
                }
                Debug.WriteLine("Окно закрыто: YES");
            }
            else
            {
                Debug.WriteLine("Окно закрыто: NO");
            }
        }
#endregion

        /// <summary>
        /// Writes the header values into the second column of the parameter rows, converting units
        /// on the way, then sets pshow and copies the shown date into DateText. Each call appends a
        /// sub-item to each row, so a second call adds values the two columns never show and leaves
        /// the first ones on screen.
        /// </summary>
        public void FillData()
        {
            // Scale of GI: n is shown as GI / 100000.
            double Delitel = 100000;

            decimal wv;
            // DTS is read as seconds since the Unix epoch in UTC.
            DateTime a_dt_ResultTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

            decimal gid;
            decimal decS;
            DateTime leadTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            leadTime = a_dt_ResultTime;
            wv = 0;
            WaveLength.SubItems.Add(Convert.ToString(NW) + " нм");

            Device.SubItems.Add(SN);

            // Pulse width is kept in nanoseconds: 2500 shows as 2.5 мкс and 800 as 800 нс.
            if (PWU >= 1000)
            {
                wv = (decimal)(PWU / (double)1000);
                Pulse.SubItems.Add(Convert.ToString(wv) + " мкс");
            }
            else
            {
                Pulse.SubItems.Add(Convert.ToString(PWU) + " нс");
            }

            // A zero averaging time or count is shown as ---.
            if (AT != 0)
            {
                TAverage.SubItems.Add(Convert.ToString(AT) + " c");
            }
            else
            {
                TAverage.SubItems.Add("---");
            }


            if (NAV != 0)
            {
                NAverage.SubItems.Add(Convert.ToString(NAV));
            }
            else
            {
                NAverage.SubItems.Add("---");
            }
            // Adding the seconds to the UTC epoch and calling ToLocalTime gives the local clock
            // time of the measurement; the shown strings follow the current culture's date and
            // time formats.
            leadTime = leadTime.AddSeconds(DTS);
            leadTime = leadTime.ToLocalTime();

            Debug.WriteLine("Date= " + Convert.ToString(leadTime.Year) + "/" + Convert.ToString(leadTime.Month) + "/" + Convert.ToString(leadTime.Day));
            Debug.WriteLine("time= " + Convert.ToString(leadTime.Hour) + "/" + Convert.ToString(leadTime.Minute) + "/" + Convert.ToString(leadTime.Second));
            Data.SubItems.Add(leadTime.ToShortDateString() + " / " + leadTime.ToShortTimeString());
            gid = (decimal)(GI);
            
            // Range in metres is AR * 0.00001 * Module1.cpn / GI, rounded to one decimal. A GI of
            // 0 makes the decimal division throw DivideByZeroException.
            wv = (decimal)(AR * 0.00001 * Module1.cpn) / (gid);
            wv = Decimal.Round(wv, 1);
            Range.SubItems.Add(Convert.ToString(wv) + " м");
            MainModule.SubItems.Add(MFID);
            MainModuleSerialNumber.SubItems.Add(OTDR);
            Module.SubItems.Add(OMID);
            // A serial number of exactly one space is shown as ---; any other value, empty
            // included, is shown as it is.
            if (string.Equals(OMSN, " ", StringComparison.InvariantCulture) == true)
            {
                ModuleSerialNumber.SubItems.Add("---");
            }
            else
            {
                ModuleSerialNumber.SubItems.Add(OMSN);
            }
            decS = (decimal)(Delitel);
            // GI / 100000 to five decimals: GI = 146820 gives n = 1.4682.
            wv = Decimal.Round((decimal)(GI) / decS, 5);
            n.SubItems.Add(Convert.ToString(wv));
            pshow = true;
            // DateText takes the text just added to the date row, as it appears on screen.
            DateText = Data.SubItems[1].Text;
        }

        /// <summary>
        /// The radio button is alone in its panel, so a click can check it but never clear it;
        /// clearing goes through this setter.
        /// </summary>
        public bool GetSetRadioButtonChecked
        {
            get
            {
                return this.radioButtonReper.Checked;
            }
            set
            {
                this.radioButtonReper.Checked = value;
            }
        }
        /// <summary>
        /// checkBoxVisible is also a public field, so callers can reach the same state either way.
        /// </summary>
        public bool GetSetCheckBoxChecked
        {
            get
            {
                return this.checkBoxVisible.Checked;
            }
            set
            {
                this.checkBoxVisible.Checked = value;
            }
        }
        

        public ushort GetSetMaxValue_dB
        {
            get
            {
                return MaxValue_dB;
            }
            set
            {
                MaxValue_dB = value;
            }
        }

        public ushort GetSetMinValue_dB
        {
            get
            {
                return MinValue_dB;
            }
            set
            {
                MinValue_dB = value;
            }
        }
        
        /// <summary>
        /// The colour comes from the strip label, not from P_GraphColor, which this class never
        /// links to it.
        /// </summary>
        public System.Drawing.Color GetColorGraph()
        {
            return labelColor.BackColor;
        }
        /// <summary>
        /// Copies num events into new arrays, so later changes to the caller's arrays don't reach
        /// this Info. Every input except ec needs at least num entries. ec is copied whole, so it
        /// must not be longer than num, and a shorter ec leaves the remaining EC entries null.
        /// </summary>
        public void SetKeyEvents(short num, int[] ept, short[] aci, short[] el, int[] er, string[] ec, string[] lmt,
                                 int[] ml1,int[] ml2,int[] ml3,int[] ml4,int[] ml5, string[] cmt)
        {
            TNKE = num;
            EPT = new int[num];
            ER = new int[num];
            ML1 = new int[num];
            Array.Copy(ml1, ML1, num);
            ML2 = new int[num];
            Array.Copy(ml2, ML2, num);
            ML3 = new int[num];
            Array.Copy(ml3, ML3, num);
            ML4 = new int[num];
            Array.Copy(ml4, ML4, num);
            ML5 = new int[num];
            Array.Copy(ml5, ML5, num);
            ACI = new short[num];
            EL = new short[num];
            EC = new string[num];
            Array.Copy(ec, EC, ec.Length);
            LMT = new string[num];
            Array.Copy(lmt, LMT, num);
            evCMT = new string[num];
            for (int h = 0; h < num; h++)
            {
                EPT[h] = ept[h];
                ER[h] = er[h];
                ACI[h] = aci[h];
                EL[h] = el[h];
                evCMT[h] = cmt[h];
            }
        }

        /// <summary>
        /// Takes the first j samples of t into fresh DbData and DefData arrays, which discards any
        /// filtering, and sets both point counts TNDP and NPPW to j; t needs at least j entries.
        /// </summary>
        public void SetDbData(ushort[] t, int j)
        {
            if (DbData != null)
            {
                DbData = null;
            }
            if (DefData != null)
            {
                DefData = null;
            }
            DbData = new ushort[j];
            DefData = new ushort[j];
            Array.Copy(t, DbData, j);
            Array.Copy(t, DefData, j);
            TNDP = j;
            NPPW = TNDP;
        }

        /// <summary>
        /// Copies into arrays that already exist, for example from CreateDataMas, so DbData and
        /// DefData must each hold at least j entries. The point counts become j - offset: 4096
        /// copied with offset 96 records 4000, while the arrays keep all 4096 samples.
        /// </summary>
        public void CopyDbData(ushort[] t, int j, int offset)
        {
            Array.Copy(t, DbData, j);
            Array.Copy(t, DefData, j);
            TNDP = j - offset;
            NPPW = TNDP;
        }
        
        /// <summary>
        /// Replaces XYData with t points at (0,0).
        /// </summary>
        public void CreateScreenMas(int t)
        {
            XYData = new Point[t];
        }

        /// <summary>
        /// Allocates zeroed DbData and DefData of t samples each, the buffers CopyDbData fills;
        /// TNDP and NPPW are left unchanged.
        /// </summary>
        public void CreateDataMas(int t)
        {
            DbData = new ushort[t];
            DefData = new ushort[t];
        }
        /// <summary>
        /// AR feeds the range FillData shows, so it is set before that call.
        /// </summary>
        public int P_AR
        {
            get
            {
                return AR;
            }
            set
            {
                AR = value;
            }
        }
        /// <summary>
        /// SetDbData and CopyDbData also write this count.
        /// </summary>
        public int P_TNDP
        {
            get
            {
                return TNDP;
            }
            set
            {
                TNDP = value;
            }
        }
        public short P_NFSF
        {
            get
            {
                return NFSF;
            }
            set
            {
                NFSF = value;
            }
        }
        /// <summary>
        /// FillData shows zero as ---.
        /// </summary>
        public int P_NAV
        {
            get
            {
                return NAV;
            }
            set
            {
                NAV = value;
            }
        }
        /// <summary>
        /// Held in tenths when it comes from the dialog: text 1.5 gives 15.
        /// </summary>
        public short P_BC
        {
            get
            {
                return BC;
            }
            set
            {
                BC = value;
            }
        }
        /// <summary>
        /// FillData divides by this for the range, so it must be non-zero by then.
        /// </summary>
        public int P_GI
        {
            get
            {
                return GI;
            }
            set
            {
                GI = value;
            }
        }
        public int P_DS
        {
            get
            {
                return DS;
            }
            set
            {
                DS = value;
            }
        }
        /// <summary>
        /// Seconds as FillData shows them; zero shows as ---.
        /// </summary>
        public ushort P_AT
        {
            get
            {
                return AT;
            }
            set
            {
                AT = value;
            }
        }
        /// <summary>
        /// Nanoseconds; FillData switches to microseconds from 1000 up.
        /// </summary>
        public short P_PWU
        {
            get
            {
                return PWU;
            }
            set
            {
                PWU = value;
            }
        }
        public int P_AOD
        {
            get
            {
                return AOD;
            }
            set
            {
                AOD = value;
            }
        }
        public int P_AO
        {
            get
            {
                return AO;
            }
            set
            {
                AO = value;
            }
        }
        public short P_AW
        {
            get
            {
                return AW;
            }
            set
            {
                AW = value;
            }
        }
        /// <summary>
        /// Seconds since the Unix epoch in UTC, as FillData converts it.
        /// </summary>
        public uint P_DTS
        {
            get
            {
                return DTS;
            }
            set
            {
                DTS = value;
            }
        }
        /// <summary>
        /// The dialog writes only 651, 652, 653 or 655 here.
        /// </summary>
        public short P_FT
        {
            get
            {
                return FT;
            }
            set
            {
                FT = value;
            }
        }
        public short P_NW
        {
            get
            {
                return NW;
            }
            set
            {
                NW = value;
            }
        }
        /// <summary>
        /// The dialog writes ST, RT or DT here.
        /// </summary>
        public string P_TT
        {
            get
            {
                return TT;
            }
            set
            {
                TT = value;
            }
        }
        public string P_UD
        {
            get
            {
                return UD;
            }
            set
            {
                UD = value;
            }
        }
        /// <summary>
        /// Non-empty dialog text replaces this value, as it does for FID, OL, TL, OP and CMT.
        /// </summary>
        public string P_CID
        {
            get
            {
                return CID;
            }
            set
            {
                CID = value;
            }
        }
        public string P_FID
        {
            get
            {
                return FID;
            }
            set
            {
                FID = value;
            }
        }
        public string P_OL
        {
            get
            {
                return OL;
            }
            set
            {
                OL = value;
            }
        }
        public string P_TL
        {
            get
            {
                return TL;
            }
            set
            {
                TL = value;
            }
        }
        public string P_CCD
        {
            get
            {
                return CCD;
            }
            set
            {
                CCD = value;
            }
        }
        /// <summary>
        /// The dialog writes BC, RC or OT here.
        /// </summary>
        public string P_CDF
        {
            get
            {
                return CDF;
            }
            set
            {
                CDF = value;
            }
        }
        public string P_OP
        {
            get
            {
                return OP;
            }
            set
            {
                OP = value;
            }
        }
        public string P_CMT
        {
            get
            {
                return CMT;
            }
            set
            {
                CMT = value;
            }
        }
        public string P_SN
        {
            get
            {
                return SN;
            }
            set
            {
                SN = value;
            }
        }
        public string P_MFID
        {
            get
            {
                return MFID;
            }
            set
            {
                MFID = value;
            }
        }
        public string P_OTDR
        {
            get
            {
                return OTDR;
            }
            set
            {
                OTDR = value;
            }
        }
        public string P_OMID
        {
            get
            {
                return OMID;
            }
            set
            {
                OMID = value;
            }
        }
        /// <summary>
        /// FillData shows a value of a single space as ---.
        /// </summary>
        public string P_OMSN
        {
            get
            {
                return OMSN;
            }
            set
            {
                OMSN = value;
            }
        }
        public string P_SR
        {
            get
            {
                return SR;
            }
            set
            {
                SR = value;
            }
        }
        public string P_OT
        {
            get
            {
                return OT;
            }
            set
            {
                OT = value;
            }
        }
        /// <summary>
        /// Backs SafeFileName, separate from the name shown in the list's first row; setting it
        /// does not change that row.
        /// </summary>
        public string P_FileName
        {
            get
            {
                return SafeFileName;
            }
            set
            {
                SafeFileName = value;
            }
        }
        /// <summary>
        /// FillData overwrites this with the shown date text.
        /// </summary>
        public string P_DateText
        {
            get
            {
                return DateText;
            }
            set
            {
                DateText = value;
            }
        }
        public string P_FullFileName
        {
            get
            {
                return FullFileName;
            }
            set
            {
                FullFileName = value;
            }
        }
        public ushort P_MBN
        {
            get
            {
                return MBN;
            }
            set
            {
                MBN = value;
            }
        }
        public int P_MBS
        {
            get
            {
                return MBS;
            }
            set
            {
                MBS = value;
            }
        }
        public int P_UO
        {
            get
            {
                return UO;
            }
            set
            {
                UO = value;
            }
        }
        public int P_UOD
        {
            get
            {
                return UOD;
            }
            set
            {
                UOD = value;
            }
        }
        public short P_TPW
        {
            get
            {
                return TPW;
            }
            set
            {
                TPW = value;
            }
        }
        /// <summary>
        /// SetDbData and CopyDbData keep this equal to TNDP.
        /// </summary>
        public int P_NPPW
        {
            get
            {
                return NPPW;
            }
            set
            {
                NPPW = value;
            }
        }
        public int P_ARD
        {
            get
            {
                return ARD;
            }
            set
            {
                ARD = value;
            }
        }
        public int P_FPO
        {
            get
            {
                return FPO;
            }
            set
            {
                FPO = value;
            }
        }
        public ushort P_NF
        {
            get
            {
                return NF;
            }
            set
            {
                NF = value;
            }
        }
        public ushort P_PO
        {
            get
            {
                return PO;
            }
            set
            {
                PO = value;
            }
        }
        /// <summary>
        /// Thousandths of the dialog value, like RT and ET.
        /// </summary>
        public ushort P_LT
        {
            get
            {
                return LT;
            }
            set
            {
                LT = value;
            }
        }
        public ushort P_RT
        {
            get
            {
                return RT;
            }
            set
            {
                RT = value;
            }
        }
        public ushort P_ET
        {
            get
            {
                return ET;
            }
            set
            {
                ET = value;
            }
        }
        public int P_WC1
        {
            get
            {
                return WC1;
            }
            set
            {
                WC1 = value;
            }
        }
        public int P_WC2
        {
            get
            {
                return WC2;
            }
            set
            {
                WC2 = value;
            }
        }
        public int P_WC3
        {
            get
            {
                return WC3;
            }
            set
            {
                WC3 = value;
            }
        }
        public int P_WC4
        {
            get
            {
                return WC4;
            }
            set
            {
                WC4 = value;
            }
        }
        public short P_TSF
        {
            get
            {
                return TSF;
            }
            set
            {
                TSF = value;
            }
        }
        public int P_TPS1
        {
            get
            {
                return TPS1;
            }
            set
            {
                TPS1 = value;
            }
        }
        public short P_SF1
        {
            get
            {
                return SF1;
            }
            set
            {
                SF1 = value;
            }
        }
        
        /// <summary>
        /// Returns the live array, so the caller's changes show in the next SetXYData. A new array
        /// set here leaves DefData as it was, and CancelFilter copies DefData.Length samples into
        /// it, so it must be at least that long.
        /// </summary>
        public ushort[] P_DbData
        {
            get
            {
                return DbData;
            }
            set
            {
                DbData = value;
            }
        }
        
        public string P_SaveDirectory
        {
            get
            {
                return SaveDirectory;
            }
            set
            {
                SaveDirectory = value;
            }
        }
        /// <summary>
        /// FillData sets this to true.
        /// </summary>
        public bool P_Show
        {
            get
            {
                return pshow;
            }
            set
            {
                pshow = value;
            }
        }
        
          
		/// <summary>
		/// Only stored; the colour strip and GetColorGraph do not use it.
		/// </summary>
		public Color P_GraphColor
		{
			get 
			{
				return GraphColor;
			}
			set 
			{
				GraphColor = value;
			}
		}
		
      	/// <summary>
      	/// Changes InfoMeasure only; MeasureInfo, the list colour and the buffers made in the
      	/// constructor stay as they were.
      	/// </summary>
      	public bool P_InfoMeasure
       	{
       		get
       		{
       			return InfoMeasure;
       		}
       		set
       		{
       			InfoMeasure = value;
       		}
       	}
       	
       	//
 		// P_EPT
 		//
        public int[] P_EPT
        {
            get
            {
                return EPT;
            }
            set
            {
                EPT = value;
            }
        }
        //
        //P_ER
        //
        public int[] P_ER
        {
            get
            {
                return ER;
            }
            set
            {
                ER = value;
            }
        }
        //
        //P_ACI
        //
        public short[] P_ACI
        {
            get
            {
                return ACI;
            }
            set
            {
                ACI = value;
            }
        }
        
		//
        // P_EL
		//
        public short[] P_EL
        {
            get
            {
                return EL;
            }
            set
            {
                EL = value;
            }
        }
        //
        //P_TNKE
        //
        public short P_TNKE
        {
            get
            {
                return TNKE;
            }
            set
            {
                TNKE = value;
            }
        }
        /// <summary>
        /// Set from the dialog's wavelength index while InfoMeasure is true.
        /// </summary>
        public ushort P_NWL
        {
            get
            {
                return NWL;
            }
            set
            {
                NWL = value;
            }
        }
        //
        // P_evCMT
		//
        public string[] P_evCMT
        {
            get
            {
                return evCMT;
            }
            set
            {
                evCMT = value;
            }
        }
        //
        // P_EC
        //
        public string[] P_EC
        {
            get
            {
                return EC;
            }
            set
            {
                EC = value;
            }
        }
       
        /// <summary>
        /// Like the other event array properties, this stores and returns the array itself, so
        /// nothing here keeps its length in step with the other eleven.
        /// </summary>
        public int[] P_ML1
        {
            get
            {
                return ML1;
            }
            set
            {
                ML1 = value;
            }
        }
        
        public int[] P_ML5
        {
            get
            {
                return ML5;
            }
            set
            {
                ML5 = value;
            }
        }
        
        public int[] P_ML4
        {
            get
            {
                return ML4;
            }
            set
            {
                ML4 = value;
            }
        }
        
        public int[] P_ML3
        {
            get
            {
                return ML3;
            }
            set
            {
                ML3 = value;
            }
        }
        
        public int[] P_ML2
        {
            get
            {
                return ML2;
            }
            set
            {
                ML2 = value;
            }
        }
        
        public string[] P_LMT
        {
            get
            {
                return LMT;
            }
            set
            {
                LMT = value;
            }
        }
        
        public int P_EEL
        {
            get
            {
                return EEL;
            }
            set
            {
                EEL = value;
            }
        }
        public int P_ELMP1
        {
            get
            {
                return ELMP1;
            }
            set
            {
                ELMP1 = value;
            }
        }
        public int P_ELMP2
        {
            get
            {
                return ELMP2;
            }
            set
            {
                ELMP2 = value;
            }
        }
        public int P_RLMP1
        {
            get
            {
                return RLMP1;
            }
            set
            {
                RLMP1 = value;
            }
        }
        public int P_RLMP2
        {
            get
            {
                return RLMP2;
            }
            set
            {
                RLMP2 = value;
            }
        }
        public ushort P_ORL
        {
            get
            {
                return ORL;
            }
            set
            {
                ORL = value;
            }
        }
        /// <summary>
        /// rangeIndex, pulseIndex and tAverageIndex are written by the dialog only while
        /// InfoMeasure is true.
        /// </summary>
        public byte P_RaI
        {
        	get
        	{
        		return rangeIndex;
        	}
        	set
        	{
        		rangeIndex = value;
        	}
        }
        public byte P_PuI
        {
        	get
        	{
        		return pulseIndex;
        	}
        	set
        	{
        		pulseIndex = value;
        	}
        }
        public byte P_TAI
        {
        	get
        	{
        		return tAverageIndex;
        	}
        	set
        	{
        		tAverageIndex = value;
        	}
        }
        /// <summary>
        /// Neither Adaptive_filtration nor CancelFilter changes this flag, so it changes only
        /// through this setter.
        /// </summary>
        public bool P_FTRD
        {
        	get
        	{
        		return filtered;
        	}
        	set
        	{
        		filtered = value;
        	}
        }
        /// <summary>
        /// The dialog opens on the current colour, Cancel leaves the colour as it was, and the
        /// dialog is disposed once it closes.
        /// </summary>
        private void labelColor_Click(object sender, System.EventArgs e)
        {
            ColorDialog p = new ColorDialog();

            p.Color = labelColor.BackColor;
            if (p.ShowDialog() == DialogResult.OK)
            {
                labelColor.BackColor = p.Color;
            }
            p.Dispose();
        }

        /// <summary>
        /// Resets all twelve event arrays to one empty slot each, which IncrementEventMas then
        /// grows one entry at a time; TNKE is not changed.
        /// </summary>
        public void SetEventsMas()
        {
            if (EPT != null)
            {
                EPT = null;
            }
            if (ACI != null)
            {
                ACI = null;
            }
            if (EL != null)
            {
                EL = null;
            }
            if (ER != null)
            {
                ER = null;
            }
            if (EC != null)
            {
                EC = null;
            }
            if (LMT != null)
            {
                LMT = null;
            }
            if (ML1 != null)
            {
                ML1 = null;
            }
            if (ML2 != null)
            {
                ML2 = null;
            }
            if (ML3 != null)
            {
                ML3 = null;
            }
            if (ML4 != null)
            {
                ML4 = null;
            }
            if (ML5 != null)
            {
                ML5 = null;
            }
            if (evCMT != null)
            {
                evCMT = null;
            }
            
            ACI = new short[1];
            EL = new short[1];
            ER = new int[1];
            EPT = new int[1];
            EC = new string[1];
            LMT = new string[1];
            evCMT = new string[1];
            ML1 = new int[1];
            ML2 = new int[1];
            ML3 = new int[1];
            ML4 = new int[1];
            ML5 = new int[1];
        }
        /// <summary>
        /// Adds one slot to each of the twelve arrays, and Array.Resize keeps the existing entries.
        /// The arrays must exist first, from SetEventsMas or SetKeyEvents, since reading Length of
        /// a null array throws.
        /// </summary>
        public void IncrementEventMas()
        {
                Array.Resize(ref ACI, ACI.Length + 1);
                Array.Resize(ref EL, EL.Length + 1);
                Array.Resize(ref ER, ER.Length + 1);
                Array.Resize(ref EPT, EPT.Length + 1);
                Array.Resize(ref EC, EC.Length + 1);
                Array.Resize(ref LMT, LMT.Length + 1);
                Array.Resize(ref ML1, ML1.Length + 1);
                Array.Resize(ref ML2, ML2.Length + 1);
                Array.Resize(ref ML3, ML3.Length + 1);
                Array.Resize(ref ML4, ML4.Length + 1);
                Array.Resize(ref ML5, ML5.Length + 1);
                Array.Resize(ref evCMT, evCMT.Length + 1);
        }
        //
        // dB of the sample under the column col of the whole scaled graph
        //
        public float GetdBInArray(int col)
        {
            // col / Dec is rounded, halves to even, then clamped to the last and first sample.
            // With Dec = 0.25, column 10 reads sample 40, and a sample of 12000 returns 12. An
            // empty DbData still throws, since the clamp leaves index 0.
            int i = (int)Math.Round(col / Dec);
            if (i >= DbData.Length) i = DbData.Length - 1;
            if (i < 0) i = 0;
            return DbData[i] / 1000f;
        }

        //
        // Smooth the samples in place (DefData keeps the original): each sample becomes the mean of a window
        // that widens with the local noise and stops short of a step or a peak, so events keep their places
        //
        public void Adaptive_filtration()
        {
            int n = DbData.Length;
            // Smoothing reads from this copy, so samples already changed in this pass never feed
            // the windows of later ones.
            ushort[] src = (ushort[])DbData.Clone();
            // Prefix sums: sum[k] totals the first k samples, so mean(from, to) averages samples
            // from to to - 1 in constant time. long leaves room that an int total of many large
            // samples could exceed.
            long[] sum = new long[n + 1];
            for (int i = 0; i < n; i++) sum[i + 1] = sum[i] + src[i];
            Func<int, int, double> mean = (from, to) => (double)(sum[to] - sum[from]) / (to - from);

            // Scratch for up to 32 neighbour steps: the window from i - 16 to i + 16 holds at most
            // 33 samples.
            int[] d = new int[33];
            for (int i = 0; i < n; i++)
            {
                // local noise from the median step between neighbours within 16 samples
                int from = Math.Max(0, i - 16), to = Math.Min(n - 1, i + 16), m = 0;
                for (int j = from; j < to; j++) d[m++] = Math.Abs(src[j + 1] - src[j]);
                // Only a one-sample trace has no steps, and that sample is left as it is.
                if (m == 0) continue;
                Array.Sort(d, 0, m);
                // sigma is 1.05 times the median step, at least 1; a median step of 100 (0.1 dB)
                // gives sigma = 105.
                double sigma = Math.Max(1.0, 1.05 * d[m / 2]);

                // The half-width may grow to sigma / 5, capped at 32: sigma = 105 allows up to 21
                // samples each side, and any sigma below 5 allows none. The window never passes
                // either end, so the first and last samples keep their values.
                int w = 0, wMax = (int)Math.Min(32, sigma / 5);
                while (w < wMax && i - w - 1 >= 0 && i + w + 1 < n)
                {
                    int nw = w + 1;
                    double left = mean(i - nw, i), right = mean(i + 1, i + nw + 1);
                    // Widening stops at a step, when the means of the nw samples on each side
                    // differ by more than 3 * sigma * sqrt(2 / nw): about 4.24 sigma for nw = 1
                    // and 1.5 sigma for nw = 8. It also stops at a peak, when the sample lies more
                    // than 4 sigma from the average of those two means.
                    if (Math.Abs(left - right) > 3 * sigma * Math.Sqrt(2.0 / nw) ||
                        Math.Abs(src[i] - (left + right) / 2) > 4 * sigma) break;
                    w = nw;
                }
                // Mean of the 2w + 1 samples centred on i; w = 0 keeps the original value.
                DbData[i] = (ushort)Math.Round(mean(i - w, i + w + 1));
            }
        }

        /// <summary>
        /// Restores DbData from DefData; DbData must be at least as long, which SetDbData and
        /// CreateDataMas ensure by making the two equal.
        /// </summary>
        public void CancelFilter()
        {
        	Array.Copy(DefData, DbData, DefData.Length);
        }
        
        /// <summary>
        /// base.Dispose sits in finally, so the control's own cleanup runs even if the trace call
        /// throws; the finalizer path, with disposing false, skips the trace.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.TraceDisposal();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }
}
