/*
 * Shows up to nine opened OTDR traces plus one measurement in an MDI child window, draws them
 * zoomed and scrolled in a double-buffered graph, and works out cursor results (2P loss, 5P event
 * loss, REF, ORL, LSA attenuation) for the status bar. Each slot 0 to 9 owns an Info object and a
 * tab panel with a parameter list, a mini map and a close page; curOTDR picks the slot whose
 * scales, cursors and event table are shown. Screen columns map to samples as column = sample ×
 * GetSetDec + 30 − firstX, and kosX, kosY, firstX and firstY are shared by the graph, the maps,
 * the scroll bars and the keys. RedrawGraph recomputes each loaded trace's screen data and draws
 * traces, axes and events into the buffer through DrawToBuffer; the paint handler renders that
 * buffer and adds cursors and the probe box with DrawToBuffer2. Mouse, wheel, key and map handlers
 * change cursors or view offsets and then call RedrawGraph and RedrawMaps, and an add mode edits
 * the event table through the 5P cursors.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.IO.Compression;
using System.Drawing.Printing;
using System.Diagnostics;
using System.Resources;
using System.Reflection;
using System.Linq;
namespace VisaViewer
{
    /// <summary>
    /// CLASS               ChildWindow
    /// DESCRIPTION         The window of opened OTDR-traces or measure. On each ChildWindow-object are drawn
    ///                     the Graph of OTDR-traces and other control's elements. One ChildWindow-object can hold up to 
    ///                     N_OTDRMAX opened OTDR-traces plus one result measure object.
    /// </summary>
    public partial class ChildWindow : Form
    {
        #region _Variables_

        /// <summary>
        /// Slots 0 to N_OTDRMAX − 1 hold opened traces and slot N_OTDRMAX holds the measurement, so
        /// every per-slot array in the window is sized N_OTDRMAX + 1, ten entries.
        /// </summary>
        private const int N_OTDRMAX = 9;        // index of measure object, max amount of opened OTDR-traces
        /// <summary>
        /// ScaleY never lets kosY pass this value: a zoom-in that would pass it clamps kosY to
        /// exactly 32 and sets YReachMax, and ScaleGraph refuses rectangles that need more.
        /// </summary>
        private const int N_HEIGHTMAX = 32;     // max scale for Y axis
        /// <summary>
        /// Together with N_ADDFORY this gives the plot height GraphP.Height − 50; a 300-pixel panel
        /// leaves 250 pixels for the traces, starting at row 20.
        /// </summary>
        private const int N_ADDFORYMAX = 20;    // top offset of Graph
        /// <summary>
        /// The bottom band holds the event icons, drawn at GraphP.Height − N_ADDFORY, and the
        /// distance axis labels written by DrawXAxis.
        /// </summary>
        private const int N_ADDFORY = 30;       // bottom offset of Graph

        /// <summary>
        /// The mask of probe signals in Hz.
        /// </summary>
        int[] freq= { 480000000, 240000000, 120000000, 80000000, 40000000, 20000000, 10000000, 5000000, 2500000 };

        static byte counter=0;

        /// <summary>
        /// Values 0 to 4 select 2P, 5P, REF, ORL and LSA, matching the names table in SetRegim; the
        /// mouse and drawing code treat 1 (five cursors) apart from the other four, which use
        /// cursors A and B.
        /// </summary>
        private byte regim;                 // current regim - 1P or 2P or 5P or LSA
        private float curAdb, curBdb;        // curent sample value in dB in cursor A or B
        /// <summary>
        /// Each is set to firstX plus the screen column when the matching 5P cursor moves, which is
        /// the column in zoomed but unscrolled pixels.
        /// </summary>
        private int curM, curLL, curLR, curRL, curRR; // number of current sample in Mainer in Left Left, Left Right, Right Left, Right Right
        private int iX1, iX2;               // position X for cursors A and B
        /// <summary>
        /// Kept in sample units: the GetSetCursorA setter divides the unscrolled column by
        /// GetSetDec, so the cursor stays on the same sample when the view scrolls or zooms.
        /// </summary>
        private float X1;                   // value X for cursor A
        public float X2;                   // value X for cursor B
        private float Xm;                   // value X for Main cursor in 5P
        /// <summary>
        /// Like X1 and X2, Xm to Xrr keep sample units and are turned back into screen columns by
        /// the GetSetCursor properties.
        /// </summary>
        private float Xll;                  // value X for cursor Left Left
        private float Xlr;                  // value X for cursor Left Right
        private float Xrl;                  // value X for cursor Right Left
        private float Xrr;                   // value X for cursor Right Right
        /// <summary>
        /// maxGraphicsReach is set when GetFreeInfoIdx finds no free file slot; freeMeasureSpace
        /// turns false when ConnectionLost has nowhere to move the measurement.
        /// </summary>
        private bool maxGraphicsReach, freeMeasureSpace;                 // maximum number of OTDR-traces achieved; free space for measure
        /// <summary>
        /// Slope and intercept of the lsa1 fits over unscrolled columns; DrawToBuffer2 draws −a·x −
        /// b on the same vertical scale as the raw samples divided by 1000, so each fit lies over
        /// the trace. a1, b1 serve both the LSA mode and the left pair of 5P.
        /// </summary>
        public float a1, b1,                // lsa1 params for Left point
                     a2, b2;                // lsa2 params for Right point        
        public bool drawLSAline;                 // TRUE - draw LSA line in 2P
        /// <summary>
        /// Indexed by slot and filled once by the static constructor; being static, all windows
        /// share the same defaults.
        /// </summary>
        private static Color[] gColorArray;      // colors for Graphs
        private Color BackGraphColor;
        private bool Grid;                 // On or OFF grid on Graph
        private bool mapDown;               // TRUE while mouse is pressed on Map

        /// <summary>
        /// One span per slot, set through SetDbMinMax; the traces and the dB axis are drawn on the
        /// current slot's span DbMax − DbMin, which must be positive for the axis to be drawn.
        /// </summary>
        private float[] DbMax;            // max value in dB for Graph
        private float[] DbMin;            // min value in dB for Graph
        private static float Common_dBMin = 0;  // Min and Max dB for ALL Graphs on ChildWindow
        private static float Common_dbMax = 50; 

        /// <summary>
        /// Updated by GraphPanel_MouseMove; DrawToBuffer2 draws the red probe line and its info box
        /// at this point while TempCursorVisible is true.
        /// </summary>
        private int TempCursorX, TempCursorY;   // vertical probe cursor coordinates (mouse position)
        private bool TempCursorVisible;         // Visible probe cursor TRUE or FALSE
        /// <summary>
        /// kosX runs from 1 up to about the sample count divided by 10, kosY from 1 up to
        /// N_HEIGHTMAX; at 1 the whole trace fits that axis and its scroll bar is hidden.
        /// </summary>
        public float kosX, kosY;               // current scales for X and Y axes
        /// <summary>
        /// Set to the scroll maximum divided by the offset after each change of firstX or firstY,
        /// and to 0 when the offset is 0.
        /// </summary>
        private float kfX, kfY;                // ratio of scrollbar maximum to current offset
        /// <summary>
        /// Offsets of the visible corner in zoomed pixels; after each scaling or scrolling step
        /// firstX equals hScrollBar1.Value and firstY equals vScrollBar1.Value.
        /// </summary>
        private int firstY, firstX;            // relative coordinate of left corner of the Graph
        /// <summary>
        /// Set when a zoom-in request was clamped, reported through P_XReachMax and P_YReachMax,
        /// and cleared by the next zoom-out or by CancelScale.
        /// </summary>
        private bool XReachMax, YReachMax;     // XReachMax==TRUE if scale X=MAX, YReachMax== TRUE if scale Y=MAX;
        /// <summary>
        /// XYMouse1 is the press point and XYMouse2 the current or release point; ScaleGraph takes
        /// the new width from their X values and the new height from their Y values.
        /// </summary>
        private Point XYMouse1, XYMouse2;      // rectange params for Scale - Y axis from XYMouse1.X to XYMouse2.X, X axis from XYMouse1.Y to XYMouse2.Y
        /// <summary>
        /// Static, so shared by every ChildWindow; GraphP_MouseDown sets it and GraphP_MouseUp
        /// clears it, which also lets GraphPanel_MouseMove tell that a button is held.
        /// </summary>
        public static bool DrawRectScale;      // TRUE - draw Rect for scale
        /// <summary>
        /// While true, each move of a 5P cursor rewrites the event at addEventIndex; only
        /// SetEventControlsVisibility sets or clears it.
        /// </summary>
        private bool addMode;                  // TRUE if we are in Add Event Mode
        private bool cursorsNeedSet;           // After exit of Add Event mode if cursorsNeedSet is TRUE then we need to set Cursors A and B
        private byte lastRegim;                // this saves previous regim - in add event mode the regim = 1P
        private int addEventIndex;             // index of event in EventTable by which we working now
        /// <summary>
        /// Static, so switching scale mode through GetSetScaleChecked affects every ChildWindow at
        /// once.
        /// </summary>
        private static bool ScaleChecked;      // TRUE - programm in mode Scale
        public bool CurrentCursor;           // TRUE - Cursor A is current                
        /// <summary>
        /// Counts KeyDown repeats since the last KeyUp; ChWKeyPress grows the arrow step from 1 to
        /// 5 to 10 pixels as it rises.
        /// </summary>
        private int pressCounter;            // counter of repeated key presses
        private static byte idx_measure;       // index of Measure-Window
        /// <summary>
        /// Chosen in GraphP_MouseDown through SelectCursor and read by GraphPanel_MouseMove to
        /// decide which 5P cursor a drag moves.
        /// </summary>
        public byte Current5Cursor;          // 0 - Main, 1 - Left Left, 2 - Left Right, 3 - Right Left, 4 - Right Rigth
        private bool showTable;              // Show Event Table TRUE or FALSE
        private string SaveDirectory;        // default directory for Save File dialog
        private string OpenDirectory;        // default directory for Open File dialog
        /// <summary>
        /// The S_ values are read by GetSettings from the settings record in the startup folder and
        /// written back by SetSettings; S_WL is not part of that record.
        /// </summary>
        private byte S_WL;                   // current wavelength for OTDR
        private byte S_Range;                // current range for OTDR
        private byte S_PWU;                  // current pulse for OTDR
        private byte S_AT;                   // current Average Time for OTDR
        private int S_GI;                    // current refraction index for OTDR
        private ushort S_LT;                 // current Loss Threshold for OTDR
        private ushort S_RT;                 // current Reflection Threshold for OTDR
        private ushort S_ET;                 // current End-threshold for OTDR
        private short  S_BC;                 // current backscater coefitient for OTDR
        private bool phscr,                  // if TRUE than scrollbar.Value!=hScrollBar1.Value (Scrollbar moved by code not by the mouse)
                    pres;
        /// <summary>
        /// Holds traces, axes and events; GraphPanel_Paint renders it and then draws the cursors on
        /// top, so moving a cursor needs no redraw of the traces.
        /// </summary>
        private BufferedGraphics buff;       // This buffer where we draw graph at start
        /// <summary>
        /// Taken from BufferedGraphicsManager.Current; RedrawGraph(true) disposes buff and
        /// allocates a new one from it when the panel size changes.
        /// </summary>
        private BufferedGraphicsContext context; //This class can make many buffers
        private bool GridLocal;              // local var for Grid
        /// <summary>
        /// 0 to N_OTDRMAX; most methods read info[curOTDR] with no null check, so a loaded trace
        /// must occupy this slot before they run.
        /// </summary>
        private int curOTDR;                 // index of current OTDR-trace
        private bool cOTDRFiltered;          // TRUE - current OTDR-trace is filtered
        public bool wasMeasured;             // TRUE - measure object has data
        private Params pWnd;                 // window of trace parameters
        /// <summary>
        /// All per-slot control arrays below are filled together by InfoWndInitialize and moved
        /// together by ConnectionLost.
        /// </summary>
        private TabControl[] InfoWnd;      // TabContorl for eacn ChildWindow object
        private ListView[] InfoList;

        private TabPage[] tabInfo;
        private TabPage[] tabMap;
        private TabPage[] tabExit;
        private ListView[] listViewInfo;
        private ColumnHeader[] columnHeader1;
        private ColumnHeader[] columnHeader2;
        private RadioButton[] radioButtonReper;
        public CheckBox[] checkBoxVisible;
        private Label[] labelColor;
        private SplitContainer[] splitContainerInfo;
        private ListViewItem[] FileName;
        private ListViewItem[] Data;
        private ListViewItem[] Device;
        private ListViewItem[] MainModule;
        private ListViewItem[] Module;
        private ListViewItem[] MainModuleSerialNumber;
        private ListViewItem[] ModuleSerialNumber;
        private ListViewItem[] WaveLength;
        private ListViewItem[] Pulse;
        private ListViewItem[] Range;
        private ListViewItem[] TAverage;
        private ListViewItem[] NAverage;
        private ListViewItem[] n;
        /// <summary>
        /// One mini map per slot, placed on that slot's map tab; its handlers find the slot by
        /// comparing the sender with these entries.
        /// </summary>
        private GraphPanel[] MapPanel;                   // mini Graph - Map
        private GraphPanel GraphP;                      // Big Graph
        private ListViewItem[] eventItems;  // items for first ListView
        Info[] info;                        // Info- object (waveform, infomation)
        public bool MeasureInfo;            // TRUE - first SOR - object - Mesaure
        #endregion

        #region _ChilWindow_

        //\DESRIPTION       Constructor of the ChildWindow. 
        public ChildWindow()
        {
            ResourceManager img;    // resource manager - picture
            ResourceManager str = null; // resource manager - text

            // Any failure during setup, such as a resource string that can't be found, disposes
            // the half-built form in the catch and rethrows to the caller.
            try
            {
                img = new ResourceManager("VisaViewer.img",Assembly.GetExecutingAssembly());
                str = new ResourceManager("VisaViewer.str", Assembly.GetExecutingAssembly());

                #region ~inicialize field'n'param
                // Cursor values are sample indices; 0 puts A and B on column 30, the left edge of
                // the plot.
                X1 = 0; X2 = 0;             // curent intensity of cursor A and B
                iX1 = 30; iX2 = 30;         // curent position X in pixcels
                kosX = 1; kosY = 1;         // current scales for X and Y axes
                firstY = 0; firstX = 0;     // coordinates of left corner of window
                pres = true;
                mapDown = false;
                XReachMax = false;
                YReachMax = false;
                CurrentCursor = true;
                pressCounter = 0;
                maxGraphicsReach = false;
                freeMeasureSpace = true;
                wasMeasured = false;
                showTable = false;                  // Event table is not visible
                // Ten entries each: slots 0 to 8 for files and slot 9 for the measurement; entries
                // stay null until a trace is created there.
                DbMax = new float[N_OTDRMAX + 1];   
                DbMin = new float[N_OTDRMAX + 1];

                info = new Info[N_OTDRMAX + 1];

                InfoWnd = new TabControl[N_OTDRMAX + 1];
                FileName = new ListViewItem[N_OTDRMAX + 1];
                Data = new ListViewItem[N_OTDRMAX + 1];
                Device = new ListViewItem[N_OTDRMAX + 1];
                MainModule = new ListViewItem[N_OTDRMAX + 1];
                MainModuleSerialNumber = new ListViewItem[N_OTDRMAX + 1];
                Module = new ListViewItem[N_OTDRMAX + 1];
                ModuleSerialNumber = new ListViewItem[N_OTDRMAX + 1];
                WaveLength = new ListViewItem[N_OTDRMAX + 1];
                Pulse = new ListViewItem[N_OTDRMAX + 1];
                Range = new ListViewItem[N_OTDRMAX + 1];
                TAverage = new ListViewItem[N_OTDRMAX + 1];
                NAverage = new ListViewItem[N_OTDRMAX + 1];
                n = new ListViewItem[N_OTDRMAX + 1];
                tabInfo = new TabPage[N_OTDRMAX + 1];
                tabMap = new TabPage[N_OTDRMAX + 1];
                tabExit = new TabPage[N_OTDRMAX + 1];
                splitContainerInfo = new SplitContainer[N_OTDRMAX + 1];
                listViewInfo = new ListView[N_OTDRMAX + 1];
                columnHeader1 = new ColumnHeader[N_OTDRMAX + 1];
                columnHeader2 = new ColumnHeader[N_OTDRMAX + 1];
                radioButtonReper = new RadioButton[N_OTDRMAX + 1];
                checkBoxVisible = new CheckBox[N_OTDRMAX + 1];
                labelColor = new Label[N_OTDRMAX + 1];
                MapPanel = new GraphPanel[N_OTDRMAX + 1];

                #endregion

                // InitializeComponent must run first: InitializeGraphPanel adds GraphP to
                // splitContainer2.Panel2 and sets up toolTip1, and the header texts below go to
                // columns the designer code creates.
                InitializeComponent();  // initialize windows form components
                InitializeGraphPanel(); // initialize Graph
                // Needed before any drawing, since DrawToBuffer, FillEventTable and printing index
                // imageList1 by 0 to 3.
                FillImageList();        // fill ImageList for EventTable
                GridLocal = true;

                // setting strings for EventTable titles
                CEvent.HeaderText = str.GetString("revent");
                // The resource strings replace the designer's header texts, so the table follows
                // the chosen language.
                CEventLoss.HeaderText = str.GetString("reventloss");
                CComment.HeaderText = str.GetString("rcomment");
                CEPT.HeaderText = str.GetString("rdistance");
                CAttCoeff.HeaderText = str.GetString("rattcoef");
                CERef.HeaderText = str.GetString("reventref");

                // if first splitter is too low then set MinimumSize of Window
                if (splitContainer1.Panel1.Width + 60 > 300)
                    MinimumSize = new Size(splitContainer1.Panel1.Width + 60, MinimumSize.Height);
                else MinimumSize = new Size(300, MinimumSize.Height);
            }
            catch
            {   // if error then close Window
                // Disposing before the rethrow releases the controls and the designer container
                // already created.
                Dispose();
                throw;
            }
        }

        //\DESRIPTION           Colors for Graphics
        static ChildWindow()
        {
            // A default color per slot, used for the color label and the trace; slot N_OTDRMAX,
            // the measurement, is black like slot 0.
            gColorArray = new Color[N_OTDRMAX + 1];
            gColorArray[0] = Color.Black;   
            gColorArray[1] = Color.Blue;
            gColorArray[2] = Color.Brown;
            gColorArray[3] = Color.Yellow;
            gColorArray[4] = Color.Green;
            gColorArray[5] = Color.Gray;
            gColorArray[6] = Color.Magenta;
            gColorArray[7] = Color.Cyan;
            gColorArray[8] = Color.Pink;
            gColorArray[N_OTDRMAX] = Color.Black;
        }

        //\DESRIPTION           Get sertain settings from some file
        private void GetSettings()
        {
            short pos;      // position variable for ThreadInputBufferSize
            byte[] byteBuffer;  // buffer of bytes
            short len;          // length variable for string functions
            FileStream winSettings; // FileStream for openning settings file
            Encoding encoding;      // Encoding for convertion bytes to string

            String startupDir;
            String winDir;          // directory of file settings

            encoding = null;
            winSettings=null;
            byteBuffer =null;
   
            // The settings record sits next to the executable and is shared by all windows.
            startupDir = System.Windows.Forms.Application.StartupPath;
            winDir = startupDir + "\\stngs.vws";

            encoding = System.Text.Encoding.Default;

            // With no record present the defaults below are used and written out at once, so the
            // next call finds a record.
            if (File.Exists(winDir))     // if file is exist
            {
                // Record layout, as SetSettings writes it: SaveDirectory and OpenDirectory as
                // zero-terminated strings in Encoding.Default, then S_Range, S_PWU and S_AT one
                // byte each, S_GI in 4 bytes, S_LT, S_RT, S_ET and S_BC in 2 bytes each, 15 bytes
                // after the strings.
                winSettings = new FileStream(winDir, FileMode.Open, FileAccess.Read);

                byteBuffer = new byte[Convert.ToInt32(winSettings.Length)];
            
                winSettings.Read(byteBuffer, 0, Convert.ToInt32(winSettings.Length));    // read the file into bytebuffer
                winSettings.Close();

                len = 0;
                // FindIndex gives the first zero byte at or after len; the string runs from len up
                // to just before it.
                pos = (short)Array.FindIndex<byte>(byteBuffer, len, PredicateFindStringEnd);
                SaveDirectory = encoding.GetString(byteBuffer,len,pos-len); // get string for SaveDirecotry from bytebuffer
                // Skips the terminator: the second string starts one byte after the first one's
                // zero.
                len = (short)(pos + 1);    // set pos and len
                pos = (short)Array.FindIndex<byte>(byteBuffer, len, PredicateFindStringEnd);
                OpenDirectory = encoding.GetString(byteBuffer, len, pos-len); // get string for OpenDirecotry from bytebuffer
                // pos moves past the second terminator onto the first fixed byte.
                pos = (short)(pos+1);

                S_Range = byteBuffer[pos];        // get sRange      ETC
                pos = (short)(pos+1);

                S_PWU = byteBuffer[pos];
                pos = (short)(pos+1);

                S_AT = byteBuffer[pos];
                pos = (short)(pos+1);

                // BitConverter reads in the machine's byte order, the order SetSettings writes
                // with, so a record is read back on the same kind of machine it was written on.
                S_GI = BitConverter.ToInt32(byteBuffer, pos);
                pos = (short)(pos+4);

                S_LT = BitConverter.ToUInt16(byteBuffer, pos);
                pos = (short)(pos + 2);
            
                S_RT = BitConverter.ToUInt16(byteBuffer, pos);
                pos = (short)(pos + 2);
                
                S_ET = BitConverter.ToUInt16(byteBuffer, pos);
                pos = (short)(pos + 2);

                S_BC = BitConverter.ToInt16(byteBuffer, pos);
            }
            else
            {
                SaveDirectory = System.Windows.Forms.Application.StartupPath;
                OpenDirectory = System.Windows.Forms.Application.StartupPath;
                S_Range = 3;
                S_PWU = 2;
                S_AT = 0;
                S_GI = 145600;
                S_LT = 200;
                S_RT = 40000;
                S_ET = 3000;
                S_BC = 800;

                // Writing the defaults creates the record right away.
                SetSettings();
            }
        }

        //\DESRIPTION           Set sertain settings into some file
        private void SetSettings()                      
        {
            byte[] byteBuffer,
                   buffer;
            FileStream winSettings;

            String startupDir;
            String winDir;

            winSettings=null;
            buffer = null;
            byteBuffer = null;
   
            startupDir = System.Windows.Forms.Application.StartupPath;
            winDir = startupDir + "\\stngs.vws";

            // FileMode.Create truncates any earlier record, so the whole layout is rewritten each
            // time.
            winSettings = new FileStream(winDir, FileMode.Create);
  
            // Each directory becomes its bytes plus one zero terminator; StringToByteArray runs
            // again for each use, so the second string's length is recomputed for the resize and
            // for the copy offset.
            byteBuffer = StringToByteArray(SaveDirectory);
            Array.Resize<byte>(ref byteBuffer, byteBuffer.Length+StringToByteArray(OpenDirectory).Length);
            StringToByteArray(OpenDirectory).CopyTo(byteBuffer,byteBuffer.Length-StringToByteArray(OpenDirectory).Length);

            // The 15 fixed bytes are appended and filled by offsets counted back from the end: 15
            // for the three single bytes, 12 for S_GI, 8, 6 and 4 for the thresholds and 2 for
            // S_BC. With 5-byte and 5-byte strings the record is 25 bytes, S_Range at 10 and S_GI
            // at 13 to 16.
            Array.Resize<byte>(ref byteBuffer, byteBuffer.Length + 15);
            buffer = new byte[3];
            buffer[0] = S_Range;
            buffer[1] = S_PWU;
            buffer[2] = S_AT;
            buffer.CopyTo(byteBuffer,byteBuffer.Length-15);

            buffer = BitConverter.GetBytes(S_GI);
            buffer.CopyTo(byteBuffer, byteBuffer.Length - 12);
            buffer = BitConverter.GetBytes(S_LT);
            buffer.CopyTo(byteBuffer, byteBuffer.Length - 8);
            buffer = BitConverter.GetBytes(S_RT);
            buffer.CopyTo(byteBuffer, byteBuffer.Length - 6);
            buffer = BitConverter.GetBytes(S_ET);
            buffer.CopyTo(byteBuffer, byteBuffer.Length - 4);
            buffer = BitConverter.GetBytes(S_BC);
            buffer.CopyTo(byteBuffer, byteBuffer.Length - 2);

            winSettings.Write(byteBuffer, 0, byteBuffer.Length);
            winSettings.Close();
        }

        //\DESRIPTION           Convert STRING to BYTE ARRAY in the encoding that GetSettings reads it with
        private byte[] StringToByteArray(String str)
        {
            byte[] byteBuffer = null;
            // An empty string becomes a space followed by the terminator, so GetSettings reads
            // back a one-character string and FindIndex still finds a zero. str itself must not be
            // null.
            if (str.Length == 0)
            {
                byteBuffer = new byte[2];
                byteBuffer[0] = 32;
                byteBuffer[1] = 0;
            }
            else
                if (str[str.Length - 1] != 0)
                {
                    // The terminator is added here so that GetSettings can find where the string
                    // ends.
                    byteBuffer = Encoding.Default.GetBytes(str + "\0");
                }
                else
                {
                    // A string that already ends in a zero character is encoded as it is, keeping
                    // exactly one terminator.
                    byteBuffer = Encoding.Default.GetBytes(str);
                }
            return byteBuffer;
        }

        //\DESRIPTION           TRUE if byte is end of string
        private static bool PredicateFindStringEnd(byte t)
        {
            // Used as the FindIndex predicate in GetSettings to find a string's zero terminator.
            if (t == 0) return true;
            else return false;
        }

        //\DESRIPTION           Change the language of controls on current window (set by PARAMETR Form change lang)
        public void ChangeLang()
        {
            ResourceManager str = new ResourceManager("VisaViewer.str", Assembly.GetExecutingAssembly());

            // if ChilWindow is Graph window
            for (byte i = 0; i < N_OTDRMAX + 1; i++)
            {
                // Only slots that have a tab panel are relabelled; the value column of each row
                // stays as it is.
                if (InfoWnd[i] != null)
                {
                    FileName[i].SubItems[0].Text = str.GetString("rfile_name");
                    Data[i].SubItems[0].Text = str.GetString("rdate");
                    Device[i].SubItems[0].Text = str.GetString("rsup_name");
                    MainModule[i].SubItems[0].Text = str.GetString("rmainframe_model");
                    MainModuleSerialNumber[i].SubItems[0].Text = str.GetString("rmainframe_sn");
                    Module[i].SubItems[0].Text = str.GetString("rplug-in_model");
                    ModuleSerialNumber[i].SubItems[0].Text = str.GetString("rplug-in_model_sn");
                    WaveLength[i].SubItems[0].Text = str.GetString("rwavelength");
                    Pulse[i].SubItems[0].Text = str.GetString("rpulse_width");
                    Range[i].SubItems[0].Text = str.GetString("rrange");
                    TAverage[i].SubItems[0].Text = str.GetString("rtaverage");
                    NAverage[i].SubItems[0].Text = str.GetString("rnaverage");
                    n[i].SubItems[0].Text = str.GetString("rgi");
                    tabInfo[i].Text = str.GetString("rparams");
                    tabMap[i].Text = str.GetString("rmap");
                    tabExit[i].Text = str.GetString("rclose");
                }

            }

            // The measurement's shown name is a resource string, so it is replaced in the Info, in
            // its list row and, while the measurement is current, in the window title.
            if (info[N_OTDRMAX] != null)
            {
                info[N_OTDRMAX].P_FileName = str.GetString("rmeasure_f_n");
                FileName[N_OTDRMAX].SubItems[1].Text = str.GetString("rmeasure_f_n");
                if (curOTDR == N_OTDRMAX) Text = str.GetString("rmeasure_f_n");
            }

                // Rerunning the cursor setters rebuilds the status texts with the new unit strings
                // and recomputes the mode result; info[curOTDR] must be loaded for this.
                ChangeCursorA(GetSetCursorA);
                ChangeCursorB(GetSetCursorB);
            
            // In 5P the status text comes from ChangeMainCursor instead.
            if (regim == 1) ChangeMainCursor(GetSetCursorM);

            RedrawGraph(false);

            // Same header texts as in the constructor, now read in the new language.
            CEvent.HeaderText = str.GetString("revent");
            CEventLoss.HeaderText = str.GetString("reventloss");
            CComment.HeaderText = str.GetString("rcomment");
            CEPT.HeaderText = str.GetString("rdistance");
            CAttCoeff.HeaderText = str.GetString("rattcoef");
            CERef.HeaderText = str.GetString("reventref");
        }

        //\DESRIPTION           Get current regim of some Child Window
        public byte GetRegim()
        {
            return regim;
        }

        //\DESRIPTION           Count ORL between cursors A and B and show it in status bar
        private void ORL()
        {
            ushort i;
            double sum;
            ushort right, left, maxDb, begin;
            float firstDb, lastDb;
            double deadZone;

            ResourceManager str = new ResourceManager("VisaViewer.str", Assembly.GetExecutingAssembly());
            sum = 0;

            // left and right are the two cursor columns in order, whichever of A and B is further
            // left.
            left = (ushort)(GetSetCursorA > GetSetCursorB ? GetSetCursorB : GetSetCursorA);
            right = (ushort)(GetSetCursorA > GetSetCursorB ? GetSetCursorA : GetSetCursorB);
            // Screen columns become sample indices: add firstX, drop the 30-pixel margin and
            // divide by GetSetDec. With firstX 100, GetSetDec 2 and a cursor at 230 the sample is
            // 150.
            left = Convert.ToUInt16(Convert.ToSingle(left - 30 + firstX) / info[curOTDR].GetSetDec);
            right = Convert.ToUInt16(Convert.ToSingle(right - 30 + firstX) / info[curOTDR].GetSetDec);
            // Only right is clamped to the last sample.
            if (right >= info[curOTDR].P_DbData.Length) right = (ushort)(info[curOTDR].P_DbData.Length - 1);

            // skip the probe pulse and find max of the start part
            begin = Convert.ToUInt16((float)(50000 * Convert.ToSingle(info[curOTDR].P_PWU) / Convert.ToSingle(info[curOTDR].P_DS)));
            // begin = 50000 × P_PWU / P_DS samples are skipped as the probe pulse; with P_PWU 100
            // and P_DS 50000 that is 100 samples. maxDb becomes the largest raw value from begin
            // up to the left cursor, or the sample at begin when left lies before it.
            maxDb = info[curOTDR].P_DbData[begin];
            for (i = begin; i <= left; i++)
                if (info[curOTDR].P_DbData[i] > maxDb) maxDb = info[curOTDR].P_DbData[i];

            // Each raw value enters as Module1.pow(10, −value × 0.0002); the two end terms get
            // half weight as in the trapezoid rule, the left end using maxDb instead of the sample
            // at left.
            firstDb = (float)(0.5 * Module1.pow(10f, -Convert.ToSingle(maxDb) * 0.0002f));
            lastDb = (float)(0.5 * Module1.pow(10f, -Convert.ToSingle(info[curOTDR].P_DbData[right]) * 0.0002f));
            // With both cursors on the same sample there is no right end term.
            if (left == right) lastDb = 0;

            // The interior sum starts just after the left cursor, but never before begin, and
            // stops before the right end.
            for (i = (ushort)(begin > left + 1 ? begin : left + 1); i < right; i++)
                sum += Module1.pow(10d, Convert.ToDouble(-info[curOTDR].P_DbData[i]) * 0.0002);

            sum += firstDb + lastDb;
            // The summed power is turned back into dB with Module1.log10 and a factor −10.
            sum = -10 * Module1.log10(sum);
            // deadZone depends only on P_DS: the expression reduces to 10·log10(2·P_DS·1e-5), so
            // P_DS 50000 gives 10·log10(1) = 0.
            deadZone = 10 * Module1.log10(1e+09 / (1e+14 / (2d * info[curOTDR].P_DS)));
            // Adds the pulse level (2 × maxDb / 1000 with the sign flipped), the backscatter term
            // P_BC / 10 and subtracts deadZone.
            sum = sum + 2 * (-maxDb * 0.001) + info[curOTDR].P_BC / 10d - deadZone;
            // Shown rounded to 3 decimals with the dB unit string.
            toolStripStatusLabel3.Text = string.Format("{0:} {1}", Math.Round(sum, 3), str.GetString("rdecibel"));
        }

        //\DESRIPTION           Least squares approximation between points p1 and p2 (in pixcels)
        //                      Returns : TRUE - if line is counted
        private unsafe bool lsa1(float* A, float* B, float* A_db, int p1, int p2)
        {
            ushort i, count, left, right;
            double m_sum;
            double y_sum;
            double xy_sum;
            double N, x, temp;
            double p_sum = 0;
            bool ret;

            y_sum = 0; m_sum = 0; xy_sum = 0;

            // Columns left of the 30-pixel margin are pulled onto it, so no negative sample index
            // can arise.
            if (p1 < 30) p1 = 30;
            if (p2 < 30) p2 = 30;

            // The pixel bounds are ordered, shifted by firstX and turned into sample indices; both
            // are then clamped to the last sample.
            left = Convert.ToUInt16(Convert.ToSingle(firstX + (p1 < p2 ? p1 : p2) - 30) / info[curOTDR].GetSetDec);
            right = Convert.ToUInt16(Convert.ToSingle(firstX + (p1 < p2 ? p2 : p1) - 30) / info[curOTDR].GetSetDec);
            if (left >= info[curOTDR].P_DbData.Length) left = (ushort)(info[curOTDR].P_DbData.Length - 1);
            if (right >= info[curOTDR].P_DbData.Length) right = (ushort)(info[curOTDR].P_DbData.Length - 1);

            // The fit uses the samples left to right − 1, count of them; fewer than 4 gives no
            // line and false.
            count = (ushort)(right - left);
            if (count < 4) ret = false;
            else
            {
                for (i = left; i < right; i++)
                {
                    // y is the raw value over 1000 with its sign flipped, x the unscrolled column
                    // of sample i (i × GetSetDec), the same x that DrawToBuffer2 later puts into
                    // −a·x − b.
                    N = -Convert.ToDouble(info[curOTDR].P_DbData[i]) / 1000;
                    x = Convert.ToDouble((float)(Convert.ToSingle(i) * info[curOTDR].GetSetDec));
                    y_sum += N;
                    m_sum += x;
                    xy_sum += N * x;
                    p_sum = p_sum + x * x;
                }

                // Normal equations of the least squares line: temp = count·Σx² − (Σx)², zero only
                // when all x are equal, which returns false.
                temp = Convert.ToDouble(count) * Convert.ToDouble(p_sum) - m_sum * m_sum;
                if (temp == 0) ret = false;
                else
                {
                    *A = Convert.ToSingle((Convert.ToDouble(count) * xy_sum - m_sum * y_sum) / temp);
                    *B = Convert.ToSingle((y_sum - Convert.ToDouble(*A) * m_sum) / Convert.ToDouble(count));
                    // A_db is the slope per column times the column span, giving the change over
                    // the span, divided by the metres between the two columns and scaled by −1000.
                    // GetLPostion is linear, so the metre difference is the same whether or not
                    // firstX is added. A slope of −0.001 over 200 columns and 1000 m gives 0.2
                    // dB/km.
                    decimal L2 = GetLPostion(p2);
                    decimal L1 = GetLPostion(p1);
                    *A_db = (float)(-1000d * (Module1.abs(Convert.ToSingle(p2 - p1)) * (double)*A) / Module1.abs((float)(Convert.ToSingle(L2) - Convert.ToSingle(L1))));
                    ret = true;
                }
            }
            return ret;
        }

        //\DESRIPTION           Show the values of cursors A and B in status bar
        public void SetChW()
        {
            int wlength = 1000;
            ResourceManager str = null;
            decimal pos;
            String d = null;
            str = new ResourceManager("VisaViewer.str", Assembly.GetExecutingAssembly());

            // curAdb and curBdb keep the dB under each cursor for the 2P difference in CountRegim,
            // so SetChW must run before CountRegim.
            curAdb = info[curOTDR].GetdBInArray(firstX + GetSetCursorA - 30);
            // GetLPostion expects the unscrolled column, so firstX is added to the cursor's screen
            // column.
            pos = GetLPostion(GetSetCursorA + firstX);
            // From 1000 m on the distance is shown in km with one decimal (1234.567 m gives 1.2),
            // below that in metres with two (512.347 gives 512.35).
            if (pos >= wlength)
                d = string.Format("{0:} {1}; {2} {3}", decimal.Round(pos / wlength, 1), str.GetString("rkilometers"),
                                  info[curOTDR].GetdBInArray(firstX + GetSetCursorA - 30), str.GetString("rdecibel"));
            else
                d = string.Format("{0} {1}; {2:} {3}", decimal.Round(pos, 2), str.GetString("rmeters"),
                                  info[curOTDR].GetdBInArray(firstX + GetSetCursorA - 30), str.GetString("rdecibel"));
            LCursorA.Text = d;

            // Cursor B is handled the same way as A.
            curBdb = info[curOTDR].GetdBInArray(firstX + GetSetCursorB - 30);
            pos = GetLPostion(GetSetCursorB + firstX);
            if (pos >= wlength)
                d = string.Format("{0:} {1}; {2} {3}", decimal.Round(pos / wlength, 1), str.GetString("rkilometers"),
                                  info[curOTDR].GetdBInArray(firstX + GetSetCursorB - 30), str.GetString("rdecibel"));
            else
                d = string.Format("{0} {1}; {2:} {3}", decimal.Round(pos, 2), str.GetString("rmeters"),
                                  info[curOTDR].GetdBInArray(firstX + GetSetCursorB - 30), str.GetString("rdecibel"));
            LCursorB.Text = d;
        }

        //\DESRIPTION           Create the info panel (parameters, map, close) for OTDR-trace
        //\PARAMS               idx - index of OTDR-trace
        //                      p - TRUE if OTDR-trace becomes current
        public void InfoWndInitialize(int idx, bool p)
        {
            ResourceManager str = new ResourceManager("VisaViewer.str", Assembly.GetExecutingAssembly());

            // Builds for slot idx a TabControl with three pages: the parameter list with its
            // visibility check box, reference radio button and color label, the mini map, and a
            // close page.
            InfoWnd[idx] = new TabControl();
            FileName[idx] = new ListViewItem(str.GetString("rfile_name"));
            Data[idx] = new ListViewItem(str.GetString("rdate"));
            Device[idx] = new ListViewItem(str.GetString("rsup_name"));
            MainModule[idx] = new ListViewItem(str.GetString("rmainframe_model"));
            MainModuleSerialNumber[idx] = new ListViewItem(str.GetString("rmainframe_sn"));
            Module[idx] = new ListViewItem(str.GetString("rplug-in_model"));
            ModuleSerialNumber[idx] = new ListViewItem(str.GetString("rplug-in_model_sn"));
            WaveLength[idx] = new ListViewItem(str.GetString("rwavelength"));
            Pulse[idx] = new ListViewItem(str.GetString("rpulse_width"));
            Range[idx] = new ListViewItem(str.GetString("rrange"));
            TAverage[idx] = new ListViewItem(str.GetString("rtaverage"));
            NAverage[idx] = new ListViewItem(str.GetString("rnaverage"));
            n[idx] = new ListViewItem(str.GetString("rgi"));
            tabInfo[idx] = new TabPage();
            tabMap[idx] = new TabPage();
            tabExit[idx] = new TabPage();
            splitContainerInfo[idx] = new SplitContainer();
            listViewInfo[idx] = new ListView();
            // Clicking a column header of this list opens the parameters window for this slot.
            listViewInfo[idx].ColumnClick += new ColumnClickEventHandler(listViewInfo_ColumnClick);
            columnHeader1[idx] = new ColumnHeader();
            columnHeader2[idx] = new ColumnHeader();
            radioButtonReper[idx] = new RadioButton();
            // The click handlers find the slot by comparing the sender with the per-slot arrays,
            // so the entries must stay in step.
            radioButtonReper[idx].Click += new EventHandler(radioButtonReper_Click);
            checkBoxVisible[idx] = new CheckBox();
            checkBoxVisible[idx].Click += new EventHandler(checkBoxVisible_Click);
            labelColor[idx] = new Label();

            // Layout is suspended while the controls are assembled and resumed at the end, inner
            // containers first.
            splitContainerInfo[idx].Panel1.SuspendLayout();
            splitContainerInfo[idx].Panel2.SuspendLayout();
            splitContainerInfo[idx].SuspendLayout();
            InfoWnd[idx].SuspendLayout();
            tabInfo[idx].SuspendLayout();

            // InfoWnd
            InfoWnd[idx].Controls.Add(tabInfo[idx]);
            InfoWnd[idx].Controls.Add(tabMap[idx]);
            InfoWnd[idx].Controls.Add(tabExit[idx]);
            InfoWnd[idx].Dock = DockStyle.Top;
            InfoWnd[idx].Name = "tabControlInfo" + Convert.ToString(idx);
            InfoWnd[idx].SelectedIndex = 0;
            // Choosing the page with index 2 runs CloseOTDR, which finds the slot by its
            // TabControl.
            InfoWnd[idx].SelectedIndexChanged += new EventHandler(CloseOTDR);
            InfoWnd[idx].Selecting += new TabControlCancelEventHandler(InfoWnd_Selecting);
            InfoWnd[idx].Size = new Size(271, 350);
            InfoWnd[idx].TabIndex = 0;

            // splitContainerInfo
            splitContainerInfo[idx].Dock = DockStyle.Top;
            splitContainerInfo[idx].FixedPanel = FixedPanel.Panel1;
            splitContainerInfo[idx].Location = new Point(3, 3);
            splitContainerInfo[idx].Name = "splitContainer" + Convert.ToString(idx);
            tabInfo[idx].Controls.Add(splitContainerInfo[idx]);
            splitContainerInfo[idx].Panel1.Controls.Add(checkBoxVisible[idx]);
            splitContainerInfo[idx].Panel1.Controls.Add(radioButtonReper[idx]);
            // Panel1 keeps the check box and radio button at a fixed 55 pixels; the color label
            // fills the rest.
            splitContainerInfo[idx].Panel1MinSize = 55;
            splitContainerInfo[idx].Dock = DockStyle.Top;
            splitContainerInfo[idx].IsSplitterFixed = true;
            splitContainerInfo[idx].Panel2.Controls.Add(labelColor[idx]);
            splitContainerInfo[idx].Size = new Size(257, 18);
            splitContainerInfo[idx].SplitterDistance = 55;
            splitContainerInfo[idx].SplitterWidth = 1;
            splitContainerInfo[idx].TabIndex = 1;

            // tabExit
            tabExit[idx].Location = new Point(4, 25);
            tabExit[idx].Name = "tabExit" + Convert.ToString(idx);
            tabExit[idx].Padding = new Padding(3);
            tabExit[idx].Size = new Size(263, 320);
            tabExit[idx].TabIndex = 2;
            tabExit[idx].Text = str.GetString("rclose");
            tabExit[idx].UseVisualStyleBackColor = true;

            // tabInfo
            tabInfo[idx].Controls.Add(listViewInfo[idx]);
            tabInfo[idx].Location = new Point(4, 25);
            tabInfo[idx].Name = "tabInfo" + Convert.ToString(idx);
            tabInfo[idx].Padding = new Padding(3);
            tabInfo[idx].Size = new Size(263, 320);
            tabInfo[idx].TabIndex = 0;
            tabInfo[idx].Text = str.GetString("rparams");
            tabInfo[idx].UseVisualStyleBackColor = true;

            // tabMap
            tabMap[idx].Location = new Point(4, 25);
            tabMap[idx].Name = "tabMap" + Convert.ToString(idx);
            tabMap[idx].Padding = new Padding(3);
            tabMap[idx].Size = new Size(263, 320);
            tabMap[idx].TabIndex = 1;
            tabMap[idx].Text = str.GetString("rmap");
            tabMap[idx].UseVisualStyleBackColor = true;

            // MapPanel
            MapPanel[idx] = new GraphPanel();
            // The map fills its tab; paint and mouse events are shared handlers that work out the
            // slot from the sender.
            tabMap[idx].Controls.Add(MapPanel[idx]);
            MapPanel[idx].Dock = DockStyle.Fill;
            MapPanel[idx].Location = new Point(10, 10);
            MapPanel[idx].BringToFront();
            MapPanel[idx].BackColor = Color.White;
            MapPanel[idx].Paint += new PaintEventHandler(MapPanel_Paint);
            MapPanel[idx].MouseMove += new MouseEventHandler(MapPanel_MouseMove);
            MapPanel[idx].MouseLeave += new EventHandler(MapPanel_MouseLeave);
            MapPanel[idx].MouseDown += new MouseEventHandler(MapPanel_MouseDown);
            MapPanel[idx].MouseUp += new MouseEventHandler(MapPanel_MouseUp);

            // listViewInfo
            listViewInfo[idx].Columns.AddRange(new ColumnHeader[] {
                columnHeader1[idx],
                columnHeader2[idx]});
            listViewInfo[idx].Dock = DockStyle.Fill;
            listViewInfo[idx].GridLines = true;
            listViewInfo[idx].BringToFront();
            // Rows appear in this order; FillInfoWnd later adds each value as the row's second
            // subitem.
            listViewInfo[idx].Items.AddRange(new ListViewItem[] {
                FileName[idx],
                Data[idx],
                Device[idx],
                MainModule[idx],
                MainModuleSerialNumber[idx],
                Module[idx],
                ModuleSerialNumber[idx],
                WaveLength[idx],
                Pulse[idx],
                Range[idx],
                TAverage[idx],
                NAverage[idx],
                n[idx]});
            listViewInfo[idx].Location = new Point(3, 23);
            listViewInfo[idx].Name = "listViewInfo" + Convert.ToString(idx);
            listViewInfo[idx].Size = new Size(257, 300);
            listViewInfo[idx].TabIndex = 0;
            listViewInfo[idx].UseCompatibleStateImageBehavior = false;
            listViewInfo[idx].View = View.Details;

            // columnHeaders
            columnHeader1[idx].Text = "";
            columnHeader1[idx].Width = 104;
            columnHeader2[idx].Text = "";
            columnHeader2[idx].Width = 148;

            // radioButtonReper
            radioButtonReper[idx].AutoSize = false;
            radioButtonReper[idx].Location = new Point(2, 1);
            radioButtonReper[idx].Name = "radioButton" + Convert.ToString(idx);
            radioButtonReper[idx].Size = new Size(17, 16);
            radioButtonReper[idx].TabIndex = 1;
            radioButtonReper[idx].TabStop = true;
            radioButtonReper[idx].UseVisualStyleBackColor = true;
            // The reference button starts checked only when the new trace becomes current.
            if (p) radioButtonReper[idx].Checked = true;
            // In add mode new reference buttons start disabled like the others, so the current
            // trace can't change while an event is edited.
            radioButtonReper[idx].Enabled = !addMode;

            // checkBoxVisible
            checkBoxVisible[idx].AutoSize = false;
            checkBoxVisible[idx].Location = new Point(30, 1);
            checkBoxVisible[idx].Name = "checkBoxVisible" + Convert.ToString(idx);
            checkBoxVisible[idx].Size = new Size(18, 16);
            checkBoxVisible[idx].TabIndex = 2;
            checkBoxVisible[idx].UseVisualStyleBackColor = true;
            checkBoxVisible[idx].Checked = true;

            // labelColor
            labelColor[idx].BackColor = gColorArray[idx];
            labelColor[idx].Dock = DockStyle.Fill;
            labelColor[idx].BorderStyle = BorderStyle.Fixed3D;
            labelColor[idx].AutoSize = false;
            labelColor[idx].Location = new Point(0, 0);
            labelColor[idx].Name = "labelColor" + Convert.ToString(idx);
            labelColor[idx].Size = new Size(197, 18);
            labelColor[idx].TabIndex = 3;
            // The label shows the slot's default color; FillInfoWnd gives the trace the same color
            // and labelColor_Click can change both together.
            labelColor[idx].Click += new EventHandler(labelColor_Click);

            InfoWnd[idx].Appearance = TabAppearance.FlatButtons;

            tabInfo[idx].ResumeLayout(false);
            tabInfo[idx].PerformLayout();
            splitContainerInfo[idx].Panel1.ResumeLayout(false);
            splitContainerInfo[idx].Panel1.PerformLayout();
            splitContainerInfo[idx].Panel2.ResumeLayout(false);
            splitContainerInfo[idx].ResumeLayout(false);
            InfoWnd[idx].ResumeLayout(false);
            // The panel is shown here but placed into the window by CreateSorObject.
            InfoWnd[idx].Show();
        }

        //\DESRIPTION           Fill the parameters list of OTDR-trace
        //\PARAMS               fname - file name, idx - index of OTDR-trace
        public void FillInfoWnd(string fname, int idx)
        {
            decimal value;
            // P_DTS counts seconds from the Unix epoch in UTC; the date is shown in local time as
            // short date and time.
            DateTime date = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

            // Dropping every subitem after the label makes a repeated fill replace the values
            // instead of appending them.
            foreach (ListViewItem item in listViewInfo[idx].Items)     // a new measurement replaces the values
                while (item.SubItems.Count > 1) item.SubItems.RemoveAt(1);
            // The values are added in the same row order the list was built with.
            FileName[idx].SubItems.Add(fname);
            WaveLength[idx].SubItems.Add(Convert.ToString(info[idx].P_NW) + " нм");
            Device[idx].SubItems.Add(info[idx].P_SN);

            // From 1000 on the pulse width is divided by 1000 and shown with the larger unit, so
            // 2500 becomes 2.5; smaller values stay whole.
            if (info[idx].P_PWU >= 1000)
            {
                value = (decimal)(info[idx].P_PWU / 1000d);
                Pulse[idx].SubItems.Add(Convert.ToString(value) + " мкс");
            }
            else Pulse[idx].SubItems.Add(Convert.ToString(info[idx].P_PWU) + " нс");

            // A zero averaging time or count shows as ---.
            if (info[idx].P_AT != 0)
                TAverage[idx].SubItems.Add(Convert.ToString(info[idx].P_AT) + " c");
            else TAverage[idx].SubItems.Add("---");

            if (info[idx].P_NAV != 0)
                NAverage[idx].SubItems.Add(Convert.ToString(info[idx].P_NAV));
            else NAverage[idx].SubItems.Add("---");

            // AddSeconds counts from the epoch set above.
            date = date.AddSeconds((double)info[idx].P_DTS);
            date = date.ToLocalTime();
            Data[idx].SubItems.Add(date.ToShortDateString() + " / " + date.ToShortTimeString());

            // Range in metres from P_AR × 1e-5 × the speed of light / P_GI, rounded to one
            // decimal: P_AR 100000 with P_GI 146800 gives 2042.2.
            value = (decimal)(info[idx].P_AR * 1e-05 * 2.99792458e+08) / (decimal)info[idx].P_GI;
            value = decimal.Round(value, 1);
            Range[idx].SubItems.Add(Convert.ToString(value) + " м");

            MainModule[idx].SubItems.Add(info[idx].P_MFID);
            MainModuleSerialNumber[idx].SubItems.Add(info[idx].P_OTDR);
            Module[idx].SubItems.Add(info[idx].P_OMID);

            // A module serial number made of a single space counts as absent and shows as ---.
            if (string.Equals(info[idx].P_OMSN, " ", StringComparison.InvariantCulture))
                ModuleSerialNumber[idx].SubItems.Add("---");
            else ModuleSerialNumber[idx].SubItems.Add(info[idx].P_OMSN);

            // P_GI keeps five implied decimals: 146800 shows as 1.468.
            value = decimal.Round((decimal)info[idx].P_GI / 100000m, 5);
            n[idx].SubItems.Add(Convert.ToString(value));

            // The trace color is reset to the slot's default on each fill, even after a change
            // through the color label.
            info[idx].P_GraphColor = gColorArray[idx];
        }

        private void InfoWnd_Selecting(object sender, TabControlCancelEventArgs e)
        {
        }

        #endregion

        #region _Rectane Scale_

        //\DESRIPTION           At User's mode this function is used for change scale of OTDR-trace to "X" TIMES BIGGER   
        //\PARAMS               k - if true - increase scale in 2 times else Decrease scale in 2 times
        //                      Returns : TRUE - flame of picture is achieve on X axis, FALSE - else
        public bool ScaleKosX(bool k)
        {
            float kTemp;
            float mintemp;
            bool frameReached = false;
            // phscr marks that the scroll bar is being moved by code in this method.
            phscr = false;
            int LBCursor = firstX + GetSetCursorA, RBCursor = firstX + GetSetCursorB;

            // Zooming in doubles kosX while more than 10 samples per visible width remain at the
            // new scale, i.e. while P_DbData.Length / (2·kosX) > 10.
            if (k == true)          // if == 2
            {
                if ((info[curOTDR].P_DbData.Length / (kosX * 2)) > 10)
                {
                    hScrollBar1.Visible = true;
                    if (regim != 1)
                    {
                        // The anchor is the current cursor (A or B, or the main cursor in 5P):
                        // doubling firstX and adding the cursor's column in the plot keeps the
                        // sample under it in place. With firstX 100 and the cursor at 230 the
                        // sample lies 300 zoomed pixels in; after doubling it lies 600 in, firstX
                        // becomes 400 and the cursor stays at column 230.
                        if (CurrentCursor == true) firstX = firstX * 2 + (GetSetCursorA - 30);
                        else firstX = firstX * 2 + (GetSetCursorB - 30);
                    }
                    else firstX = firstX * 2 + (GetSetCursorM - 30);
                    kosX *= 2;
                    // The scroll range is the extra width of the zoomed trace, (kosX − 1) ×
                    // XYData.Length; at kosX 2 with 500 entries it is 500.
                    hScrollBar1.Maximum = Convert.ToInt32((kosX - 1) * Convert.ToSingle(info[curOTDR].XYData.Length));
                    if (firstX < 0) firstX = 0;
                    if (firstX > hScrollBar1.Maximum) firstX = hScrollBar1.Maximum;
                    // kfX keeps the offset as a ratio of the scroll range.
                    if (firstX != 0) kfX = (float)hScrollBar1.Maximum / (float)firstX;
                    else kfX = 0;
                }
                else
                {
                    // A full doubling would pass the limit, so kosX is set to exactly Length / 10
                    // and firstX is rescaled around the cursor by the factor kTemp; XReachMax is
                    // set either way.
                    if ((float)info[curOTDR].P_DbData.Length / kosX > 10.1f)
                    {
                        mintemp = (float)info[curOTDR].P_DbData.Length / 10;
                        kTemp = (float)mintemp / kosX;
                        hScrollBar1.Visible = true;
                        if (regim != 1)
                        {
                            if (CurrentCursor == true) firstX = (int)(kTemp * (float)(firstX + (GetSetCursorA - 30)) - (GetSetCursorA - 30));
                            else firstX = (int)(kTemp * (float)(firstX + (GetSetCursorB - 30)) - (GetSetCursorB - 30));
                        }
                        else firstX = (int)(kTemp * (float)(firstX + (GetSetCursorM - 30)) - (GetSetCursorM - 30));
                        kosX = mintemp;
                        hScrollBar1.Maximum = Convert.ToInt32((kosX - 1) * Convert.ToSingle(info[curOTDR].XYData.Length));
                        if (firstX < 0) firstX = 0;
                        if (firstX > hScrollBar1.Maximum) firstX = hScrollBar1.Maximum;
                        if (firstX != 0) kfX = (float)hScrollBar1.Maximum / (float)firstX;
                        else kfX = 0;
                    }
                    // Marks that no further zoom-in is possible, whether or not this call still
                    // changed the scale.
                    XReachMax = true;
                }
            }
            else                    // if == 1
            {
                // Zooming out halves kosX while it is above 2; at 2 or below the view returns to
                // the whole trace.
                XReachMax = false;
                if (kosX != 1)
                {
                    if (kosX > 2)
                    {
                        if (regim != 1)
                        {
                            if (CurrentCursor == true)
                            {
                                // firstX is moved back by the cursor's column and halved; a result
                                // at or below 0 becomes 0.
                                if (firstX - GetSetCursorA + 30 > 0) firstX = (firstX - GetSetCursorA + 30) / 2;
                                else firstX = 0;
                            }
                            else
                            {
                                if (firstX - GetSetCursorB + 30 > 0) firstX = (firstX - GetSetCursorB + 30) / 2;               //size
                                else firstX = 0;
                            }
                        }
                        else
                        {
                            if (firstX - GetSetCursorM + 30 > 0) firstX = (firstX - GetSetCursorM + 30) / 2;
                            else firstX = 0;
                        }
                        // The scroll range shrinks with the scale and firstX is clamped into it.
                        kosX /= 2;                              //size
                        hScrollBar1.Maximum = Convert.ToInt32((kosX - 1) * Convert.ToSingle(info[curOTDR].XYData.Length));
                        if (firstX < 0) firstX = 0;
                        if (firstX > hScrollBar1.Maximum) firstX = hScrollBar1.Maximum;
                    }
                    else
                    {
                        // Back to the whole trace: the caller learns from frameReached that no
                        // further zoom-out is possible.
                        kosX = 1;
                        firstX = 0;
                        frameReached = true;
                    }
                    if (firstX != 0) kfX = (float)hScrollBar1.Maximum / (float)firstX;
                    else kfX = 0;
                }
            }
            // At scale 1 the whole trace fits and the bar is hidden.
            if (kosX == 1)
            {
                hScrollBar1.Visible = false;
            }
            phscr = false;
            // Value must lie inside the bar's range or the scroll bar throws, which is why firstX
            // is clamped before this.
            hScrollBar1.Value = firstX;

            // True only when a zoom-out reached scale 1; a zoom-in always returns false.
            return frameReached;
        }
                             
        //\DESRIPTION           At User's mode this function is used for change scale of OTDR-trace to "k" times BIGGER (for X and for Y)   
        //\PARAMS               k - if true - increase scale in N times else Decrease scale in N times
        //                      Returns : TRUE - flame of picture is achieve on Y axis, FALSE - else                 
        public bool ScaleY(bool k)
        {
            int a, t1, addYos;
            int form;
            bool frameReached = false;

            // ScaleY mirrors ScaleKosX on the vertical axis, anchored at the row of the sample
            // under the current cursor.
            if (k == true)
            {
                // Zooming in doubles kosY up to N_HEIGHTMAX.
                if (kosY * 2 <= N_HEIGHTMAX)
                {
                    vScrollBar1.Visible = true;
                    if (regim != 1)
                    {
                        // The anchor sample is the one under the current cursor, clamped into the
                        // data below.
                        if (CurrentCursor == true) a = Convert.ToInt32(Convert.ToSingle(GetSetCursorA - 30 + firstX) / info[curOTDR].GetSetDec);
                        else a = Convert.ToInt32(Convert.ToSingle(GetSetCursorB - 30 + firstX) / info[curOTDR].GetSetDec);
                    }
                    else a = Convert.ToInt32(Convert.ToSingle(GetSetCursorM - 30 + firstX) / info[curOTDR].GetSetDec);   
                    if (a >= info[curOTDR].P_DbData.Length) a = info[curOTDR].P_DbData.Length - 1;
                    if(a<0) a = 0;
                    // addYos is the anchor's row in the zoomed plot minus firstY, i.e. its
                    // distance from the visible top; doubling firstY and adding it keeps that
                    // point on the same row.
                    addYos = Convert.ToInt32((Convert.ToSingle(info[curOTDR].P_DbData[a]) *
                                          (Convert.ToSingle(GraphP.Height) - N_ADDFORYMAX - N_ADDFORY) /
                                          (1000f * (DbMax[curOTDR] - DbMin[curOTDR])) + 0.5) *
                                          kosY) - firstY;

                    firstY = firstY * 2 + addYos;

                    kosY *= 2;                  //size
                    // The vertical scroll range is the plot height times (kosY − 1): a 250-pixel
                    // plot at kosY 4 scrolls over 750 pixels.
                    vScrollBar1.Maximum = Convert.ToInt32((float)(GraphP.Height - N_ADDFORYMAX - N_ADDFORY) * (kosY - 1));
                    if (firstY < 0) firstY = 0;
                    if (firstY > vScrollBar1.Maximum) firstY = vScrollBar1.Maximum;
                    vScrollBar1.Value = firstY;
                }
                else
                {
                    // When doubling would pass 32, kosY is set to 32 and firstY rescaled around
                    // the anchor by 32 / kosY, keeping the anchor on its row.
                    if (kosY <= N_HEIGHTMAX)
                    {
                        vScrollBar1.Visible = true;
                        if (regim != 1)
                        {
                            if (CurrentCursor == true) a = Convert.ToInt32(Convert.ToSingle(GetSetCursorA - 30 + firstX) / info[curOTDR].GetSetDec);
                            else a = Convert.ToInt32(Convert.ToSingle(GetSetCursorB - 30 + firstX) / info[curOTDR].GetSetDec);
                        }
                        else a = Convert.ToInt32(Convert.ToSingle(GetSetCursorM - 30 + firstX) / info[curOTDR].GetSetDec);   
                        if (a >= info[curOTDR].P_DbData.Length) a = info[curOTDR].P_DbData.Length - 1;
                        if(a<0) a = 0;
                        t1 = Convert.ToInt32((Convert.ToSingle(info[curOTDR].P_DbData[a]) *
                                             (Convert.ToSingle(GraphP.Height) - N_ADDFORYMAX - N_ADDFORY) /
                                             (1000f *
                                             (DbMax[curOTDR] - DbMin[curOTDR])) + 0.5) *
                                              kosY) - firstY;

                        firstY = (int)((float)N_HEIGHTMAX/kosY * (float)(firstY+t1) - (float)t1);

                        kosY = N_HEIGHTMAX; //size   
                        vScrollBar1.Maximum = Convert.ToInt32((float)(GraphP.Height - N_ADDFORYMAX - N_ADDFORY) * (kosY - 1)); //size
                        if (firstY < 0) firstY = 0;
                        if (firstY > vScrollBar1.Maximum) firstY = vScrollBar1.Maximum;
                        vScrollBar1.Value = firstY;
                    }
                    // Set whether or not this call still changed the scale.
                    YReachMax = true;
                }
            }
            else
            {
                // Zooming out halves kosY while it is above 2; otherwise the view returns to the
                // full height, the bar is hidden and frameReached is true.
                YReachMax = false;
                if (kosY > 2)
                {
                    if (regim != 1)
                    {
                        if (CurrentCursor == true) a = Convert.ToInt32(Convert.ToSingle(GetSetCursorA - 30 + firstX) / info[curOTDR].GetSetDec);
                        else a = Convert.ToInt32(Convert.ToSingle(GetSetCursorB - 30 + firstX) / info[curOTDR].GetSetDec);
                    }
                    else a = Convert.ToInt32(Convert.ToSingle(GetSetCursorM - 30 + firstX) / info[curOTDR].GetSetDec);   
                    if (a >= info[curOTDR].P_DbData.Length) a = info[curOTDR].P_DbData.Length - 1;
                    if(a<0) a = 0;
                    form = Convert.ToInt32((Convert.ToSingle(info[curOTDR].P_DbData[a]) *
                                            (Convert.ToSingle(GraphP.Height) - N_ADDFORYMAX - N_ADDFORY) /
                                            (1000f * (DbMax[curOTDR] - DbMin[curOTDR])) + 0.5) * kosY) - firstY;

                    // firstY moves back by the anchor's distance from the top and is halved.
                    firstY = (firstY - form) / 2;

                    kosY /= 2;                  //size
                    vScrollBar1.Maximum = Convert.ToInt32((float)(GraphP.Height - info[curOTDR].GetSetOffsetY) * (kosY - 1));
                    if (firstY < 0) firstY = 0;
                    if (firstY > vScrollBar1.Maximum) firstY = vScrollBar1.Maximum;
                    vScrollBar1.Value = firstY;
                }
                else
                {
                    kosY = 1;
                    firstY = 0;
                    vScrollBar1.Visible = false;
                    frameReached = true;
                }
            }

            // kfY keeps the offset as a ratio of the vertical scroll range, 0 at the top.
            if (firstY != 0) kfY = (float)((float)vScrollBar1.Maximum / (float)firstY);
            else kfY = 0;

            return frameReached;
        }
         
        //\DESRIPTION           Function goes just to rescale graph by rectangle, that was made by user   
        private void ScaleGraph()
        {
            int height, dY = 0;
            float kTemp, kTemp2;
            int distX, hs = 0;
            float ks;
            float jk, km;

            // The rectangle corners are kept right of the 30-pixel margin and below the 20-pixel
            // top offset.
            XYMouse1.X = (XYMouse1.X < 30 ? 30 : XYMouse1.X);
            XYMouse2.X = (XYMouse2.X < 30 ? 30 : XYMouse2.X);

            XYMouse1.Y = (XYMouse1.Y < N_ADDFORYMAX ? N_ADDFORYMAX : XYMouse1.Y);
            XYMouse2.Y = (XYMouse2.Y < N_ADDFORYMAX ? N_ADDFORYMAX : XYMouse2.Y);

            // km and jk keep the old scales for rescaling the offsets afterwards.
            km = kosX;
            jk = kosY;

            // hs and dY are the rectangle's left and top edges in zoomed pixels at the old scale;
            // equal corner values leave them 0, but then width or height is 0 and nothing changes.
            if (XYMouse1.X < XYMouse2.X)
                hs = firstX + XYMouse1.X - 30;

            if (XYMouse1.X > XYMouse2.X)
                hs = firstX + XYMouse2.X - 30;

            if (XYMouse1.Y < XYMouse2.Y)
                dY = firstY + XYMouse1.Y - N_ADDFORYMAX;

            if (XYMouse1.Y > XYMouse2.Y)
                dY = firstY + XYMouse2.Y - N_ADDFORYMAX;

            distX = Module1.abs(XYMouse1.X - XYMouse2.X);
            height = Module1.abs(XYMouse1.Y - XYMouse2.Y);

            // The height is limited to the plot height so kTemp2 can't drop below kosY.
            if (height > GraphP.Height - N_ADDFORYMAX - N_ADDFORY)
                height = GraphP.Height - N_ADDFORYMAX - N_ADDFORY;


            if (distX > 0 && height > 0)
            {                                                             //size
                // New scales make the rectangle fill the plot: with 500 entries in XYData, kosX 1
                // and a 100-pixel wide rectangle, kTemp is 5.
                kTemp = (Convert.ToSingle(info[curOTDR].XYData.Length) * kosX) / Convert.ToSingle(distX);
                kTemp2 = (Convert.ToSingle(GraphP.Height - N_ADDFORYMAX - N_ADDFORY) * kosY) / Convert.ToSingle(height);
                // The zoom is refused when it would leave 10 samples or fewer per width or pass
                // N_HEIGHTMAX.
                if ((info[curOTDR].P_DbData.Length / kTemp > 10) //PARAMETR
                    && kTemp2 <= N_HEIGHTMAX)
                {
                    if (kTemp > 1)
                        hScrollBar1.Visible = true;

                    if (kTemp2 > 1)
                        vScrollBar1.Visible = true;

                    kosX = kTemp;
                    kosY = kTemp2;

                    // A rectangle as tall as the plot at scale 1 leaves the vertical view
                    // unzoomed.
                    if (kosY <= 1)
                    {
                        firstY = 0;
                        kosY = 1;
                    }
                    else
                    {
                        // The top edge scales by the vertical ratio and is clamped to the new
                        // scroll range.
                        firstY = Convert.ToInt32((float)dY * kosY / jk);
                        vScrollBar1.Maximum = Convert.ToInt32((float)(GraphP.Height - N_ADDFORYMAX - N_ADDFORY) * (kosY - 1));
                        if (firstY > vScrollBar1.Maximum) firstY = vScrollBar1.Maximum;
                        vScrollBar1.Value = firstY;
                    }

                    // The left edge scales by the horizontal ratio: 200 pixels in at kosX 1
                    // becomes 1000 at kosX 5.
                    ks = kosX / km;

                    float hSf = (float)hs;
                    hSf = hSf * ks;
                    hs = Convert.ToInt32(hSf);

                    firstX = hs;

                    // The graph is redrawn with the new scales before the scroll range is updated.
                    RedrawGraph(false);

                    if (info[curOTDR].P_DbData.Length / kosX <= 10.1f) //PARAMETR
                        XReachMax = true;

                    phscr = false;
                    // The scroll range is then set from the new kosX and firstX clamped into it.
                    hScrollBar1.Maximum = Convert.ToInt32((float)info[curOTDR].XYData.Length * ((float)kosX - 1));
                    if (firstX > hScrollBar1.Maximum)
                        firstX = hScrollBar1.Maximum;

                    if (firstX != 0)
                        kfX = (float)hScrollBar1.Maximum / (float)firstX;
                    else kfX = 0;

                    if (firstY != 0)
                        kfY = (float)vScrollBar1.Maximum / (float)firstY;
                    else kfY = 0;

                    phscr = false;
                    hScrollBar1.Value = firstX;
                    Debug.WriteLine("inScale="+Convert.ToString(hScrollBar1.Maximum));

                    // The maps show the new viewing rectangle.
                    RedrawMaps();
                }
            }
        }


        #endregion

        #region _Cancel Scale_

        //\DESRIPTION           Cancel the scale and show the whole graph   
        public void CancelScale()
        {
            // Back to the whole trace: scales 1, offsets 0, both bars hidden and both limit flags
            // cleared.
            kosX = 1; firstX = 0; kosY = 1; firstY = 0;
            hScrollBar1.Visible = false;
            vScrollBar1.Visible = false;
            XReachMax = false; YReachMax = false; 
            RedrawMaps();
            RedrawGraph(false);

        }
        
        #endregion

        #region _ListView_
        #region ~Mouse
        #region ~dClick
        //\DESRIPTION                   Column click handler of info ListView
        //\PARAMS                       sender - object type ListView which call handler  
        //                              e - event argument
        private void listViewInfo_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            // The sender is matched against each slot's list to find which trace's parameters to
            // open.
            for (byte i = 0; i < N_OTDRMAX + 1; i++)
                if (sender == listViewInfo[i])
                    OpenParamsWindow(i);
        }
        #endregion
        #region ~Click
        //\DESRIPTION                   Mouse sClick handler of CheckBox Visible
        //\PARAMS                       sender - object type CheckBox which call CheckBox handler  
        //                              e - event argument
        private void checkBoxVisible_Click(object sender,EventArgs e)
        {
            // Only P_Show changes, so the existing screen data is reused.
            for (byte i = 0; i < N_OTDRMAX + 1; i++)
                if (sender == checkBoxVisible[i])
                {
                    //Visible graf on Visible or InVisible
                    if (checkBoxVisible[i].Checked)
                        info[i].P_Show = true;
                    else info[i].P_Show = false;
                }

            // DrawToBuffer redraws without SetXYData and Refresh shows the buffer.
            DrawToBuffer();
            GraphP.Refresh();
        }

        //\DESRIPTION                   Mouse sClick handler of RadioButton Reper
        //\PARAMS                       sender - object type RadioButton which call handler  
        //                              e - event argument
        private void radioButtonReper_Click(object sender, EventArgs e)
        {
            // Each radio button sits in its own slot panel, so WinForms does not uncheck the
            // others by itself; the loop does that for every loaded slot before the clicked one
            // becomes current.
            for (byte i = 0; i < N_OTDRMAX + 1; i++ )
                if (sender == radioButtonReper[i] && curOTDR != i)
                {
                    for (byte j = 0; j < N_OTDRMAX + 1; j++)
                    {
                        // Unselect other reper
                        if (j != i)
                            if(info[j] != null)
                                radioButtonReper[j].Checked = false;
                    }
                    // ChangeCurOTDR resets the zoom and redraws on the new trace's scales.
                    ChangeCurOTDR((byte)i, true);   
                }

            // The filtered flag follows the trace that is now current.
            if (info[curOTDR].P_FTRD) cOTDRFiltered = true;
            else cOTDRFiltered = false;

            RedrawMaps();
        }
        #endregion

        //\DESRIPTION                   Mouse Click handler of labelColor
        //\PARAMS                       sender - object type Label which call handler  
        //                              e - event argument
        private void labelColor_Click(object sender, EventArgs e)
        {
            ColorDialog MyDialog = null;

            // Choose GraphColor by Color dialog
            for (byte i = 0; i < N_OTDRMAX + 1; i++)
            {
                if (sender == labelColor[i])
                {
                    // Displays a color dialog box and 
                    // set the color of colorLabel.   
                    MyDialog = new ColorDialog();
                    MyDialog.Color = labelColor[i].BackColor;

                    if (MyDialog.ShowDialog() == DialogResult.OK)
                    {                                                   // Set the color of label
                        labelColor[i].BackColor = MyDialog.Color;

                        // The trace takes the same color; DrawToBuffer draws it with alpha 180.
                        info[i].P_GraphColor = MyDialog.Color;

                        if (MyDialog != null) MyDialog.Dispose(); MyDialog = null;

                        DrawToBuffer();
                        GraphP.Refresh();
                        // Stops after the matching label; the dialog was disposed just before.
                        break;
                    }
                }
            }
            // Disposes the dialog when it was closed without OK.
            if (MyDialog != null) MyDialog.Dispose();
        }

        #endregion
        #endregion

        #region _Change OTDR_
        #region ~Public
        
        //\DESRIPTION           Check amoun of opened OTDR-traces > 1
        public bool IfGraphLast()
        {
            byte count = 0;

            // Counts each occupied slot, the measurement slot included; true when one or none is
            // left.
            for (int i = 0; i != N_OTDRMAX + 1; i++)
                if (info[i] != null) count++;

            if (count > 1) return false;
            else return true;
        }

        //\DESRIPTION           Close some opened OTDR-trace
        public bool GraphClose()
        {
            bool noneLeft = true;

            // The current trace's Info is disposed and the slot emptied before another trace is
            // chosen.
            info[curOTDR].Dispose(); info[curOTDR] = null;

            // Its tab panel leaves the left panel.
            splitContainer1.Panel1.Controls.Remove(InfoWnd[curOTDR]);
            
            // The first other occupied slot, from 0 upward, becomes current with a redraw, and its
            // radio button is then checked.
            for(int i = 0;i!= N_OTDRMAX + 1;i++)
                if (i != curOTDR)
                {
                    if (info[i] != null) { noneLeft = false; ChangeCurOTDR((byte)i, true); break; }
                }

            if (!noneLeft)
                radioButtonReper[curOTDR].Checked = true;

            // A slot is now free, so opening another trace is allowed again.
            maxGraphicsReach = false;

            // True when the window has no trace left.
            return noneLeft;
        }

       
        //\DESRIPTION           Set current OTDR
        public void SetCurOTDR(int i)
        {
            // No redraw here; the caller redraws.
            ChangeCurOTDR((byte)i,false);
        }

        //\DESRIPTION           Get index of current OTDR
        public int GetCurOTDR()
        {
            return curOTDR;
        }

        //\DESRIPTION           Get decimation of current OTDR
        public float GetCurOTDRDec()
        {
            // Reads the current Info's decimation, which RedrawGraph last set through SetXYData.
            return info[curOTDR].GetSetDec;
        }

        //\DESRIPTION           Get the info by index
        public object GetInfo(short t)
        {
            // Returns null for an index outside 0 to 9 or an empty slot.
            if (t < N_OTDRMAX+1 && t >= 0 && info[t] != null)
                return info[t];
            else return null;
        }

        //\DESRIPTION           Get the info by index
        public object GetInfoObject(byte i)
        {
            // No range check: i must be 0 to 9.
            return info[i]; 
        }

        #endregion

        #region ~Changes
        
        // \DESRIPTION          Get true index in info [], and return -1 if no free index
        public short GetFreeInfoIdx()
        {
            short ret = -1;
            // Only slots 0 to 8 are searched, so the measurement slot N_OTDRMAX is never handed
            // out here; −1 means all nine are taken.
            for (short i = 0; i < N_OTDRMAX; i++)
                if (info[i] == null) { ret = i; break; }
            return ret;
        }

        // \DESRIPTION          Create the Sor-object
        // \PARAMS              FileName
        //                      measure: true - if is it measure
        public short CreateSorObject(String FileName,bool measure,bool p)
        {
            short tempIdx;

            // A measurement always goes to slot N_OTDRMAX; a file goes to the lowest free slot,
            // and with none free nothing is created and −1 returned.
            if (measure)
                tempIdx = N_OTDRMAX;
            else
                tempIdx = GetFreeInfoIdx();

            if (tempIdx != -1)
            {
                info[tempIdx] = new Info(FileName, measure);

                // Builds the slot's tab panel, then places it at the top of the left panel in
                // front of the others.
                InfoWndInitialize(tempIdx,p);
                Point pp = new Point(0, 0);
                InfoWnd[tempIdx].Location = pp;
                splitContainer1.Panel1.Controls.Add(InfoWnd[tempIdx]);

                InfoWnd[tempIdx].BringToFront();
            }

            // Checked after the insert, so filling the last free slot sets the limit flag at once.
            if (GetFreeInfoIdx() == -1) maxGraphicsReach = true;

            return tempIdx;
        }

        private void iau()
        {
            // Releases the designer's component container; Dispose(true) calls this before the
            // base form disposes.
            if (components != null)
            {
                components.Dispose();
            }
        }

        #endregion

        #endregion

        #region _Graph_Panel__                          

        #region  ~Initialize

        //\DESRIPTION           Create Graph panel and drawing buffer
        private void InitializeGraphPanel()
        {
            // GraphP fills the lower pane of splitContainer2 beside the scroll bars.
            GraphP = new GraphPanel();
            splitContainer2.Panel2.Controls.Add(GraphP);
            GraphP.Dock = DockStyle.Fill;
            GraphP.Location = new Point(0, 0);
            // 200 × 200 is only the start size; the first SizeChanged reallocates the buffer for
            // the real size.
            GraphP.Width = 200;
            GraphP.Height = 200;
            GraphP.BringToFront();
            GraphP.BackColor = Color.White;
            GraphP.Cursor = Cursors.Cross;

            // Paint shows buffer and overlay, SizeChanged rebuilds the buffer, and the mouse
            // handlers move cursors, draw the scale rectangle and zoom with the wheel.
            GraphP.Paint += new PaintEventHandler(GraphPanel_Paint);
            GraphP.SizeChanged += new EventHandler(GraphPanel_Resize);
            GraphP.MouseMove += new MouseEventHandler(GraphPanel_MouseMove);
            GraphP.MouseLeave += new EventHandler(GraphPanel_MouseLeave);
            GraphP.MouseDown += new MouseEventHandler(GraphP_MouseDown);
            GraphP.MouseUp += new MouseEventHandler(GraphP_MouseUp);
            GraphP.MouseWheel += new MouseEventHandler(Mouse_Wheel);

            // Keeps the info panel at least 200 pixels wide.
            splitContainer1.Panel1MinSize = 200;

            TempCursorX = 0;
            TempCursorY = 0;
            TempCursorVisible = false;

            // A MaximumBuffer one pixel larger than the panel lets the context keep a full-panel
            // buffer instead of a temporary one.
            context = BufferedGraphicsManager.Current;
            context.MaximumBuffer = new Size(GraphP.Width + 1, GraphP.Height + 1);
            buff = context.Allocate(GraphP.CreateGraphics(),
                new Rectangle(0, 0, GraphP.Width, GraphP.Height));

            BackGraphColor = Color.White;
            Grid = true;

            // Owner drawing with NoClipping draws the tooltip text unclipped; fading and animation
            // are off.
            toolTip1.UseFading = false;
            toolTip1.UseAnimation = false;
            toolTip1.OwnerDraw = true;
            toolTip1.Draw += toolTip1_Draw;
        }
        //\DESRIPTION           Draw the tooltip
        private void toolTip1_Draw(object unnamed000, DrawToolTipEventArgs e)
        {
            e.DrawBackground();
            e.DrawText(TextFormatFlags.NoClipping);
            e.DrawBorder();
        }

        #region #MOUSE

        #region @DOWN

        //\DESRIPTION      Handler is mouse click  
        private void GraphP_MouseDown(object sender, MouseEventArgs e)
        {
            int iHalfDistanceAB;    // The (Half)distance between Cursor A and Cursor B
            #region Down & Set coords
            // The press point is the first corner of a scale rectangle, stored even outside scale
            // mode.
            XYMouse1 = e.Location;
            #region Move Cursors A and B holy by code (Even in Scale Mode)
            // In scale mode a press only starts the rectangle; the cursors stay put.
            if (!ScaleChecked)
            {                                       // if Scaling is not running
                if (regim != 1)
                {
                    #region Set Cursor A by code
                    // The A and B status labels act as toggle buttons, Bump meaning pressed: with
                    // only A pressed the click moves A, with only B pressed it moves B.
                    if (A.BorderStyle == Border3DStyle.Bump && B.BorderStyle == Border3DStyle.Raised) //if Current cursor is A
                    {
                        ChangeCursorA(e.X);
                    }
                    #endregion
                    #region Set Cursor B by code
                    if (B.BorderStyle == Border3DStyle.Bump && A.BorderStyle == Border3DStyle.Raised) //if Current cursor is B
                    {
                        ChangeCursorB(e.X);
                    }
                    #endregion
                    #region If BOTH cursors selected (It means that BOTH cursors wasn't in window)
                    // With both pressed the pair moves together, centred on the click and keeping
                    // its spacing: A at 100 and B at 200 give a half distance of 50, so a click at
                    // 300 puts A at 250 and B at 350 when both stay inside the bounds checked.
                    if (A.BorderStyle == Border3DStyle.Bump && B.BorderStyle == Border3DStyle.Bump) //if both cursors are pushed 
                    {                                           // (or it's first time, when they are pushed tp start)
                        if (GetSetCursorB > GetSetCursorA)                           // and in the right order
                        {
                            iHalfDistanceAB = Convert.ToInt32(decimal.Round(     //Where <AB>_center = <A>_coord + <X>_mouse - <AB>_center  as AB_center = (A_coord + B_coord) / 2 we need only distance beetween A(B)-coord and AB_center. Let's divide 2
                                                                                 (GetSetCursorB - GetSetCursorA) / 2));
                            if (e.X - iHalfDistanceAB >= 30 && e.X + iHalfDistanceAB <= (float)(GraphP.Width - 1) * kosX)
                            {
                                ChangeCursorA(e.X - iHalfDistanceAB);   //Change cursorA and cursorB just with saving the distance beetween them
                                ChangeCursorB(e.X + iHalfDistanceAB);
                            }
                        }
                        // The same when B lies left of A, with the roles swapped.
                        if (GetSetCursorA > GetSetCursorB)                          // and in the wrong order
                        {
                            iHalfDistanceAB = Convert.ToInt32(decimal.Round(    //<AB>_center = <A>_coord + <X>_mouse - <AB>_center  as AB_center = (A_coord + B_coord) / 2 we need only distance beetween A(B)-coord and AB_center. Let's divide 2
                                                                                (GetSetCursorA - GetSetCursorB) / 2));
                            if (e.X - iHalfDistanceAB >= 30 && e.X + iHalfDistanceAB <= GraphP.Width - 1)
                            {
                                ChangeCursorB(e.X - iHalfDistanceAB);   //Change cursorA and cursorB just with saving the distance beetween them
                                ChangeCursorA(e.X + iHalfDistanceAB);
                            }
                        }
                    }
                    #endregion
                    #region If neither of Cursors is selected
                    // With neither pressed, the cursor nearer the click becomes current and jumps
                    // there; a tie goes to A.
                    if (A.BorderStyle == Border3DStyle.Raised && B.BorderStyle == Border3DStyle.Raised) //if there are some selecting
                    {
                        if (Module1.abs(e.X - GetSetCursorB) < Module1.abs(e.X - GetSetCursorA))
                        {
                            CurrentCursor = false;
                            ChangeCursorB(e.X);
                        }
                        else
                        {
                            CurrentCursor = true;
                            ChangeCursorA(e.X);
                        }
                    }
                    #endregion
                }
                #region 5P
                // In 5P the cursor nearest the click is chosen by SelectCursor, recorded in
                // Current5Cursor and moved; SelectCursor is evaluated again before each branch.
                if (regim == 1)
                {
                    if (SelectCursor(e.X) == 0)	//main
                    {
                        Current5Cursor = 0;
                        ChangeMainCursor(e.X);
                    }
                    if (SelectCursor(e.X) == 1)	//LL
                    {
                        Current5Cursor = 1;
                        ChangeCursorLL(e.X);
                    }
                    if (SelectCursor(e.X) == 2)	//LR
                    {
                        Current5Cursor = 2;
                        ChangeCursorLR(e.X);
                    }
                    if (SelectCursor(e.X) == 3)	//RL
                    {
                        Current5Cursor = 3;
                        ChangeCursorRL(e.X);
                    }
                    if (SelectCursor(e.X) == 4)	//RR
                    {
                        Current5Cursor = 4;
                        ChangeCursorRR(e.X);
                    }
                }
                #endregion
            }
            #endregion
            // Marks the button as held: GraphPanel_MouseMove drags cursors only while this is
            // true, and DrawToBuffer2 hides the probe box and, in scale mode, draws the rectangle.
            DrawRectScale = true;
            GraphP.Refresh();
            #endregion
        }
        #endregion

        #region @UP

        //\DESRIPTION           Function goes if mouse is released
        private void GraphP_MouseUp(object sender, MouseEventArgs e)
        {
            // The release point closes the rectangle.
            XYMouse2 = e.Location;          // add end coords in XYMouse2

            // Clearing the flag ends any drag before ScaleGraph zooms to the rectangle in scale
            // mode.
            DrawRectScale = false;

            if (ScaleChecked)
            {
                ScaleGraph();
            }   
        }

        #endregion

        #endregion

        #endregion
        #endregion

        #region _Initialization_

        // designer initialization
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChildWindow));
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.splitContainer2 = new System.Windows.Forms.SplitContainer();
            this.Table1 = new System.Windows.Forms.DataGridView();
            this.CEvent = new System.Windows.Forms.DataGridViewImageColumn();
            this.CEPT = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.CEventLoss = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.CAttCoeff = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.CERef = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.CComment = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column4 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column5 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.panel1 = new System.Windows.Forms.Panel();
            this.bOK = new System.Windows.Forms.Button();
            this.bEventType = new System.Windows.Forms.Button();
            this.bAddEvent = new System.Windows.Forms.Button();
            this.bDelete = new System.Windows.Forms.Button();
            this.listView1 = new System.Windows.Forms.ListView();
            this.ColumnEvent = new System.Windows.Forms.ColumnHeader();
            this.ColumnDistance = new System.Windows.Forms.ColumnHeader();
            this.ColumnAttenuation = new System.Windows.Forms.ColumnHeader();
            this.ColumnSlope = new System.Windows.Forms.ColumnHeader();
            this.Reflectance = new System.Windows.Forms.ColumnHeader();
            this.ColumnComment = new System.Windows.Forms.ColumnHeader();
            this.vScrollBar1 = new System.Windows.Forms.VScrollBar();
            this.hScrollBar1 = new System.Windows.Forms.HScrollBar();
            this.toolStripButton1 = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton2 = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton3 = new System.Windows.Forms.ToolStripButton();
            this.StatusPanel = new System.Windows.Forms.StatusStrip();
            this.ProgressBar = new System.Windows.Forms.ToolStripProgressBar();
            this.LRegim = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabel3 = new System.Windows.Forms.ToolStripStatusLabel();
            this.A = new System.Windows.Forms.ToolStripStatusLabel();
            this.LCursorA = new System.Windows.Forms.ToolStripStatusLabel();
            this.B = new System.Windows.Forms.ToolStripStatusLabel();
            this.LCursorB = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.splitContainer2.Panel1.SuspendLayout();
            this.splitContainer2.Panel2.SuspendLayout();
            this.splitContainer2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.Table1)).BeginInit();
            this.panel1.SuspendLayout();
            this.StatusPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.BackColor = System.Drawing.SystemColors.Control;
            this.splitContainer1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Margin = new System.Windows.Forms.Padding(2);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.AutoScroll = true;
            this.splitContainer1.Panel1.BackColor = System.Drawing.SystemColors.ControlDark;
            this.splitContainer1.Panel1.Resize += new System.EventHandler(this.splitContainer1_Panel1_Resize);
            this.splitContainer1.Panel1MinSize = 60;
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.AutoScroll = true;
            this.splitContainer1.Panel2.BackColor = System.Drawing.Color.White;
            this.splitContainer1.Panel2.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.splitContainer1.Panel2.Controls.Add(this.splitContainer2);
            this.splitContainer1.Panel2.Cursor = System.Windows.Forms.Cursors.Default;
            this.splitContainer1.Panel2.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.splitContainer1.Panel2MinSize = 60;
            this.splitContainer1.Size = new System.Drawing.Size(1012, 316);
            this.splitContainer1.SplitterDistance = 250;
            this.splitContainer1.TabIndex = 1;
            // 
            // splitContainer2
            // 
            this.splitContainer2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.splitContainer2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer2.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer2.Location = new System.Drawing.Point(0, 0);
            this.splitContainer2.Margin = new System.Windows.Forms.Padding(2);
            this.splitContainer2.Name = "splitContainer2";
            this.splitContainer2.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer2.Panel1
            // 
            this.splitContainer2.Panel1.AutoScroll = true;
            this.splitContainer2.Panel1.BackColor = System.Drawing.Color.White;
            this.splitContainer2.Panel1.Controls.Add(this.Table1);
            this.splitContainer2.Panel1.Controls.Add(this.panel1);
            this.splitContainer2.Panel1.Controls.Add(this.listView1);
            this.splitContainer2.Panel1Collapsed = true;
            this.splitContainer2.Panel1MinSize = 45;
            this.splitContainer2.Panel2.BackColor = System.Drawing.Color.White;
            this.splitContainer2.Panel2.Controls.Add(this.vScrollBar1);
            this.splitContainer2.Panel2.Controls.Add(this.hScrollBar1);
            this.splitContainer2.Size = new System.Drawing.Size(758, 316);
            this.splitContainer2.SplitterDistance = 141;
            this.splitContainer2.SplitterWidth = 3;
            this.splitContainer2.TabIndex = 0;
            // 
            // Table1
            // 
            this.Table1.AllowUserToAddRows = false;
            this.Table1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.Table1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.CEvent,
            this.CEPT,
            this.CEventLoss,
            this.CAttCoeff,
            this.CERef,
            this.CComment,
            this.Column1,
            this.Column2,
            this.Column3,
            this.Column4,
            this.Column5});
            this.Table1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Table1.Location = new System.Drawing.Point(0, 0);
            this.Table1.Name = "Table1";
            this.Table1.RowHeadersVisible = false;
            this.Table1.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.Table1.Size = new System.Drawing.Size(146, 108);
            this.Table1.TabIndex = 3;
            this.Table1.CellParsing += new System.Windows.Forms.DataGridViewCellParsingEventHandler(this.Table1_CellParsing);
            this.Table1.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.Table1_CellEndEdit);
            // 
            // CEvent
            // 
            this.CEvent.HeaderText = "Event";
            this.CEvent.Name = "CEvent";
            // 
            // CEPT
            // 
            this.CEPT.HeaderText = "Distance (m)";
            this.CEPT.Name = "CEPT";
            this.CEPT.ReadOnly = true;
            this.CEPT.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // CEventLoss
            // 
            this.CEventLoss.HeaderText = "Ev.Loss (dB)";
            this.CEventLoss.Name = "CEventLoss";
            this.CEventLoss.ReadOnly = true;
            this.CEventLoss.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // CAttCoeff
            // 
            this.CAttCoeff.HeaderText = "Att. Coef. (dB/km)";
            this.CAttCoeff.Name = "CAttCoeff";
            this.CAttCoeff.ReadOnly = true;
            this.CAttCoeff.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // CERef
            // 
            this.CERef.HeaderText = "Ev. Refl.";
            this.CERef.Name = "CERef";
            this.CERef.ReadOnly = true;
            this.CERef.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // CComment
            // 
            this.CComment.HeaderText = "Comment";
            this.CComment.Name = "CComment";
            this.CComment.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // Column1
            // 
            this.Column1.HeaderText = "";
            this.Column1.Name = "Column1";
            this.Column1.ReadOnly = true;
            // 
            // Column2
            // 
            this.Column2.HeaderText = "";
            this.Column2.Name = "Column2";
            this.Column2.ReadOnly = true;
            // 
            // Column3
            // 
            this.Column3.HeaderText = "";
            this.Column3.Name = "Column3";
            this.Column3.ReadOnly = true;
            // 
            // Column4
            // 
            this.Column4.HeaderText = "";
            this.Column4.Name = "Column4";
            this.Column4.ReadOnly = true;
            // 
            // Column5
            // 
            this.Column5.HeaderText = "";
            this.Column5.Name = "Column5";
            this.Column5.ReadOnly = true;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.bOK);
            this.panel1.Controls.Add(this.bEventType);
            this.panel1.Controls.Add(this.bAddEvent);
            this.panel1.Controls.Add(this.bDelete);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 108);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(146, 29);
            this.panel1.TabIndex = 2;
            this.panel1.Visible = false;
            // 
            // bOK
            // 
            this.bOK.Dock = System.Windows.Forms.DockStyle.Left;
            this.bOK.Location = new System.Drawing.Point(0, 0);
            this.bOK.Name = "bOK";
            this.bOK.Size = new System.Drawing.Size(100, 29);
            this.bOK.TabIndex = 5;
            this.bOK.Text = "OK";
            this.bOK.UseVisualStyleBackColor = true;
            this.bOK.Visible = false;
            this.bOK.Click += new System.EventHandler(this.bOK_Click);
            // 
            // bEventType
            // 
            this.bEventType.Dock = System.Windows.Forms.DockStyle.Right;
            this.bEventType.Location = new System.Drawing.Point(-154, 0);
            this.bEventType.Name = "bEventType";
            this.bEventType.Size = new System.Drawing.Size(100, 29);
            this.bEventType.TabIndex = 2;
            this.bEventType.Text = "Event Type";
            this.bEventType.UseVisualStyleBackColor = true;
            this.bEventType.Visible = false;
            this.bEventType.Click += new System.EventHandler(this.bEventType_Click);
            // 
            // bAddEvent
            // 
            this.bAddEvent.Dock = System.Windows.Forms.DockStyle.Right;
            this.bAddEvent.Location = new System.Drawing.Point(-54, 0);
            this.bAddEvent.Name = "bAddEvent";
            this.bAddEvent.Size = new System.Drawing.Size(100, 29);
            this.bAddEvent.TabIndex = 1;
            this.bAddEvent.Text = "Add Event";
            this.bAddEvent.UseVisualStyleBackColor = true;
            this.bAddEvent.Click += new System.EventHandler(this.BAddEvent_Click);
            // 
            // bDelete
            // 
            this.bDelete.Dock = System.Windows.Forms.DockStyle.Right;
            this.bDelete.Location = new System.Drawing.Point(46, 0);
            this.bDelete.Name = "bDelete";
            this.bDelete.Size = new System.Drawing.Size(100, 29);
            this.bDelete.TabIndex = 0;
            this.bDelete.Text = "Delete Event";
            this.bDelete.UseVisualStyleBackColor = true;
            this.bDelete.Click += new System.EventHandler(this.BDelete_Click);
            // 
            // listView1
            // 
            this.listView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ColumnEvent,
            this.ColumnDistance,
            this.ColumnAttenuation,
            this.ColumnSlope,
            this.Reflectance,
            this.ColumnComment});
            this.listView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listView1.GridLines = true;
            this.listView1.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.listView1.Location = new System.Drawing.Point(0, 0);
            this.listView1.Margin = new System.Windows.Forms.Padding(2);
            this.listView1.Name = "listView1";
            this.listView1.Size = new System.Drawing.Size(146, 137);
            this.listView1.TabIndex = 1;
            this.listView1.UseCompatibleStateImageBehavior = false;
            this.listView1.View = System.Windows.Forms.View.Details;
            this.listView1.SelectedIndexChanged += new System.EventHandler(this.listView1_SelectedIndexChanged);
            // 
            // ColumnEvent
            // 
            this.ColumnEvent.Text = "Событие";
            this.ColumnEvent.Width = 79;
            // 
            // ColumnDistance
            // 
            this.ColumnDistance.Text = "Расстояние (м)";
            this.ColumnDistance.Width = 110;
            // 
            // ColumnAttenuation
            // 
            this.ColumnAttenuation.Text = "Затухание (дБ)";
            this.ColumnAttenuation.Width = 110;
            // 
            // ColumnSlope
            // 
            this.ColumnSlope.Text = "Потери (дБ/км)";
            this.ColumnSlope.Width = 109;
            // 
            // Reflectance
            // 
            this.Reflectance.Text = "Коэффициент отражения";
            this.Reflectance.Width = 182;
            // 
            // ColumnComment
            // 
            this.ColumnComment.Text = "Комментарий";
            this.ColumnComment.Width = 108;
            // 
            // vScrollBar1
            // 
            this.vScrollBar1.Dock = System.Windows.Forms.DockStyle.Right;
            this.vScrollBar1.LargeChange = 1;
            this.vScrollBar1.Location = new System.Drawing.Point(733, 0);
            this.vScrollBar1.Maximum = 0;
            this.vScrollBar1.Name = "vScrollBar1";
            this.vScrollBar1.Size = new System.Drawing.Size(21, 289);
            this.vScrollBar1.TabIndex = 1;
            this.vScrollBar1.Visible = false;
            this.vScrollBar1.Scroll += new System.Windows.Forms.ScrollEventHandler(this.vScrollBar1_Scroll);
            // 
            // hScrollBar1
            // 
            this.hScrollBar1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.hScrollBar1.LargeChange = 1;
            this.hScrollBar1.Location = new System.Drawing.Point(0, 289);
            this.hScrollBar1.Maximum = 0;
            this.hScrollBar1.Name = "hScrollBar1";
            this.hScrollBar1.Size = new System.Drawing.Size(754, 23);
            this.hScrollBar1.TabIndex = 0;
            this.hScrollBar1.Visible = false;
            this.hScrollBar1.Scroll += new System.Windows.Forms.ScrollEventHandler(this.hScrollBar1_Scroll);
            // 
            // toolStripButton1
            // 
            this.toolStripButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton1.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton1.Image")));
            this.toolStripButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton1.Name = "toolStripButton1";
            this.toolStripButton1.Size = new System.Drawing.Size(23, 22);
            this.toolStripButton1.Text = "toolStripButton1";
            // 
            // toolStripButton2
            // 
            this.toolStripButton2.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton2.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton2.Image")));
            this.toolStripButton2.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton2.Name = "toolStripButton2";
            this.toolStripButton2.Size = new System.Drawing.Size(23, 22);
            this.toolStripButton2.Text = "toolStripButton2";
            // 
            // toolStripButton3
            // 
            this.toolStripButton3.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton3.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton3.Image")));
            this.toolStripButton3.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton3.Name = "toolStripButton3";
            this.toolStripButton3.Size = new System.Drawing.Size(23, 22);
            this.toolStripButton3.Text = "toolStripButton3";
            // 
            // StatusPanel
            // 
            this.StatusPanel.BackColor = System.Drawing.SystemColors.Control;
            this.StatusPanel.GripStyle = System.Windows.Forms.ToolStripGripStyle.Visible;
            this.StatusPanel.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ProgressBar,
            this.LRegim,
            this.toolStripStatusLabel3,
            this.A,
            this.LCursorA,
            this.B,
            this.LCursorB});
            this.StatusPanel.Location = new System.Drawing.Point(0, 316);
            this.StatusPanel.Name = "StatusPanel";
            this.StatusPanel.Padding = new System.Windows.Forms.Padding(1, 0, 10, 0);
            this.StatusPanel.Size = new System.Drawing.Size(1012, 29);
            this.StatusPanel.TabIndex = 3;
            this.StatusPanel.Text = "StatusPanel";
            // 
            // ProgressBar
            // 
            this.ProgressBar.Maximum = 10;
            this.ProgressBar.Name = "ProgressBar";
            this.ProgressBar.Size = new System.Drawing.Size(75, 23);
            this.ProgressBar.Step = 1;
            // 
            // LRegim
            // 
            this.LRegim.AutoSize = false;
            this.LRegim.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.LRegim.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.LRegim.Margin = new System.Windows.Forms.Padding(5, 2, 0, 0);
            this.LRegim.Name = "LRegim";
            this.LRegim.Size = new System.Drawing.Size(45, 27);
            this.LRegim.Text = "2P";
            // 
            // toolStripStatusLabel3
            // 
            this.toolStripStatusLabel3.AutoSize = false;
            this.toolStripStatusLabel3.BackColor = System.Drawing.Color.PaleGreen;
            this.toolStripStatusLabel3.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.All;
            this.toolStripStatusLabel3.BorderStyle = System.Windows.Forms.Border3DStyle.Bump;
            this.toolStripStatusLabel3.Name = "toolStripStatusLabel3";
            this.toolStripStatusLabel3.Size = new System.Drawing.Size(190, 24);
            this.toolStripStatusLabel3.Text = "13.3 dB";
            this.toolStripStatusLabel3.TextChanged += new System.EventHandler(this.toolStripStatusLabel3_TextChanged);
            // 
            // A
            // 
            this.A.AutoSize = false;
            this.A.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.All;
            this.A.BorderStyle = System.Windows.Forms.Border3DStyle.Raised;
            this.A.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.A.Margin = new System.Windows.Forms.Padding(10, 3, 0, 2);
            this.A.Name = "A";
            this.A.Size = new System.Drawing.Size(24, 24);
            this.A.Text = "A";
            this.A.Click += new System.EventHandler(this.A_Click);
            // 
            // LCursorA
            // 
            this.LCursorA.AutoSize = false;
            this.LCursorA.BackColor = System.Drawing.Color.PaleGreen;
            this.LCursorA.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.All;
            this.LCursorA.BorderStyle = System.Windows.Forms.Border3DStyle.Bump;
            this.LCursorA.Name = "LCursorA";
            this.LCursorA.Size = new System.Drawing.Size(190, 24);
            this.LCursorA.Text = "1001.1 m; -20.05 dB";
            // 
            // B
            // 
            this.B.AutoSize = false;
            this.B.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.All;
            this.B.BorderStyle = System.Windows.Forms.Border3DStyle.Raised;
            this.B.Margin = new System.Windows.Forms.Padding(10, 3, 0, 2);
            this.B.Name = "B";
            this.B.Size = new System.Drawing.Size(24, 24);
            this.B.Text = "B";
            this.B.Click += new System.EventHandler(this.B_Click);
            // 
            // LCursorB
            // 
            this.LCursorB.AutoSize = false;
            this.LCursorB.BackColor = System.Drawing.Color.PaleGreen;
            this.LCursorB.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.All;
            this.LCursorB.BorderStyle = System.Windows.Forms.Border3DStyle.Bump;
            this.LCursorB.Name = "LCursorB";
            this.LCursorB.Size = new System.Drawing.Size(190, 24);
            this.LCursorB.Text = "2005.5 m; -7.62 dB";
            // 
            // ChildWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(1012, 345);
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.StatusPanel);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.Margin = new System.Windows.Forms.Padding(2);
            this.MinimumSize = new System.Drawing.Size(300, 200);
            this.Name = "ChildWindow";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "ChildWindow";
            this.SizeChanged += new System.EventHandler(this.ChildWindow_SizeChanged);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.ChildWindow_KeyUp);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ChildWindow_KeyDown);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.splitContainer2.Panel1.ResumeLayout(false);
            this.splitContainer2.Panel2.ResumeLayout(false);
            this.splitContainer2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.Table1)).EndInit();
            this.panel1.ResumeLayout(false);
            this.StatusPanel.ResumeLayout(false);
            this.StatusPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        #region _Get&Set Params_
        #region ~GetSet

        //\DESRIPTION               Grid on Graph is ON or OFF
        
        public bool GetSetGrid
        {
            get
            {
                // Read by DrawYAxis and DrawXAxis to decide on grid lines; a change shows on the
                // next redraw.
                return (bool)GridLocal;
            }
            set
            {
                GridLocal = value;
            }
        }

        //\DESRIPTION               TRUE - if ScaleMode is on
        public bool GetSetScaleChecked
        {
            get
            {
                // Backed by a static field, so the value is shared by every ChildWindow.
                return ScaleChecked;
            }
            set
            {
                ScaleChecked = value;
            }
        }
        #endregion

        #endregion

        #region _Calculate_

        //\DESRIPTION       Convert point(PARAM(pixcel)) into distance in metres
        private decimal GetLPostion(int C)
        {
            // Distance of column C from the trace start: the unscrolled column C − 30 is scaled by
            // P_DS × Module1.cpn and divided by 1e9 × GetSetDec × P_GI. Column 30 gives 0 and the
            // result grows linearly, so callers add firstX to a screen column first.
            decimal L = System.Convert.ToDecimal((float)((float)info[curOTDR].P_DS * Module1.cpn * System.Convert.ToSingle(C - 30)));
            decimal dc = System.Convert.ToDecimal((float)(1e+09 * info[curOTDR].GetSetDec * System.Convert.ToSingle(info[curOTDR].P_GI)));
            decimal dk;
            dk = L / dc;
            return dk;
        }

        //\DESRIPTION       RETURN number of point for diplay Unit measure Digits for Cursor REF, LSA
        private byte GetResolution()
        {
            int k;
            decimal koef;
            k = 1000;
            // koef is the distance of one sample at decimation 1, the GetLPostion formula for one
            // column with GetSetDec 1.
            decimal kt = System.Convert.ToDecimal((float)(1e+09 * (float)info[curOTDR].P_GI));
            koef = System.Convert.ToDecimal((float)((float)info[curOTDR].P_DS * Module1.cpn)) / kt; // in metrs

            // Coarser samples get fewer decimals: over 1000 gives 1, over 100 gives 2, over 10
            // gives 3, over 1 gives 4, otherwise 5. DrawToBuffer2 uses this many decimals for km
            // and three fewer, at least 0, for metres.
            if (koef > k)
                return 1;
            else if (koef > 100)
                return 2;
            else if (koef > 10)
                return 3;
            else if (koef > 1)
                return 4;
            else
                return 5;

        }

        #endregion

        #region #OTDR

        #region ~Draw OTDR
        //\DESRIPTION       This funcition mean view the extra-information to CurrntChidlWindow
        private void DrawToBuffer2(Graphics g)
        {
            SolidBrush sb, sb2;
            int wlength = 1000;

            // Pens, brushes and fonts are created on each paint and disposed at the end, since
            // this runs on every Refresh.
            Pen redPen = new Pen(Color.Red);
            Pen redPen2 = new Pen(Color.Black);
            Pen redDash = new Pen(Color.Red);


            // A is drawn with 8-on, 4-off dashes and B and the fit lines with 4-on, 8-off dashes,
            // so the two cursors look different.
            float[] dashValues = { 8, 4 };
            redDash.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
            redDash.DashPattern = dashValues;

            dashValues[0] = 4; dashValues[1] = 8;
            Pen redDash2 = new Pen(Color.Red);
            redDash2.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
            redDash2.DashPattern = dashValues;

            // Translucent green for the cursor tags and the scale rectangle, light yellow for the
            // probe box.
            sb = new SolidBrush(Color.FromArgb(128, 100, 180, 100));
            sb2 = new SolidBrush(Color.LightYellow);
            SolidBrush px = new SolidBrush(Color.Black);
            Font drawFont = new Font("Arial", 6);
            Font drawFont2 = new Font("Arial", 8);
            // The probe line follows the mouse; while no button is held a box also shows the
            // distance, the dB value and the side of A and B.
            if (TempCursorVisible)
            {
                g.DrawLine(redPen, TempCursorX, 20, TempCursorX, GraphP.Height - N_ADDFORY);
                if (!DrawRectScale)
                {
                    String d;
                    ResourceManager str = new ResourceManager("VisaViewer.str", Assembly.GetExecutingAssembly());
                    float wSize;

                    int temp5 = TempCursorX, temp6 = TempCursorY;

                    decimal temp;

                    // The distance under the probe uses the unscrolled column; from 1000 m on it
                    // is given in km.
                    temp = GetLPostion((int)TempCursorX + firstX);
                   
                    if (temp >= wlength)
                        d = (decimal.Round(temp / wlength, GetResolution()) + " " + str.GetString("rkilometers") + "; ");
                    else
                        d = (decimal.Round(temp, (Int32)Math.Max(GetResolution() - 3, 0)) + " " + str.GetString("rmeters") + "; ");

                    // The dB value at the probe's sample, rounded to 3 decimals.
                    d += (Math.Round((double)info[curOTDR].GetdBInArray(TempCursorX + firstX - 30), 3) + " " + str.GetString("rdecibel"));
                    // "<A" means A lies left of the probe, "A>" at or right of it; the same for B.
                    String s = (GetSetCursorA < TempCursorX ? "<A; " : "A>; ") + (GetSetCursorB < TempCursorX ? "<B" : "B>");
                    
                    // The box is as wide as the wider of its two texts.
                    wSize = (g.MeasureString(d, drawFont2).Width > g.MeasureString(s, drawFont2).Width ?
                                                        g.MeasureString(d, drawFont2).Width :
                                                        g.MeasureString(s, drawFont2).Width);

                    int wd = (int)wSize;
                    // The box is shifted left or up to stay inside the panel.
                    if (temp5 +wd + 7> GraphP.Width)
                        temp5 = GraphP.Width - (wd + 7);
                    if (temp6 + 35 > GraphP.Height) temp6 = GraphP.Height - 35;

                    Rectangle rx = new Rectangle(new Point(1+temp5, temp6), new Size(wd+6, 35));
                    g.FillRectangle(sb2, rx);
                    g.DrawRectangle(redPen2, rx);


                    g.DrawString(s, drawFont2, px, new RectangleF(new PointF(5 + temp5, 19 + temp6), new SizeF(wd + 1, 35)));
                    g.DrawString(d, drawFont2, px, new RectangleF(new PointF(5 + temp5, 5 + temp6), new SizeF(wd + 1, 35)));
                }
                else
                {
                    // While a button is held the tooltip is hidden; in scale mode the rectangle
                    // from the press point to the mouse is outlined and then filled translucently.
                    toolTip1.Hide(GraphP);
                    if (ScaleChecked && DrawRectScale == true)
                    {
                        int heibyte, weibyte, yB1, xB1;
                        if (XYMouse1.Y < XYMouse2.Y)
                            heibyte = XYMouse2.Y - XYMouse1.Y;
                        else heibyte = XYMouse1.Y - XYMouse2.Y;
                        if (XYMouse1.X < XYMouse2.X)
                            weibyte = XYMouse2.X - XYMouse1.X;
                        else weibyte = XYMouse1.X - XYMouse2.X;
                        if (XYMouse1.Y < XYMouse2.Y)
                            yB1 = XYMouse1.Y;
                        else yB1 = XYMouse2.Y;
                        if (XYMouse1.X < XYMouse2.X)
                            xB1 = XYMouse1.X;
                        else xB1 = XYMouse2.X;
                        g.DrawRectangle(redPen, xB1, yB1, weibyte, heibyte);
                        if (XYMouse1.Y < XYMouse2.Y)
                            heibyte = XYMouse2.Y - XYMouse1.Y;
                        else heibyte = XYMouse1.Y - XYMouse2.Y;
                        if (XYMouse1.X < XYMouse2.X)
                            weibyte = XYMouse2.X - XYMouse1.X;
                        else weibyte = XYMouse1.X - XYMouse2.X;
                        if (XYMouse1.Y < XYMouse2.Y)
                            yB1 = XYMouse1.Y;
                        else yB1 = XYMouse2.Y;
                        if (XYMouse1.X < XYMouse2.X)
                            xB1 = XYMouse1.X;
                        else xB1 = XYMouse2.X;

                        g.FillRectangle(sb, xB1, yB1, weibyte, heibyte);
                    }
                }
            }

            // Outside 5P, A and B are drawn only right of the margin, so a cursor scrolled out to
            // the left disappears.
            if (regim != 1)
            {
                if (GetSetCursorA >= 30)
                    g.DrawLine(redDash, GetSetCursorA, 20, GetSetCursorA, GraphP.Height - N_ADDFORY);
                if (GetSetCursorB >= 30)
                    g.DrawLine(redDash2, GetSetCursorB, 20, GetSetCursorB, GraphP.Height - N_ADDFORY);
                int down;
                // When A and B are within 20 pixels the B tag moves 15 pixels lower so the tags
                // don't overlap.
                if (Module1.abs(GetSetCursorA - GetSetCursorB) > 20) down = N_ADDFORYMAX;
                else down = N_ADDFORYMAX + 15;
                if (GetSetCursorA >= 30)
                {
                    // Near the right edge a tag is drawn left of its line so it stays visible.
                    if (GetSetCursorA + 10 < GraphP.Width)
                    {
                        g.FillRectangle(sb, new Rectangle(new Point(GetSetCursorA, N_ADDFORYMAX), new Size(11, 11)));
                        g.DrawString("A", drawFont, px, new RectangleF(new PointF(GetSetCursorA + 2, 21), new SizeF(10, 10)));
                    }
                    else
                    {
                        g.FillRectangle(sb, new Rectangle(new Point(GetSetCursorA - 10, N_ADDFORYMAX), new Size(11, 11)));
                        g.DrawString("A", drawFont, px, new RectangleF(new PointF(GetSetCursorA - 8, 21), new SizeF(10, 10)));
                    }
                }
                if (GetSetCursorB >= 30)
                {
                    if (GetSetCursorB + 10 < GraphP.Width)
                    {
                        g.FillRectangle(sb, new Rectangle(new Point(GetSetCursorB, down), new Size(11, 11)));
                        g.DrawString("B", drawFont, px, new RectangleF(new PointF(GetSetCursorB + 2, down + 1), new SizeF(10, 10)));
                    }
                    else
                    {
                        g.FillRectangle(sb, new Rectangle(new Point(GetSetCursorB - 10, down), new Size(11, 11)));
                        g.DrawString("B", drawFont, px, new RectangleF(new PointF(GetSetCursorB - 8, down + 1), new SizeF(10, 10)));
                    }
                }

                // In LSA mode with a valid fit the line −a1·x − b1 is drawn from A to B on the
                // trace's vertical scale, x being the unscrolled column.
                if (regim == 4 && drawLSAline)
                {
                    int lastPointDb = GraphP.Height - N_ADDFORYMAX - N_ADDFORY;
                    int LSAP2 = (int)(N_ADDFORYMAX + ((float)lastPointDb *
                                      ((float)(-a1 * (GetSetCursorA - 30 + firstX) - b1)) /
                                      (DbMax[curOTDR] - DbMin[curOTDR]) + 0.5) *
                                       kosY) - firstY;

                    int LSAP1 = (int)(N_ADDFORYMAX + ((float)lastPointDb *
                                      ((float)(-a1 * (GetSetCursorB - 30 + firstX) - b1)) /
                                      (DbMax[curOTDR] - DbMin[curOTDR]) + 0.5) *
                                       kosY) - firstY;

                    g.DrawLine(redDash2, GetSetCursorA, LSAP2, GetSetCursorB, LSAP1);
                }
            }
            else
            {
                // 5P: the main cursor uses the A dash; LL and LR carry tags 1 and 2 left of their
                // lines, RL and RR tags 3 and 4 right of theirs unless at the right edge.
                if (GetSetCursorM >= 30)
                    g.DrawLine(redDash, GetSetCursorM, 20, GetSetCursorM, GraphP.Height - N_ADDFORY);

                if (GetSetCursorLL >= 30)
                {
                    g.DrawLine(redDash2, GetSetCursorLL, 20, GetSetCursorLL, GraphP.Height - N_ADDFORY);
                    g.FillRectangle(sb, new Rectangle(new Point(GetSetCursorLL - 10, N_ADDFORYMAX), new Size(10, 10)));
                    g.DrawString("1", drawFont, px, new RectangleF(new PointF(GetSetCursorLL - 8, 21), new SizeF(10, 10)));
                }
                if (GetSetCursorLR >= 30)
                {
                    g.DrawLine(redDash2, GetSetCursorLR, 20, GetSetCursorLR, GraphP.Height - N_ADDFORY);
                    g.FillRectangle(sb, new Rectangle(new Point(GetSetCursorLR - 10, N_ADDFORYMAX + 10), new Size(10, 10)));
                    g.DrawString("2", drawFont, px, new RectangleF(new PointF(GetSetCursorLR - 8, 31), new SizeF(10, 10)));
                }
                if (GetSetCursorRL >= 30)
                {
                    g.DrawLine(redDash2, GetSetCursorRL, 20, GetSetCursorRL, GraphP.Height - N_ADDFORY);
                    if (GetSetCursorRL + 10 < GraphP.Width)
                    {
                        g.FillRectangle(sb, new Rectangle(new Point(GetSetCursorRL, N_ADDFORYMAX), new Size(10, 10)));
                        g.DrawString("3", drawFont, px, new RectangleF(new PointF(GetSetCursorRL + 2, 21), new SizeF(10, 10)));
                    }
                    else
                    {
                        g.FillRectangle(sb, new Rectangle(new Point(GetSetCursorRL - 10, N_ADDFORYMAX), new Size(10, 10)));
                        g.DrawString("3", drawFont, px, new RectangleF(new PointF(GetSetCursorRL - 8, 21), new SizeF(10, 10)));
                    }
                }
                if (GetSetCursorRR >= 30)
                {
                    g.DrawLine(redDash2, GetSetCursorRR, 20, GetSetCursorRR, GraphP.Height - N_ADDFORY);
                    if (GetSetCursorRR + 10 < GraphP.Width)
                    {
                        g.FillRectangle(sb, new Rectangle(new Point(GetSetCursorRR, N_ADDFORYMAX + 10), new Size(10, 10)));
                        g.DrawString("4", drawFont, px, new RectangleF(new PointF(GetSetCursorRR + 2, 31), new SizeF(10, 10)));
                    }
                    else
                    {
                        g.FillRectangle(sb, new Rectangle(new Point(GetSetCursorRR - 10, N_ADDFORYMAX + 10), new Size(10, 10)));
                        g.DrawString("4", drawFont, px, new RectangleF(new PointF(GetSetCursorRR - 8, 31), new SizeF(10, 10)));
                    }
                }
                // The two fit lines are drawn between their cursor pairs: a1, b1 over LL to LR and
                // a2, b2 over RL to RR, as Count_5P computed them.
                int lastPointDb = GraphP.Height - N_ADDFORYMAX - N_ADDFORY;
                int LSM1 =  (int)(N_ADDFORYMAX + ((float)lastPointDb *
                                  ((float)(-a1 * (GetSetCursorLL - 30 + firstX) - b1)) /
                                  (DbMax[curOTDR] - DbMin[curOTDR]) + 0.5) *
                                   kosY) - firstY;
                int LSM2 =  (int)(N_ADDFORYMAX + ((float)lastPointDb *
                                  ((float)(-a1 * (GetSetCursorLR - 30 + firstX) - b1)) /
                                  (DbMax[curOTDR] - DbMin[curOTDR]) + 0.5) *
                                   kosY) - firstY;
                int LSM3 =  (int)(N_ADDFORYMAX + ((float)lastPointDb *
                                  ((float)(-a2 * (GetSetCursorRL - 30 + firstX) - b2)) /
                                  (DbMax[curOTDR] - DbMin[curOTDR]) + 0.5) *
                                   kosY) - firstY;
                int LSM4 =   (int)(N_ADDFORYMAX + ((float)lastPointDb *
                                  ((float)(-a2 * (GetSetCursorRR - 30 + firstX) - b2)) /
                                  (DbMax[curOTDR] - DbMin[curOTDR]) + 0.5) *
                                   kosY) - firstY;

                g.DrawLine(redDash2, GetSetCursorLL, LSM1, GetSetCursorLR, LSM2);
                g.DrawLine(redDash2, GetSetCursorRL, LSM3, GetSetCursorRR, LSM4);

            }

            // Every GDI object made above is released here.
            redPen.Dispose();
            sb.Dispose();
            px.Dispose();
            drawFont.Dispose();
            redDash.Dispose();
            redPen2.Dispose();
            sb2.Dispose();
            drawFont2.Dispose();
            redDash2.Dispose();
        }

        //\DESRIPTION       Cursor "A" Coordinate in pixcels Inset FirstScaleX 30 pixcels
        public int GetSetCursorA
        {
            // Getter: X1 × GetSetDec rounded, plus the margin, minus firstX. With GetSetDec 2 and
            // firstX 100, column 130 stores X1 = 100 and reads back as 130; after firstX becomes 0
            // the same sample reads as 230.
            get
            { return (int)(Math.Round(X1 * info[curOTDR].GetSetDec) + 30 - firstX); }
            // Setter: the inverse mapping, so writing a column and reading it back returns it up
            // to rounding.
            set
            { X1 = (float)(value - 30 + firstX) / (float)info[curOTDR].GetSetDec; }
        }

        //\DESRIPTION       Cursor "B" Coordinate in pixcels
        public int GetSetCursorB
        {
            // Same mapping as GetSetCursorA, on X2.
            get
            { return (int)(Math.Round(X2 * info[curOTDR].GetSetDec) + 30 - firstX); }
            set
            { X2 = (float)(value - 30 + firstX) / (float)info[curOTDR].GetSetDec; }
        }

        //\DESRIPTION       Cursor "M" Coordinate in pixcels
        public int GetSetCursorM
        {
            // Same mapping on Xm, the 5P main cursor.
            get
            { return (int)(Math.Round(Xm * info[curOTDR].GetSetDec) + 30 - firstX); }
            set
            { Xm = (float)(value - 30 + firstX) / (float)info[curOTDR].GetSetDec; }
        }

        //\DESRIPTION       Cursor "LL" Coordinate in pixcels
        public int GetSetCursorLL
        {
            // Same mapping on Xll.
            get
            { return (int)(Math.Round(Xll * info[curOTDR].GetSetDec) + 30 - firstX); }
            set
            { Xll = (float)(value - 30 + firstX) / (float)info[curOTDR].GetSetDec; }
        }

        //\DESRIPTION       Cursor "LR" Coordinate in pixcels
        public int GetSetCursorLR
        {
            // Same mapping on Xlr.
            get
            { return (int)(Math.Round(Xlr * info[curOTDR].GetSetDec) + 30 - firstX); }
            set
            { Xlr = (float)(value - 30 + firstX) / (float)info[curOTDR].GetSetDec; }
        }

        //\DESRIPTION       Cursor "RL" Coordinate in pixcels
        public int GetSetCursorRL
        {
            // Same mapping on Xrl.
            get
            { return (int)Math.Round(Xrl * info[curOTDR].GetSetDec) + 30 - firstX; }
            set
            { Xrl = (float)(value - 30 + firstX) / (float)info[curOTDR].GetSetDec; }
        }

        //\DESRIPTION       Cursor "RR" Coordinate in pixcels
        public int GetSetCursorRR
        {
            // Same mapping on Xrr.
            get
            { return (int)(Math.Round(Xrr * info[curOTDR].GetSetDec) + 30 - firstX); }
            set
            { Xrr = (float)(value - 30 + firstX) / (float)info[curOTDR].GetSetDec; }
        }

        //\DESRIPTION      To draw main graphics (OTDR graphics, Graph, EventMarker)
        public void DrawToBuffer()
        {
            #region #INIT_P&Graph&Brush

            int p = 0, @as = 0;
            const int wlength = 1000;

            // Draws into the off-screen buffer; the result shows only after GraphP.Refresh, whose
            // paint handler renders the buffer.
            Graphics g = buff.Graphics;

            int i, k;
            Pen bp;

            SolidBrush sb = new SolidBrush(Color.FromArgb(128, 100, 180, 100));

            bp = null;

            byte eventImageIndex;

            ResourceManager str = new ResourceManager("VisaViewer.str", Assembly.GetExecutingAssembly());
            char[] ss;

            #endregion

            #region #BEGIN_OTDR

            // The buffer is cleared to the panel color, so each call redraws everything it holds.
            g.Clear(GraphP.BackColor);
            Rectangle otbl = new Rectangle(new Point(0,0),new Size(GraphP.Width,GraphP.Height));

            bp = new Pen(Color.Black);

            #region @DrawEvents

            // Event icons of the current trace go below the plot at each event's column.
            if (info[curOTDR] != null)
                if (info[curOTDR].P_TNKE != 0)
                    for (i = 0; i < info[curOTDR].P_TNKE; i++)
                    {
                       // The event's sample is 10000 × P_EPT / P_DS, its column sample × GetSetDec
                       // + 30 − firstX: P_DS 50000 and P_EPT 1500 give sample 300, and with
                       // GetSetDec 2 and firstX 100 column 530.
                       float wx = (float)(10000 * ((float)info[curOTDR].P_EPT[i] / (float)info[curOTDR].P_DS));
                       int wX = Convert.ToInt32((float)wx * (float)info[curOTDR].GetSetDec) + 30 - firstX;
                       int wY = Convert.ToInt32(N_ADDFORYMAX +((float)info[curOTDR].P_DbData[Module1.abs(Convert.ToInt32(wx))] *
                                        (Convert.ToSingle(GraphP.Height) - N_ADDFORYMAX - N_ADDFORY) /
                                        (1000f * (DbMax[curOTDR] - DbMin[curOTDR])) + 0.5) * kosY) - firstY;
                        
                        // The event code picks the icon: second character 'E' gives 3, first
                        // character '0' gives 0 or 1 by the sign of P_EL, anything else 2.
                        // FillEventTable and printing use the same rule.
                        ss = new char[2];
                        info[curOTDR].P_EC[i].CopyTo(0, ss, 0, 2);
                        if (ss[1] == 'E')
                            eventImageIndex = 3;
                        else if (ss[0] == '0')
                        {
                            if (info[curOTDR].P_EL[i] >= 0)
                                eventImageIndex = 0;
                            else eventImageIndex = 1;
                        }
                        else eventImageIndex = 2;

                        // The icon is centred on the event column, 6 pixels to each side.
                        g.DrawImage(imageList1.Images[eventImageIndex], wX - 6,
                                                                        GraphP.Height - N_ADDFORY);

                    }
            #endregion

            #region @DrawAxes
            // Axes and grid are drawn before the traces so the traces lie over the grid.
            DrawYAxis(g);
            DrawXAxis(g);
            #endregion

            #region @DrawRef

            #region @FilteredGraphics
            // Each loaded slot is drawn while P_Show is on, the measurement only once wasMeasured
            // is set.
            for (k = 0; k != N_OTDRMAX + 1; k++)
                if (info[k] != null)
                {
                    if (k != N_OTDRMAX || wasMeasured)
                    {
                        if (info[k].P_Show)
                            if (info[k].XYData != null)
                            {
                                Color ggg = info[k].P_GraphColor;
                                // Alpha 180 lets overlapping traces show through each other.
                                Color kkk = Color.FromArgb(180, ggg);

                                bp.Color = kkk;

                                float fff = info[k].XYData.Length;

                                Size gsgs = new Size(GraphP.Width - 30, GraphP.Height - N_ADDFORYMAX - N_ADDFORY);
                                Point ppds = new Point(30, N_ADDFORYMAX);
                        
                                Rectangle rec = new Rectangle(ppds, gsgs);

                                // The clip keeps the traces inside the plot area; it stays set
                                // after the loop, which is why RedrawGraph resets it before the
                                // next call.
                                g.Clip = new Region(rec);

                                // Each XYData entry i is drawn at column i + 30 as a vertical
                                // segment between the two rows held in its X and Y fields.
                                for (i = 0; i < Convert.ToInt32(fff); i++)
                                {
                                    int ji;
                                    ji = i + 30;
                                    g.DrawLine(bp, ji, info[k].XYData[i].X,
                                                        ji, info[k].XYData[i].Y);
                                }

                                g.Clip.Dispose();
                            }
                    }
                }
            #endregion

            #endregion

            #region @DrawTrace
            // Draw EvenLine
            if (info[curOTDR] != null && info[curOTDR].P_TNKE != 0)
            {
                 // Current trace only: a red T-marker on the trace at each event, with its
                 // distance in km and loss in dB written vertically below it.
                 bp.Color = Color.Red;
                 sb.Color = Color.Red;

                 Font drawFont2 = new Font("Arial", 7f);
                 StringFormat strFormat2 = new StringFormat();
                 strFormat2.FormatFlags = StringFormatFlags.DirectionVertical;
                        for (i = 0; i < info[curOTDR].P_TNKE; i++)
                        {
                            float wix = (float)(10000 * ((float)info[curOTDR].P_EPT[i] / (float)info[curOTDR].P_DS));
                            int wiX = Convert.ToInt32((float)wix * (float)info[curOTDR].GetSetDec) + 30 - firstX;
                            // wiY puts the marker on the trace: raw sample × plot height / (1000 ×
                            // dB span), plus 0.5, times kosY, from row 20, minus firstY.
                            int wiY = Convert.ToInt32(N_ADDFORYMAX + ((float)info[curOTDR].P_DbData[Module1.abs(Convert.ToInt32(wix))] *
                                             (Convert.ToSingle(GraphP.Height) - N_ADDFORYMAX - N_ADDFORY) /
                                             (1000f * (DbMax[curOTDR] - DbMin[curOTDR])) + 0.5) * kosY) - firstY;

                            g.DrawLine(bp, wiX, wiY + 10, wiX, wiY - 10);
                            g.DrawLine(bp, wiX - 5, wiY + 10, wiX + 5, wiY + 10);

                            decimal xp, zg;
                            String temp1, temp2, temp3;
                            zg = (decimal)wlength;
                            // The distance is taken at the marker's unscrolled column and shown in
                            // km to 3 decimals.
                            xp = decimal.Round(GetLPostion(wiX + firstX) / zg, 3);
                            temp1 = Convert.ToString(xp);

                            // P_EL and P_ACI are kept in thousandths: 350 shows as 0.35.
                            temp2 = Convert.ToString((Convert.ToSingle((float)info[curOTDR].P_EL[i]) / wlength));

                            temp3 = Convert.ToString((Convert.ToSingle((float)info[curOTDR].P_ACI[i]) / wlength));

                            String s = temp1 + " " + str.GetString("rkilometers") + ", " + temp2 + " " + str.GetString("rdecibel");
                            g.DrawString(s, drawFont2, sb, wiX - 6, wiY + 15, strFormat2);

                            // From the second event on, the attenuation between this event and the
                            // previous one is written midway between them, 15 pixels above the
                            // higher marker.
                            if (i != 0)
                            {
                                int tempX, tempY;
                                if (wiX < p) tempX = wiX;
                                else tempX = p;

                                if (wiY < @as) tempY = wiY;
                                else tempY = @as;

                                g.DrawString(temp3 + " " + str.GetString("rdbdivkm"), drawFont2, sb, Convert.ToSingle(tempX + Module1.abs(wiX - p) / 2), tempY - 15);
                            }

                            // p and @as keep the previous marker for the next midpoint.
                            p = wiX; @as = wiY;
                        }
                 drawFont2.Dispose();
                 strFormat2.Dispose();
            }
            #endregion 

            #endregion

            bp.Dispose();
            sb.Dispose();
        }

        //\DESRIPTION           Update All Maps
        public void RedrawMaps()
        {
            // Repaints every existing map so its rectangle follows the current view.
            for(int u =0;u != N_OTDRMAX+1; u++)
                if(MapPanel[u] != null)
                    MapPanel[u].Refresh();
        }

        //\DESRIPTION      To update Main Graph with MAIN Buffer
        private void GraphPanel_Paint(object sender, PaintEventArgs e)
        {
            // Rendering the buffer and then drawing the overlay on the same Graphics keeps the
            // cursors on top.
            buff.Render(e.Graphics);
            DrawToBuffer2(e.Graphics);
        }

        //\DESRIPTION      To update MiniGraphs with MAIN Buffer
        private void MapPanel_Paint(object sender, PaintEventArgs e)
        {
            // File slots draw their own map; DrawMap recomputes their map data itself.
            for (byte i = 0; i != N_OTDRMAX; i++)
                if (sender == MapPanel[i])
                    DrawMap(e.Graphics, i);

            // The measurement's map data is recomputed here instead, on the measurement's own dB
            // span, except while firstX is above 1 and the horizontal scroll range is below 2.
            if (sender == MapPanel[N_OTDRMAX])
                if ((float)firstX > 1 && hScrollBar1.Maximum < 2)
                { }
                else
                {
                    info[N_OTDRMAX].SetMapData(MapPanel[N_OTDRMAX].Height, DbMin[N_OTDRMAX], DbMax[N_OTDRMAX], MapPanel[N_OTDRMAX].Width);
                    DrawMap(e.Graphics, N_OTDRMAX);
                }
        }
        private void CountFirstXY(int i, int x0, int y0, int w, int h, int eX, int eY)
        {
            float dDB;
            // Only when the view rectangle is narrower than the map and the view is zoomed: the
            // rectangle is centred on the click, its left edge kept at 0 or more.
            if (w < MapPanel[i].Width && kosX != 1)
            {
                x0 = (eX - w / 2 > 0 ? eX - w / 2 : 0);
                // A map pixel becomes a zoomed offset: since the scroll range is (kosX − 1) ×
                // columns, firstX is x0 × columns × kosX / map width. A 250-pixel map, 500
                // columns, kosX 4 and x0 = 50 give 400.
                if (i == curOTDR)
                    firstX = (int)((float)x0 * (float)hScrollBar1.Maximum * kosX / ((float)MapPanel[i].Width * (kosX - 1)));
                else
                {
                    // Another slot's map is drawn on that trace's own length, so kf, the ratio of
                    // the current trace's P_TNDP × P_DS to that trace's, converts between them.
                    float kf = (float)info[curOTDR].P_TNDP * (float)info[curOTDR].P_DS / ((float)info[i].P_TNDP * (float)info[i].P_DS);
                    firstX = (int)((float)x0 * (float)hScrollBar1.Maximum * kosX / ((float)MapPanel[i].Width * (kosX - 1) * kf));
                }
                // The result is clamped to the scroll range before the bar takes it.
                if (firstX < 0) firstX = 0;
                if (firstX > hScrollBar1.Maximum) firstX = hScrollBar1.Maximum;
                hScrollBar1.Value = firstX;
            }
            // The vertical offset follows the same rule, with the ratio of the DbMax values for
            // another slot.
            if (h < MapPanel[i].Height && kosY != 1)
            {
                y0 = (eY - h / 2 > 0 ? eY - h / 2 : 0);
                if (i == curOTDR)
                    firstY = (int)((float)y0 * (float)vScrollBar1.Maximum * kosY / ((float)MapPanel[i].Height * (kosY - 1)));
                else
                {
                    dDB = ((float)DbMax[curOTDR] / (float)DbMax[i]);

                    firstY = (int)((float)y0 * (float)vScrollBar1.Maximum * kosY / ((float)MapPanel[i].Height * (kosY - 1) * dDB));
                }
                if (firstY < 0) firstY = 0;
                if (firstY > vScrollBar1.Maximum) firstY = vScrollBar1.Maximum;
                vScrollBar1.Value = firstY;
            }
        }
        private void MapPanel_MouseUp(object sender, MouseEventArgs e)
        {
            // Ends a map drag.
            mapDown = false;
        }
        private void MapPanel_MouseLeave(object sender, EventArgs e)
        {
            // Leaving the map also ends the drag, so a drag can't continue outside it.
            mapDown = false;
        }
        public void MapPanelRef(int idx)
        {
            // Repaints the map of slot idx only.
            MapPanel[idx].Refresh();
        }
        public object GetInfoClassMeasure()
        {
            // The measurement slot, which may be null.
            return info[N_OTDRMAX];
        }
        public void SetDbMinMax(float min, float max, int n)
        {
            // Sets the dB span used to draw slot n; nothing is redrawn here.
            DbMin[n] = min;
            DbMax[n] = max;
        }

        //\DESRIPTION      Redraw Graph when its size changed
        private void GraphPanel_Resize(object sender, EventArgs e)
        {
            // A new panel size needs a new buffer, hence RedrawGraph(true).
            RedrawGraph(true);
        }

        //\DESRIPTION      Recount the screen columns of every trace, draw them into the buffer and show them
        //\PARAMS          resize - TRUE if the size of the Graph has changed (the buffer is made anew)
        public void RedrawGraph(bool resize)
        {
            // w and h are the plot's width and height; a panel too small for the margins leaves
            // everything as it is.
            int w = GraphP.Width - 30, h = GraphP.Height - N_ADDFORYMAX - N_ADDFORY;
            if (w <= 0 || h <= 0) return;

            // The buffer is remade at the new panel size, the old one disposed first.
            if (resize)
            {
                buff.Dispose();
                context.MaximumBuffer = new Size(GraphP.Width + 1, GraphP.Height + 1);
                buff = context.Allocate(GraphP.CreateGraphics(), new Rectangle(0, 0, GraphP.Width, GraphP.Height));
            }

            Info cur = info[curOTDR];
            if (cur != null && cur.P_DbData != null)
            {
                // the other traces on the scales of the current one, the current one last:
                // the decimation it leaves behind is the one that the cursors are read with
                for (int k = 0; k != N_OTDRMAX + 1; k++)
                    if (k != curOTDR && info[k] != null && info[k].P_DbData != null && (k != N_OTDRMAX || wasMeasured))
                        info[k].SetXYData(h, DbMin[curOTDR], DbMax[curOTDR], w, kosX, firstX,
                                          (float)info[k].P_DbData.Length * info[k].P_DS / ((float)cur.P_DbData.Length * cur.P_DS),
                                          kosY, firstY);
                cur.SetXYData(h, DbMin[curOTDR], DbMax[curOTDR], w, kosX, firstX, kosY, firstY);
            }

            buff.Graphics.ResetClip();      // DrawToBuffer leaves the clip of the traces behind
            // The buffer is redrawn and shown with the fresh screen data.
            DrawToBuffer();
            GraphP.Refresh();
            // The status labels are rebuilt from the cursors as read at the new scale.
            if (cur != null && cur.P_DbData != null) SetChW();
        }

        //\DESRIPTION      Step of an axis: the smallest of 1, 2, 5 times a power of ten not below min
        private static double AxisStep(double min)
        {
            // p is the power of ten at or below min: 37 gives p 10 and step 50, 0.8 gives p 0.1
            // and falls through to 1. min must be positive.
            double p = Math.Pow(10, Math.Floor(Math.Log10(min)));
            foreach (double m in new double[] { 1, 2, 5 })
                if (m * p >= min) return m * p;
            return 10 * p;
        }

        //\DESRIPTION      Draw the dB axis with its labels, and the grid lines while the grid is on
        private void DrawYAxis(Graphics g)
        {
            int h = GraphP.Height - N_ADDFORYMAX - N_ADDFORY;
            // Nothing is drawn without a current trace, a plot height or a positive dB span.
            if (info[curOTDR] == null || h <= 0 || DbMax[curOTDR] <= DbMin[curOTDR]) return;

            ResourceManager str = new ResourceManager("VisaViewer.str", Assembly.GetExecutingAssembly());
            float range = DbMax[curOTDR] - DbMin[curOTDR];
            // The step is the dB covered by 25 pixels, rounded up by AxisStep: a 50 dB span on a
            // 250-pixel plot at kosY 1 gives 5 dB, a tick every 25 pixels.
            double step = AxisStep(25 * range / (h * kosY));
            Pen axis = new Pen(Color.Black), grid = new Pen(Color.LightGray);
            Font font = new Font("Arial", 7);
            SolidBrush brush = new SolidBrush(Color.Black);

            g.DrawLine(axis, 30, 20, 30, 20 + h);
            g.DrawString(str.GetString("rdecibel"), font, brush, 2, 2);
            // The first index is the first tick at or below the visible top, found from firstY;
            // rows use the same mapping as the traces, so ticks above the plot are skipped and the
            // loop ends below it.
            for (long i = (long)Math.Ceiling(firstY * range / (h * kosY) / step); ; i++)
            {
                int y = 20 + (int)((h * i * step / range + 0.5) * kosY) - firstY;
                if (y > 20 + h) break;
                if (y < 20) continue;
                g.DrawLine(axis, 26, y, 30, y);
                // Grid lines run from the axis to the right edge while the grid is on.
                if (GetSetGrid) g.DrawLine(grid, 31, y, GraphP.Width, y);
                // Labels are i × step rounded to 3 decimals.
                g.DrawString(Convert.ToString(Math.Round(i * step, 3)), font, brush, 0, y - 6);
            }

            axis.Dispose(); grid.Dispose(); font.Dispose(); brush.Dispose();
        }

        //\DESRIPTION      Draw the distance axis in km or m with its labels, and the grid lines while the grid is on
        private void DrawXAxis(Graphics g)
        {
            int y = GraphP.Height - N_ADDFORY;
            if (info[curOTDR] == null || y <= 20) return;
            // Distance per screen column from GetLPostion over one column; zero or less stops the
            // drawing.
            double mPerPx = (double)(GetLPostion(31) - GetLPostion(30));
            if (mPerPx <= 0) return;

            ResourceManager str = new ResourceManager("VisaViewer.str", Assembly.GetExecutingAssembly());
            // km labels when the right edge of the view lies 1000 m or more from the start.
            bool km = (double)GetLPostion(GraphP.Width + firstX) >= 1000;
            // Ticks at least 60 pixels apart: 3.3 m per pixel gives 198 m, which AxisStep rounds
            // up to a 200 m step, a tick about every 61 pixels.
            double step = AxisStep(60 * mPerPx);
            Pen axis = new Pen(Color.Black), grid = new Pen(Color.LightGray);
            Font font = new Font("Arial", 7);
            SolidBrush brush = new SolidBrush(Color.Black);

            g.DrawLine(axis, 30, y, GraphP.Width, y);
            g.DrawString(str.GetString(km ? "rkilometers" : "rmeters"), font, brush, 2, GraphP.Height - 12);
            // Starts at the first tick at or right of the visible left edge and stops at the
            // panel's right edge.
            for (long i = (long)Math.Ceiling(firstX * mPerPx / step); ; i++)
            {
                int x = (int)(i * step / mPerPx + 0.5) + 30 - firstX;
                if (x >= GraphP.Width) break;
                g.DrawLine(axis, x, y, x, y + 3);
                // Grid lines skip the axis column itself.
                if (GetSetGrid && x > 30) g.DrawLine(grid, x, 20, x, y - 1);
                g.DrawString(Convert.ToString(Math.Round(km ? i * step / 1000 : i * step, 3)), font, brush, x - 6, GraphP.Height - 12);
            }

            axis.Dispose(); grid.Dispose(); font.Dispose(); brush.Dispose();
        }

        //\DESRIPTION      Draw the map of the trace i: the whole trace and the rectangle of the part in view
        private unsafe void DrawMap(Graphics g, byte i)
        {
            // Only maps with data and a positive width are drawn.
            if (info[i] == null || info[i].P_DbData == null || MapPanel[i].Width <= 0) return;
            // File slots recompute MapData here on their own dB span and the map's size.
            if (i != N_OTDRMAX)
                info[i].SetMapData(MapPanel[i].Height, DbMin[i], DbMax[i], MapPanel[i].Width);

            Pen pen = new Pen(info[i].P_GraphColor), rectPen = new Pen(Color.Red);
            // One vertical segment per map column, as in DrawToBuffer.
            for (int x = 0; x < info[i].MapData.Length; x++)
                g.DrawLine(pen, x, info[i].MapData[x].X, x, info[i].MapData[x].Y);

            int x0, y0, w, h;
            // The red rectangle marks the part shown in the big graph.
            DetermineMapRectSize(i, &x0, &y0, &w, &h);
            g.DrawRectangle(rectPen, x0, y0, w, h);
            pen.Dispose(); rectPen.Dispose();
        }

        //\DESRIPTION      Move the zoomed view to the place pressed on the map
        private unsafe void MapPanel_MouseDown(object sender, MouseEventArgs e)
        {
            // The slot of the pressed map is found from the sender.
            byte i = FindObjectIndex(sender, MapPanel);
            int x0, y0, w, h;

            DetermineMapRectSize(i, &x0, &y0, &w, &h);
            // Centres the view on the press point, then redraws graph and maps.
            CountFirstXY(i, x0, y0, w, h, e.X, e.Y);
            // Keeps the view following the mouse until the button is released or the mouse leaves
            // the map.
            mapDown = true;
            RedrawGraph(false);
            RedrawMaps();
        }

        //\DESRIPTION      Drag the zoomed view while the mouse is pressed on the map
        private void MapPanel_MouseMove(object sender, MouseEventArgs e)
        {
            // While the button is held each move repeats the press logic.
            if (mapDown) MapPanel_MouseDown(sender, e);
        }
        #endregion

        #region #Cursors

        #region ~Change cursor

        //\DESRIPTION           Screen column eX kept inside the trace: not left of column 30, not past the last sample
        private int CursorInTrace(int eX)
        {
            // last is the column of the final sample at the current scale: 1000 samples, GetSetDec
            // 0.5 and firstX 0 give (int)(999 × 0.5) + 30 = 529.
            int last = (int)((info[curOTDR].P_DbData.Length - 1) * info[curOTDR].GetSetDec) + 30 - firstX;
            if (eX > last) eX = last;
            if (eX < 30) eX = 30;
            return eX;
        }

        //\DESRIPTION           To Change cursor A to some concret point and count the result of the mode
        //\PARAMS               eX - coordinate X in pixcel of the point
        private void ChangeCursorA(int eX)
        {
            // Clamp, store, refresh the status labels, then recompute the mode result; SetChW
            // comes first because the 2P case reads the dB it stores.
            GetSetCursorA = CursorInTrace(eX);
            SetChW();
            CountRegim();
        }

        //\DESRIPTION           To Change cursor B to some concret point and count the result of the mode
        //\PARAMS               eX - coordinate X in pixcel of the point
        private void ChangeCursorB(int eX)
        {
            // Same order as ChangeCursorA.
            GetSetCursorB = CursorInTrace(eX);
            SetChW();
            CountRegim();
        }

        //\DESRIPTION           Count what the mode shows for cursors A and B: 2P loss, REF, ORL or LSA attenuation
        private unsafe void CountRegim()
        {
            float a, b, adb;
            ResourceManager str = new ResourceManager("VisaViewer.str", Assembly.GetExecutingAssembly());

            // 5P (1) has no case here: its result is set by the 5P cursor handlers.
            switch (regim)
            {
                case 0:
                    // 2P: the dB at B minus the dB at A, rounded to 3 decimals.
                    toolStripStatusLabel3.Text = Math.Round(curBdb - curAdb, 3) + " " + str.GetString("rdecibel");
                    break;
                case 2:
                    Count_REF();
                    break;
                case 3:
                    ORL();
                    break;
                case 4:
                    // LSA: a failed fit clears the line and shows ---; a1 and b1 change only when
                    // the fit succeeds.
                    drawLSAline = lsa1(&a, &b, &adb, GetSetCursorA, GetSetCursorB);
                    if (drawLSAline)
                    {
                        a1 = a; b1 = b;
                        toolStripStatusLabel3.Text = Math.Round(adb, 3) + " " + str.GetString("rdbdivkm");
                    }
                    else toolStripStatusLabel3.Text = "---";
                    break;
            }
        }

        //\DESRIPTION           Set the mode: 0 - 2P, 1 - 5P, 2 - REF, 3 - ORL, 4 - LSA
        //\PARAMS               r - mode, pRedraw - TRUE to redraw the Graph
        public void SetRegim(byte r, bool pRedraw)
        {
            // r must be 0 to 4, the index into names.
            string[] names = { "2P", "5P", "REF", "ORL", "LSA" };

            regim = r;
            LRegim.Text = names[r];
            drawLSAline = false;
            // Without a loaded current trace only the label and mode change.
            if (info[curOTDR] == null) return;

            if (r == 1)
            {
                // the main cursor where the current cursor is, LL and LR to its left, RL and RR to its right
                int last = CursorInTrace(int.MaxValue);
                // d is the spacing unit: a twentieth of the plot width, at least 8 pixels, but at
                // most a quarter of the trace's columns; a 530-pixel panel with the last sample at
                // 529 gives 25.
                int d = Math.Min(Math.Max(8, (GraphP.Width - 30) / 20), (last - 30) / 4);
                int m = CursorInTrace(CurrentCursor ? GetSetCursorA : GetSetCursorB);
                // The main cursor is kept 2d from either end so LL and RR stay on the trace: a
                // current cursor at 40 gives m = 80, LL 30, LR 68, RL 92 and RR 130.
                m = Math.Max(30 + 2 * d, Math.Min(last - 2 * d, m));
                GetSetCursorM = m;
                GetSetCursorLL = m - 2 * d;
                GetSetCursorLR = m - d / 2;
                GetSetCursorRL = m + d / 2;
                GetSetCursorRR = m + 2 * d;
                // A fresh 5P always starts with the main cursor selected.
                Current5Cursor = 0;
                ChangeMainCursor(m);            // in add mode it places the new event there
            }
            else
            {
                // Other modes recompute A and B so the status bar shows the new mode's result.
                ResetCursors();
                cursorsNeedSet = false;
            }

            // The graph redraws only on request.
            if (pRedraw) RedrawGraph(false);
        }

        //\DESRIPTION           Count the lines of 5P: lsa1 over LL-LR gives a1, b1; lsa1 over RL-RR gives a2, b2
        private unsafe void Count_5P()
        {
            float a, b, adb;

            // A failed fit leaves the previous a and b as they were.
            if (lsa1(&a, &b, &adb, GetSetCursorLL, GetSetCursorLR)) { a1 = a; b1 = b; }
            if (lsa1(&a, &b, &adb, GetSetCursorRL, GetSetCursorRR)) { a2 = a; b2 = b; }
        }

        //\DESRIPTION           Store the event at the 5P cursors: place, loss, attenuation, markers and reflectance
        //\PARAMS               i - index of the event, loss - the 5P loss in dB
        private unsafe void SetEvent(int i, float loss)
        {
            float a, b, adb;
            Info inf = info[curOTDR];
            // place turns a screen column into the stored position: the sample index, truncated,
            // times P_DS / 10000, the inverse of DrawToBuffer's 10000 × P_EPT / P_DS. With P_DS
            // 50000, sample 300 becomes 1500.
            double k = inf.P_DS / 10000.0;
            Func<int, int> place = c => Convert.ToInt32((int)((float)(c - 30 + firstX) / inf.GetSetDec) * k);

            inf.P_EPT[i] = place(GetSetCursorM);
            // Loss in thousandths of a dB: 0.123 dB becomes 123.
            inf.P_EL[i] = (short)Math.Round(loss * 1000);
            // Attenuation comes from the LL to LR fit and is kept unchanged when that fit fails.
            if (lsa1(&a, &b, &adb, GetSetCursorLL, GetSetCursorLR))
                inf.P_ACI[i] = (short)Math.Round(adb * 1000);
            // P_ML1 to P_ML5 keep LL, LR, main, RL and RR.
            inf.P_ML1[i] = place(GetSetCursorLL);
            inf.P_ML2[i] = place(GetSetCursorLR);
            inf.P_ML3[i] = place(GetSetCursorM);
            inf.P_ML4[i] = place(GetSetCursorRL);
            inf.P_ML5[i] = place(GetSetCursorRR);
            // Reflectance comes last, as it reads the event code and the main cursor.
            CountEventReflectance(i);
        }

        //\DESRIPTION           OK of add event mode: return to the mode before
        private void bOK_Click(object sender, EventArgs e)
        {
            // Leaves add mode and returns to the earlier mode, then shows the final table.
            SetEventControlsVisibility(true);
            FillEventTable();
            RedrawGraph(false);
        }

        //\DESRIPTION           To Change main cursor in 5P regim to some concret point
        //\PARAMS               eX - coordinate X in pixcel of point which should be current value of main cursor
        private void ChangeMainCursor(int eX)
        {
            int tempstr = 0, t;
            int temp;
            float kTemp;

            short s_temp;
  
            String stri;

            ResourceManager str = new ResourceManager("VisaViewer.str", Assembly.GetExecutingAssembly());

            // The main cursor is held right of the margin.
            if (eX < 30) eX = 30;
                // t is how far the main cursor moves; LL, LR, RL and RR move by the same amount.
                t = eX - GetSetCursorM;

            // The move is skipped when LL would go left of column 30 or RR past the end of the
            // zoomed trace, so the group keeps its spacing.
            if (t < 0 && GetSetCursorLL + t + firstX < 30) { }
            else 
              if(t>0  && GetSetCursorRR + t  + firstX> (int)((float)info[curOTDR].XYData.Length *kosX)+30 ) { }
              else
              {
                GetSetCursorLL = GetSetCursorLL + t;
                GetSetCursorLR = GetSetCursorLR + t;
                GetSetCursorRL = GetSetCursorRL + t;
                GetSetCursorRR = GetSetCursorRR + t;
                
                GetSetCursorM = eX;
                // curM keeps the unscrolled column.
                curM = firstX + eX;

                // Both fits are redone for the moved group.
                Count_5P();

                // The event loss is the gap between the left and right fit lines evaluated at the
                // main cursor's column.
                kTemp = (a1 - a2) * (float)GetSetCursorM + b1 - b2;
                if (addMode)
                {
                    // In add mode the event is rewritten, then moved so the event arrays stay in
                    // ascending position.
                    SetEvent(addEventIndex, kTemp);

                    // temp is the edited event's sample; tempstr becomes the index it belongs at,
                    // just after the last earlier event, counting that the edited event leaves its
                    // own index.
                    temp = (int)((float)(GetSetCursorM - 30 + firstX) / info[curOTDR].GetSetDec); 

                    for (int z = 0; z < info[curOTDR].P_TNKE; z++)
                        if (z != addEventIndex)
                        {
                            int aa = (int)(10000 * ((float)info[curOTDR].P_EPT[z] / (float)info[curOTDR].P_DS));
                            if (temp > aa)
                            {
                                if (addEventIndex > z) tempstr = z + 1;
                                else tempstr = z;
                            }
                        }

                    // Events at samples 100, 200 and 300 with a new one at index 3 moved to 250:
                    // tempstr ends at 2, the entry at 2 shifts to 3 and the new one lands at 2,
                    // giving 100, 200, 250, 300.
                    if (tempstr != addEventIndex)
                    {
                        // Moving left: the entries from tempstr up to the old index shift one
                        // place right, then the edited entry is written at tempstr; the same is
                        // done for code, comment, position, reflectance, loss and attenuation.
                        if (addEventIndex > tempstr)
                        {
                            stri = info[curOTDR].P_EC[addEventIndex];

                            Array.Copy(info[curOTDR].P_EC, tempstr, info[curOTDR].P_EC, tempstr + 1, addEventIndex - tempstr);

                            info[curOTDR].P_EC[tempstr] = stri;

                            stri = info[curOTDR].P_evCMT[addEventIndex];

                            Array.Copy(info[curOTDR].P_evCMT, tempstr, info[curOTDR].P_evCMT, tempstr + 1, addEventIndex - tempstr);

                            info[curOTDR].P_evCMT[tempstr] = stri;

                            temp = info[curOTDR].P_EPT[addEventIndex];

                            Array.Copy(info[curOTDR].P_EPT, tempstr, info[curOTDR].P_EPT, tempstr + 1, addEventIndex - tempstr);

                            info[curOTDR].P_EPT[tempstr] = temp;

                            temp = info[curOTDR].P_ER[addEventIndex];

                            Array.Copy(info[curOTDR].P_ER, tempstr, info[curOTDR].P_ER, tempstr + 1, addEventIndex - tempstr);

                            info[curOTDR].P_ER[tempstr] = temp;

                            s_temp = info[curOTDR].P_EL[addEventIndex];

                            Array.Copy(info[curOTDR].P_EL, tempstr, info[curOTDR].P_EL, tempstr + 1, addEventIndex - tempstr);

                            info[curOTDR].P_EL[tempstr] = s_temp;

                            s_temp = info[curOTDR].P_ACI[addEventIndex];

                            Array.Copy(info[curOTDR].P_ACI, tempstr, info[curOTDR].P_ACI, tempstr + 1, addEventIndex - tempstr);

                            info[curOTDR].P_ACI[tempstr] = s_temp;
                        }
                        else
                        {
                            // Moving right: the entries after the old index up to tempstr shift
                            // one place left, then the edited entry is written at tempstr.
                            stri = info[curOTDR].P_EC[addEventIndex];

                            Array.Copy(info[curOTDR].P_EC, addEventIndex + 1, info[curOTDR].P_EC, addEventIndex, tempstr - addEventIndex);

                            info[curOTDR].P_EC[tempstr] = stri;

                            stri = info[curOTDR].P_evCMT[addEventIndex];

                            Array.Copy(info[curOTDR].P_evCMT, addEventIndex + 1, info[curOTDR].P_evCMT, addEventIndex, tempstr - addEventIndex);

                            info[curOTDR].P_evCMT[tempstr] = stri;

                            temp = info[curOTDR].P_EPT[addEventIndex];

                            Array.Copy(info[curOTDR].P_EPT, addEventIndex + 1, info[curOTDR].P_EPT, addEventIndex, tempstr - addEventIndex);

                            info[curOTDR].P_EPT[tempstr] = temp;

                            temp = info[curOTDR].P_ER[addEventIndex];

                            Array.Copy(info[curOTDR].P_ER, addEventIndex + 1, info[curOTDR].P_ER, addEventIndex, tempstr - addEventIndex);

                            info[curOTDR].P_ER[tempstr] = temp;

                            s_temp = info[curOTDR].P_EL[addEventIndex];

                            Array.Copy(info[curOTDR].P_EL, addEventIndex + 1, info[curOTDR].P_EL, addEventIndex, tempstr - addEventIndex);

                            info[curOTDR].P_EL[tempstr] = s_temp;

                            s_temp = info[curOTDR].P_ACI[addEventIndex];

                            Array.Copy(info[curOTDR].P_ACI, addEventIndex + 1, info[curOTDR].P_ACI, addEventIndex, tempstr - addEventIndex);

                            info[curOTDR].P_ACI[tempstr] = s_temp;
                        }
                        // Later edits go to the new index.
                        addEventIndex = tempstr;
                    }
                    // The table and the graph show the moved event at once.
                    FillEventTable();
                    RedrawGraph(false);
                }
                // The status bar shows the loss to 3 decimals, in add mode or not.
                kTemp = (float)decimal.Round(Convert.ToDecimal(kTemp), 3);
                toolStripStatusLabel3.Text = (kTemp + " " + str.GetString("rdecibel"));
              }
        }

        //\DESRIPTION           To Change cursor Left Left in 5P regim to some concret point
        //\PARAMS               eX - coordinate X in pixcel of point which should be current value of cursor Left Left
        private void ChangeCursorLL(int eX)
        {
            float kTemp;

            ResourceManager str = new ResourceManager("VisaViewer.str", Assembly.GetExecutingAssembly());

            // LL is held at column 30 or more.
            if (eX < 30) eX = 30;
            // LL moves only while it stays left of LR.
            if (eX < GetSetCursorLR)
            {
                GetSetCursorLL = eX;
                curLL = firstX + eX;

                // Both fits are redone before the loss is recomputed.
                Count_5P();

                kTemp = (a1 - a2) * (float)(GetSetCursorM - 30) + b1 - b2;
                // In add mode the event is rewritten with the new fit.
                if (addMode)
                {
                    SetEvent(addEventIndex, kTemp);
                    info[curOTDR].P_ML4[addEventIndex] = (int)((float)GetSetCursorLL * (float)info[curOTDR].P_DS / 10000);
                    FillEventTable();
                    RedrawGraph(false);
                }

                kTemp = (float)decimal.Round(Convert.ToDecimal(kTemp), 3);

                toolStripStatusLabel3.Text = (kTemp + " " + str.GetString("rdecibel")); 
            }
        }

        //\DESRIPTION           To Change cursor Right Right in 5P regim to some concret point
        //\PARAMS               eX - coordinate X in pixcel of point which should be current value of cursor Right Right
        private void ChangeCursorRR(int eX)
        {
            float kTemp;

            ResourceManager str = new ResourceManager("VisaViewer.str", Assembly.GetExecutingAssembly());

            if (eX < 30) eX = 30;
            // RR moves only while it stays right of RL; the left limit 30 applies first as for LL.
            if (eX > GetSetCursorRL) {
                GetSetCursorRR = eX;
                curRR = firstX + eX;

                Count_5P();

                kTemp = (a1 - a2) * (float)GetSetCursorM + b1 - b2;
                // In add mode the event is rewritten with the new fit.
                if (addMode)
                {

                    SetEvent(addEventIndex, kTemp);
                    FillEventTable();
                    RedrawGraph(false);
                }
                kTemp = (float)decimal.Round(Convert.ToDecimal(kTemp), 3);

                toolStripStatusLabel3.Text = (kTemp + " " + str.GetString("rdecibel")); 
                }
        }

        //\DESRIPTION           To Change cursor Left Right in 5P regim to some concret point
        //\PARAMS               eX - coordinate X in pixcel of point which should be current value of cursor Left Right
        private void ChangeCursorLR(int eX)
        {
            float kTemp;

            ResourceManager str = new ResourceManager("VisaViewer.str", Assembly.GetExecutingAssembly());

            // LR must stay strictly between LL and the main cursor; with the checks of the other
            // handlers this keeps LL < LR < M < RL < RR.
            if (eX > GetSetCursorLL && eX < GetSetCursorM)
            {
                GetSetCursorLR = eX;
                curLR = firstX + eX;

                Count_5P();

                kTemp = (a1 - a2) * (float)GetSetCursorM + b1 - b2;
                // In add mode the event is rewritten with the new fit.
                if (addMode)
                {
                    SetEvent(addEventIndex, kTemp);
                    FillEventTable();
                    RedrawGraph(false);
                }
                kTemp = (float)decimal.Round(Convert.ToDecimal(kTemp), 3);

                toolStripStatusLabel3.Text = (kTemp + " " + str.GetString("rdecibel")); 
            }
        }

        //\DESRIPTION           To Change cursor Right Left in 5P regim to some concret point
        //\PARAMS               eX - coordinate X in pixcel of point which should be current value of cursor Right Left
        private void ChangeCursorRL(int eX)
        {
            float kTemp;

            ResourceManager str = new ResourceManager("VisaViewer.str", Assembly.GetExecutingAssembly());

            // RL must stay strictly between the main cursor and RR.
            if (eX > GetSetCursorM && eX < GetSetCursorRR)
            {
                GetSetCursorRL = eX;
                curRL = firstX + eX;

                Count_5P();

                kTemp = (a1 - a2) * (float)GetSetCursorM + b1 - b2;
                if (addMode)
                {
                    SetEvent(addEventIndex, kTemp);
                    FillEventTable();
                    RedrawGraph(false);
                }
                kTemp = (float)decimal.Round(Convert.ToDecimal(kTemp), 3);

                toolStripStatusLabel3.Text = (kTemp + " " + str.GetString("rdecibel")); 
            }
        }

        #endregion

        #region ~Count

        //\DESRIPTION           Count reflectance between cursors A and B and show it in status bar
        private void Count_REF()
        {
            float p;

            ResourceManager str = new ResourceManager("VisaViewer.str", Assembly.GetExecutingAssembly());

            // p is a fifth of the dB difference between the cursors, sign dropped.
            p = Math.Abs((float)((-info[curOTDR].GetdBInArray(firstX + GetSetCursorA - 30) + info[curOTDR].GetdBInArray(firstX + GetSetCursorB - 30)) * 0.2));
            // Writes both cursor levels to the debug output.
            Debug.WriteLine("Db1="+System.Convert.ToString(info[curOTDR].GetdBInArray(firstX + GetSetCursorA - 30))+" Db2="+System.Convert.ToString(info[curOTDR].GetdBInArray(firstX + GetSetCursorB - 30)));
            // Equal levels leave nothing to take the logarithm of, so --- is shown.
            if (Module1.pow(10, p) - 1 <= 0)
            { toolStripStatusLabel3.Text = ("---"); return; }
            else
            {
                decimal tt;
                // r = 10·log10(Module1.pow(10, p) − 1).
                float r = (float)(10 * Math.Log10((Module1.pow(10, p) - 1)));
                // The second term is −P_BC/10 + 10·log10(P_PWU): P_BC 800 and P_PWU 1000 give −80
                // + 30 = −50.
                p = (-(float)info[curOTDR].P_BC / 10 + 10 * Convert.ToSingle(Math.Log10(info[curOTDR].P_PWU)));
   
                // The sum is shown to 3 decimals with the dB unit string.
                tt = decimal.Round(Convert.ToDecimal(r + p), 3);
                toolStripStatusLabel3.Text = (tt + " " + str.GetString("rdecibel")); 
            }
        }

        //\DESRIPTION           Select the 5P cursor nearest to point eX
        private byte SelectCursor(int eX)
        {
            byte cur=0;

            // The nearest 5P cursor by distance; ties go first to the main cursor, then LL, RR, LR
            // and RL in that order.
            if (Module1.abs(eX - GetSetCursorM) <= Module1.abs(eX - GetSetCursorLL) &&
                       Module1.abs(eX - GetSetCursorM) <= Module1.abs(eX - GetSetCursorLR) &&
                       Module1.abs(eX - GetSetCursorM) <= Module1.abs(eX - GetSetCursorRL) &&
                       Module1.abs(eX - GetSetCursorM) <= Module1.abs(eX - GetSetCursorRR))
            {
                cur = 0;
            }
            else
                if (Module1.abs(eX - GetSetCursorLL) <= Module1.abs(eX - GetSetCursorRL) &&
                    Module1.abs(eX - GetSetCursorLL) <= Module1.abs(eX - GetSetCursorLR) &&
                    Module1.abs(eX - GetSetCursorLL) <= Module1.abs(eX - GetSetCursorRR))
                {
                    cur = 1;

                }
                else
                    if (Module1.abs(eX - GetSetCursorRR) <= Module1.abs(eX - GetSetCursorRL) &&
                        Module1.abs(eX - GetSetCursorRR) <= Module1.abs(eX - GetSetCursorLR) )
                    {
                        cur = 4;
                    }
                    else
                        if (Module1.abs(eX - GetSetCursorLR) <= Module1.abs(eX - GetSetCursorRL))
                        {
                            cur = 2;
                        }
                        else
                        {
                            cur = 3;
                        }
            return cur;
        }        
        #endregion

        #endregion

        #region #Mouse

        #region @Move 
        
        //\DESRIPTION           Mouse Move handler
        private void GraphPanel_MouseMove(object sender, MouseEventArgs e)
        {
            #region Init
            bool nowDrawRSc = true;
            // Focus moves to the graph so that wheel events reach GraphP.
            GraphP.Focus();    
            // The current point closes the rectangle shown while dragging in scale mode.
            XYMouse2 = e.Location;
            #endregion

            // Only the active MDI child reacts; the window must sit inside a parent form.
            if (this.ParentForm.ActiveMdiChild == this) //if this Child Window is main window
            {
                // Scale mode shows the default arrow, the other modes the cross.
                GraphP.Cursor = (ScaleChecked == true ?
                               Cursors.Default
                             : Cursors.Cross);  // if mode is on, default shape else cross shape
                TempCursorVisible = true;  // strait line on the mouse position
                // The probe is kept right of the margin.
                TempCursorX = (int)(((e.X < 30 ? 30 : e.X)));  // correct X for real coordinate
                TempCursorY = e.Y;
                #region Handler
                #region Move Cursors A or B by code (Not in Scale Mode)
                // Cursors follow the mouse only while a button is held (DrawRectScale), outside
                // scale mode and inside the plot.
                if (!ScaleChecked && DrawRectScale == nowDrawRSc && regim != 1 && e.X >= 30 && e.X < GraphP.Width)
                {                                       // if Scaling is not running
                    #region Set Cursor A by code
                    // A/B label states decide which cursor follows, as in GraphP_MouseDown.
                    if (A.BorderStyle == Border3DStyle.Bump && B.BorderStyle == Border3DStyle.Raised) //if Current cursor is A
                    {
                        ChangeCursorA(e.X);
                    }
                    #endregion
                    #region Set Cursor B by code
                    if (B.BorderStyle == Border3DStyle.Bump && A.BorderStyle == Border3DStyle.Raised) //if Current cursor is B
                    {
                        ChangeCursorB(e.X);
                    }
                    #endregion

                    #region If BOTH cursors selected (It means that BOTH cursors wasn't in window)

                    // Both pressed: the pair is dragged keeping its spacing, with the bounds
                    // checked on unscrolled columns.
                    if (A.BorderStyle == Border3DStyle.Bump && B.BorderStyle == Border3DStyle.Bump) //if both cursors are pushed 
                    {                                           // (or it's first time, when they are pushed tp start)
                        int iHalfDistanceAB;    // The (Half)distance between Cursor A and Cursor B

                        if (GetSetCursorB > GetSetCursorA)                           // and in the right order
                        {
                            iHalfDistanceAB = Convert.ToInt32(decimal.Round(     //Where <AB>_center = <A>_coord + <X>_mouse - <AB>_center  as AB_center = (A_coord + B_coord) / 2 we need only distance beetween A(B)-coord and AB_center. Let's divide 2
                                                                                 (GetSetCursorB - GetSetCursorA) / 2));
                            if (firstX + e.X - iHalfDistanceAB >= 30 && firstX + e.X + iHalfDistanceAB <= (int)((float)(GraphP.Width - 1) * kosX))
                            {
                                ChangeCursorA(e.X - iHalfDistanceAB);   //Change cursorA and cursorB just with saving the distance beetween them
                                ChangeCursorB(e.X + iHalfDistanceAB);
                            }
                        }
                        if (GetSetCursorA > GetSetCursorB)                          // and in the wrong order
                        {
                            iHalfDistanceAB = Convert.ToInt32(decimal.Round(    //<AB>_center = <A>_coord + <X>_mouse - <AB>_center  as AB_center = (A_coord + B_coord) / 2 we need only distance beetween A(B)-coord and AB_center. Let's divide 2
                                                                                (GetSetCursorA - GetSetCursorB) / 2));
                            if (firstX + e.X - iHalfDistanceAB >= 30 && firstX + e.X + iHalfDistanceAB <= (int)((float)(GraphP.Width - 1) * kosX))
                            {
                                ChangeCursorB(e.X - iHalfDistanceAB);   //Change cursorA and cursorB just with saving the distance beetween them
                                ChangeCursorA(e.X + iHalfDistanceAB);
                            }
                        }
                    }
                    #endregion

                    #region Not one cursor is selected
                    // Neither pressed: the current cursor follows the mouse.
                    if (A.BorderStyle == Border3DStyle.Raised && B.BorderStyle == Border3DStyle.Raised) //if there are some selecting
                    {
                        if (CurrentCursor == false) ChangeCursorB(e.X);
                        else ChangeCursorA(e.X);
                    }
                    #endregion
                }
                #endregion    

                #region 5P
                // 5P: the cursor chosen at the press follows the mouse, and each handler keeps its
                // own order limits.
                if (!ScaleChecked && DrawRectScale == nowDrawRSc && regim == 1 && e.X >= 30)
                {
                    if (Current5Cursor == 0)	//main
                    {
                        ChangeMainCursor(e.X);
                    }
                    if (Current5Cursor == 1)	//LL
                    {
                        ChangeCursorLL(e.X);
                    }
                    if (Current5Cursor == 2)	//LR
                    {
                        ChangeCursorLR(e.X);
                    }
                    if (Current5Cursor == 3)	//RL
                    {
                        ChangeCursorRL(e.X);
                    }
                    if (Current5Cursor == 4)	//RR
                    {
                        ChangeCursorRR(e.X);
                    }
                }
                #endregion
                #endregion
                // Refresh repaints buffer and overlay so the probe and cursors follow the mouse.
                GraphP.Refresh();
            }
        }
        #endregion

        #region @Leave

        //\DESRIPTION           Mouse Leave handler
        private void GraphPanel_MouseLeave(object sender, EventArgs e)
        {
            // Hides the probe and its box once the mouse leaves the graph.
            TempCursorVisible = false;
            toolTip1.Hide(GraphP);
            GraphP.Refresh();
        }

        #endregion

        #region @Wl

        //\DESRIPTION           Mouse wheel handler
        //\PARAMS               e : with delta info
        private void Mouse_Wheel(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Any positive delta zooms in one step, any other delta zooms out.
            if (e.Delta > 0)
                MouseScroll(true);
            else
                MouseScroll(false);
        }

        public void MouseScroll(bool k)
        {
            // Both axes change around the current cursor, then the graph is recomputed and the
            // maps show the new rectangle.
            ScaleKosX(k);
            ScaleY(k);
            RedrawGraph(false);
            RedrawMaps();
        }

        #endregion

        #endregion

        #endregion

        #region _Status_Bar_

        private void A_Click(object sender, EventArgs e)
        {
            // Pressing A makes it current and highlights it; B loses its highlight unless it is
            // pressed too.
            if (A.BorderStyle == Border3DStyle.Raised)
            {
                CurrentCursor = true;
                A.BorderStyle = Border3DStyle.Bump;
                A.BackColor = Color.PaleGreen;
                if (B.BorderStyle == Border3DStyle.Raised)
                    B.BackColor = SystemColors.Control;
            }
            else
                if (A.BorderStyle == Border3DStyle.Bump)
                {
                    // Releasing A: when neither label stays pressed the highlight marks whichever
                    // cursor is current.
                    A.BorderStyle = Border3DStyle.Raised;
                    if (B.BorderStyle == Border3DStyle.Raised)
                    {
                        if (CurrentCursor)
                        {
                            A.BackColor = Color.PaleGreen;
                            B.BackColor = SystemColors.Control;
                        }
                        else
                        {
                            B.BackColor = Color.PaleGreen;
                            A.BackColor = SystemColors.Control;
                        }
                    }
                    else A.BackColor = SystemColors.Control;
                }
        }
        private void B_Click(object sender, EventArgs e)
        {
            // Pressing B makes it current and highlights it; A loses its highlight unless it is
            // pressed too.
            if (B.BorderStyle == Border3DStyle.Raised)
            {
                CurrentCursor = false;
                B.BorderStyle = Border3DStyle.Bump;
                B.BackColor = Color.PaleGreen;
                if (A.BorderStyle == Border3DStyle.Raised)
                    A.BackColor = SystemColors.Control;
            }
            else
                if (B.BorderStyle == Border3DStyle.Bump)
                {
                    // Releasing B follows the same rule as releasing A.
                    B.BorderStyle = Border3DStyle.Raised;
                    if (A.BorderStyle == Border3DStyle.Raised)
                    {
                        if (CurrentCursor)
                        {
                            A.BackColor = Color.PaleGreen;
                            B.BackColor = SystemColors.Control;
                        }
                        else
                        {
                            B.BackColor = Color.PaleGreen;
                            A.BackColor = SystemColors.Control;
                        }
                    }
                    else B.BackColor = SystemColors.Control;
                }
        }
        #endregion

        #region _KeyBoard_

        //\DESRIPTION           Handler for press key, will call ChWKeyPress to elaborator key
        private void ChildWindow_KeyDown(object sender, KeyEventArgs e)
        {
            // All key handling happens in ChWKeyPress, which is public so the parent can forward
            // keys too.
            ChWKeyPress(e);
            return;
        }

        //\DESRIPTION           Handler for UP key
        private void ChildWindow_KeyUp(object sender, KeyEventArgs e)
        {
            // Releasing a key restarts the step growth.
            pressCounter = 0;
            e.Handled = true;
        }

        //\DESRIPTION           Handler for arrow keys
        public void ChWKeyPress(KeyEventArgs e)
        {
            bool h = true;

            // The step grows while a key is held: 1 pixel for the first 10 presses, 5 up to 30,
            // then 10.
            pressCounter++;
            byte step;
            if(pressCounter <= 10 )       // the longer key is down the bigger the step
                step = 1;
            else
                if(pressCounter <= 30 )
                    step = 5;
                else
                    step = 10;

            int back = e.KeyValue;
            // Key values 37 to 40 are Left, Up, Right and Down, so back runs 0 to 3; other keys
            // fall through the switch.
            back -= 37;
            switch (back)
            {
                case 0:
                    #region left
                    Debug.WriteLine("Left");
                        // Unzoomed, Left moves the current cursor, and CursorInTrace stops it at
                        // column 30; zoomed, it scrolls the view left by the step, never below 0.
                        if (kosX == 1)
                        {
                            if (CurrentCursor == h)
                            {
                                ChangeCursorA(GetSetCursorA - step); // need count
                                RedrawGraph(false);
                            }
                            if (!CurrentCursor)
                            {
                                ChangeCursorB(GetSetCursorB - step); // need count
                                RedrawGraph(false);
                            }
                        }
                        else
                        {
                            if (firstX - step >= 0) firstX = firstX - step;
                            if (firstX != 0) kfX = (float)hScrollBar1.Maximum / (float)firstX;
                            else kfX = 0;
                            hScrollBar1.Value = firstX;
                            RedrawGraph(false);
                        }
                    #endregion
                    break;
                case 1:
                    #region top
                    // Up scrolls the zoomed view up; when firstY is smaller than the step it
                    // stays.
                    if (kosY > 1 && firstY - step >= 0)
                    {
                        firstY = firstY - step;
                        if (firstY != 0) kfY = (float)vScrollBar1.Maximum / (float)firstY;
                        else kfY = 0;
                        vScrollBar1.Value = firstY;
                        RedrawGraph(false);
                    }
                    #endregion
                    break;
                case 2:
                    #region right
                    Debug.WriteLine("Right");
                    // Right moves the cursor while it stays inside the panel, or scrolls right
                    // within the scroll range.
                    if (kosX == 1)
                    {
                        if (CurrentCursor == h && GetSetCursorA+step < GraphP.Width)
                        {
                            ChangeCursorA(GetSetCursorA + step); // need count
                            
                            RedrawGraph(false);
                        }
                        if (!CurrentCursor && GetSetCursorB+step < GraphP.Width)
                        {
                            ChangeCursorB(GetSetCursorB +step); // need count
                            RedrawGraph(false);
                        }
                    }
                    else
                    {
                        if (firstX + step <= hScrollBar1.Maximum) firstX = firstX + step;
                        if (firstX != 0) kfX = (float)hScrollBar1.Maximum / (float)firstX;
                        else kfX = 0;
                        hScrollBar1.Value = firstX;
                        RedrawGraph(false);
                    }
                    #endregion
                    break;
                case 3:
                    #region down
                    // Down scrolls within the vertical range.
                    if (kosY > 1 && firstY + step <= vScrollBar1.Maximum)
                    {
                        firstY = firstY + step;
                        if (firstY != 0) kfY = (float)vScrollBar1.Maximum / (float)firstY;
                        else kfY = 0;
                        vScrollBar1.Value = firstY;
                        RedrawGraph(false);
                    }
                    #endregion
                    break;
            }
        }
        #endregion

        #region _scroll_bars_

        #region ~Scroll

        private void hScrollBar1_ValueChanged(object sender, EventArgs e)
        {
        }
        private void vScrollBar1_Scroll(object sender, ScrollEventArgs e)
        {
            // The offset follows the bar, then graph and maps are redrawn.
            firstY = vScrollBar1.Value;
            if (firstY != 0) kfY = (float)vScrollBar1.Maximum / (float)firstY;
            else kfY = 0;
            RedrawGraph(false);
            RedrawMaps();
        }
        #endregion

        #endregion

        #region _LongOperation_
        public bool SetProgressBar(bool mode,int value)
        {
            // mode true starts the bar: value 0 gives an endless marquee, any other value a bar of
            // value + 1 steps starting at 0.
            if(mode)
            {
                if(value==0)
                    ProgressBar.Style = ProgressBarStyle.Marquee;
                else
                {
                    // Blocks style shows the steps taken so far.
                    ProgressBar.Style = ProgressBarStyle.Blocks; 
                    ProgressBar.Value = 0;
                    ProgressBar.Maximum = value + 1;
                }
            }
            else
                if(ProgressBar.Value != ProgressBar.Maximum)
                {
                    // mode false advances one step, never past the maximum.
                    int a = ProgressBar.Value;
                    ProgressBar.Value = ++a;
                }
            // True once full: after SetProgressBar(true, 4) the fifth step call returns true.
            if (ProgressBar.Value == ProgressBar.Maximum)
                return true;
            else return false;
        }
        #endregion

        #region _Others_
        
        //\DESRIPTION           TRUE if maximum amount of OTDR-traces is reached
        public bool VerifyMaxGraphics()
        {
            return maxGraphicsReach;
        }

        //\DESRIPTION           Move the measure object into free place of opened OTDR-traces
        public void ConnectionLost()
        {
            Info dinfo;
            // Moves the measurement from slot N_OTDRMAX to the first free file slot so a new
            // measurement can take N_OTDRMAX.
            short freeIdx = GetFreeInfoIdx();

            // With no free slot nothing moves and CheckSpace reports false.
            if (freeIdx == -1)
                freeMeasureSpace = false;
            else
            {
                byte b = (byte)freeIdx;
                #region Copy the each Graph

                #region Info_copy
                // Only references move: the Info, its tab panel and its controls stay the same
                // objects, so the panel on screen keeps showing them.
                info[b] = info[N_OTDRMAX]; 
                #endregion

                #region InfoWnd Copy
                InfoWnd[b] = InfoWnd[N_OTDRMAX]; 
                FileName[b] = FileName[N_OTDRMAX]; 
                Data[b] = Data[N_OTDRMAX];
                Device[b] = Device[N_OTDRMAX]; 
                MainModule[b] = MainModule[N_OTDRMAX]; 
                MainModuleSerialNumber[b] = MainModuleSerialNumber[N_OTDRMAX]; 
                Module[b] = Module[N_OTDRMAX]; 
                ModuleSerialNumber[b] = ModuleSerialNumber[N_OTDRMAX]; 
                WaveLength[b] = WaveLength[N_OTDRMAX]; 
                Pulse[b] = Pulse[N_OTDRMAX]; 
                Range[b] = Range[N_OTDRMAX]; 
                TAverage[b] = TAverage[N_OTDRMAX]; 
                NAverage[b] = NAverage[N_OTDRMAX]; 
                n[b] = n[N_OTDRMAX]; 
                tabInfo[b] = tabInfo[N_OTDRMAX]; 
                tabMap[b] = tabMap[N_OTDRMAX]; 
                tabExit[b] = tabExit[N_OTDRMAX];
                splitContainerInfo[b] = splitContainerInfo[N_OTDRMAX]; 
                listViewInfo[b] = listViewInfo[N_OTDRMAX]; 
                columnHeader1[b] = columnHeader1[N_OTDRMAX]; 
                columnHeader2[b] = columnHeader2[N_OTDRMAX]; 
                radioButtonReper[b] = radioButtonReper[N_OTDRMAX]; 
                checkBoxVisible[b] = checkBoxVisible[N_OTDRMAX]; 
                labelColor[b] = labelColor[N_OTDRMAX]; 
                // Slot N_OTDRMAX is emptied entry by entry.
                InfoWnd[N_OTDRMAX] = null;
                FileName[N_OTDRMAX] = null;
                Data[N_OTDRMAX] = null;
                Device[N_OTDRMAX] = null;
                MainModule[N_OTDRMAX] = null;
                MainModuleSerialNumber[N_OTDRMAX] = null;
                Module[N_OTDRMAX] = null;
                ModuleSerialNumber[N_OTDRMAX] = null;
                WaveLength[N_OTDRMAX] = null;
                Pulse[N_OTDRMAX] = null;
                Range[N_OTDRMAX] = null;
                TAverage[N_OTDRMAX] = null;
                NAverage[N_OTDRMAX] = null;
                n[N_OTDRMAX] = null;
                tabInfo[N_OTDRMAX] = null;
                tabMap[N_OTDRMAX] = null;
                tabExit[N_OTDRMAX] = null;
                splitContainerInfo[N_OTDRMAX] = null;
                listViewInfo[N_OTDRMAX] = null;
                columnHeader1[N_OTDRMAX] = null;
                columnHeader2[N_OTDRMAX] = null;
                radioButtonReper[N_OTDRMAX] = null;
                checkBoxVisible[N_OTDRMAX] = null;
                labelColor[N_OTDRMAX] = null;
                #endregion
                #region MapPanel Copy
                // The map and the dB span move along with the trace.
                MapPanel[b] = MapPanel[N_OTDRMAX];
                MapPanel[N_OTDRMAX] = null;
                DbMin[b] = DbMin[N_OTDRMAX];
                DbMax[b] = DbMax[N_OTDRMAX];
                #endregion
                #region Expansion
                dinfo = info[b];
                // The moved trace no longer counts as a measurement, which OpenParamsWindow
                // checks.
                dinfo.P_InfoMeasure = false;
                info[b] = dinfo;
                #endregion

                // The measurement slot is free again.
                info[N_OTDRMAX] = null;
                freeMeasureSpace = true;
                // Taking the slot may have used the last free one.
                if (GetFreeInfoIdx() == -1) maxGraphicsReach = true;

                if (curOTDR == N_OTDRMAX) curOTDR = b; // если пришло измерение, когда другая ОТДР - трасса активна, то менять не нужно !!!!!!!!                                                
                #endregion
            }
        }

        //\DESRIPTION           TRUE if there is space for measure
        public bool CheckSpace()
        {
            // Reports whether the last ConnectionLost found a slot for the measurement.
            return freeMeasureSpace;
        }

        //\DESRIPTION           Event table show
        public bool ShowEventTable
        {
            get
            {
                return showTable;
            }
            set
            {
                // Showing the table expands the upper pane and its button strip, hiding collapses
                // them; the rows are refilled either way.
                splitContainer2.Panel1Collapsed = !value;
                panel1.Visible = value;
                showTable = value;

                FillEventTable();
            }
        }

         //\DESRIPTION           Fill the Event table for current OTDR-trace
        private void FillEventTable()
        {
            int wlength = 1000;

            DataGridViewRow Row = null;
            DataGridViewImageCell Cell = null;
            Char[] ss = null;
            String d,kk,kkk,zzz;
            decimal xp, zg;
            int wx;
            DataGridViewTextBoxCell gCell = null;
               

            // Rows are rebuilt from scratch for the current trace, which must be loaded.
            Table1.Rows.Clear();
            if (info[curOTDR].P_TNKE != 0)
                for (int i = 0; i < info[curOTDR].P_TNKE; i++)
                {
                    #region ReflectiveEvent

                    Row = new DataGridViewRow(); 

                    Cell = new DataGridViewImageCell();
                    ss = new Char[2];
                    // The icon follows the same rule as in DrawToBuffer; the code must have at
                    // least two characters.
                    info[curOTDR].P_EC[i].CopyTo(0, ss, 0, 2);
                    if (ss[1] == 'E')
                        Cell.Value = imageList1.Images[3];
                    else if (ss[0] == '0')
                    {
                        if (info[curOTDR].P_EL[i] >= 0)
                            Cell.Value = imageList1.Images[0];
                        else Cell.Value = imageList1.Images[1];
                    }
                    else Cell.Value = imageList1.Images[2];
                    Row.Cells.Add(Cell);

                    gCell = new DataGridViewTextBoxCell();
                    // The distance uses the unscrolled column, so the table doesn't change with
                    // scrolling; it is shown in km to 3 decimals.
                    wx = Convert.ToInt32((float)((10000.0 * (float)info[curOTDR].P_EPT[i] / (float)info[curOTDR].P_DS) * info[curOTDR].GetSetDec)) + 30;
                    zg = (Decimal)wlength;
                    xp = decimal.Round(GetLPostion(wx) / zg, 3);
                    d = Convert.ToString(xp);

                    // Values kept in thousandths become units; zero shows as "0".
                    if (info[curOTDR].P_EL[i] != 0)
                        kk = Convert.ToString(Convert.ToSingle((float)info[curOTDR].P_EL[i]) / wlength);
                    else kk = "0";

                    if (info[curOTDR].P_ACI[i] != 0)
                        kkk = Convert.ToString(Convert.ToSingle((float)info[curOTDR].P_ACI[i]) / wlength);
                    else kkk = "0";

                    if (info[curOTDR].P_ER[i] != 0)
                        zzz = Convert.ToString(Convert.ToSingle((float)info[curOTDR].P_ER[i]) /wlength);
                    else zzz = "0";

                    Row.Cells.Add(new DataGridViewTextBoxCell());
                    Row.Cells.Add(new DataGridViewTextBoxCell());
                    Row.Cells.Add(new DataGridViewTextBoxCell());
                    Row.Cells.Add(new DataGridViewTextBoxCell());
                    Row.Cells.Add(new DataGridViewTextBoxCell());
                    Row.Cells[1].Value = d;
                    Row.Cells[2].Value = kk;
                    Row.Cells[3].Value = kkk;
                    Row.Cells[4].Value = zzz;
                    // Column 5 holds the editable comment, which Table1_CellParsing and
                    // Table1_CellEndEdit write back into P_evCMT.
                    Row.Cells[5].Value = info[curOTDR].P_evCMT[i];

                    Table1.Rows.Add(Row);

                    #endregion
                }
         }

        //\DESRIPTION           Fill ImageList with event pictures
        private void FillImageList()
        {
            ResourceManager img = new ResourceManager("VisaViewer.img", Assembly.GetExecutingAssembly());

            // The order of Add fixes indices 0 to 3, the ones the event-code rule picks.
            this.imageList1 = new System.Windows.Forms.ImageList();
            this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.Add(img.GetObject("rNonReflectiveEvent+") as Bitmap);
            this.imageList1.Images.Add(img.GetObject("rNonReflectiveEvent-") as Bitmap);
            this.imageList1.Images.Add(img.GetObject("rReflectiveEvent") as Bitmap);
            this.imageList1.Images.Add(img.GetObject("rEndLine") as Bitmap);
        }

        public bool GetSetInfoPanelCollapsed
        {
            get
            {
                return splitContainer1.Panel1Collapsed;
            }
            set
            {
                // Hides or shows the left info panel with the trace tabs.
                splitContainer1.Panel1Collapsed = value;
            }
        }

        //\DESRIPTION           Recount cursors A and B
        public void ResetCursors()
        {
            // Writing the cursors back to themselves reruns clamping, labels and the mode result.
            ChangeCursorA(GetSetCursorA);
            ChangeCursorB(GetSetCursorB);
        }

        //\DESRIPTION           Filter current OTDR-trace or cancel the filter
        public void FilterTrace(bool mode)
        {
            // Filters or restores the current trace's samples.
            if (mode)
            {
                info[curOTDR].Adaptive_filtration();
                info[curOTDR].P_FTRD = true;
                cOTDRFiltered = true;
            }
            else
            {
                info[curOTDR].CancelFilter();
                info[curOTDR].P_FTRD = false;
                cOTDRFiltered = false;
            }
            // Cursor values and the graph are recomputed from the changed samples.
            ChangeCursorA(GetSetCursorA);
            ChangeCursorB(GetSetCursorB);
            RedrawGraph(false);
        }

        //\DESRIPTION           Get reper RadioButton by index
        public Object GetReperButton(short j)
        {
            // No range check: j must be 0 to 9.
            return radioButtonReper[j];
        }

        //\DESRIPTION           Get info TabControl by index
        public Object GetExitPage(short j)
        {
            // Returns the slot's whole TabControl.
            return InfoWnd[j];
        }

        public bool Filtered
        {
            get
            {
                return cOTDRFiltered;
            }
            set
            {
                cOTDRFiltered = value;
            }
        }
        public bool hasEvents()
        {
            // Whether the current trace has at least one event.
            if (info[curOTDR].P_TNKE == 0)
                return false;
            else return true;
        }
        public void GetPageForPrinting2(Graphics g, int h, int w, int top, int left, int dw, int dh)
        {
            #region printed values
            int wlength = 1000;

            int i;

            // Draws the current trace's event table for printing inside the area at left, top; the
            // clip covers width w and half of height h.
            g.Clear(GraphP.BackColor);

            Size cS = new Size(w, h / 2);
            Point cP = new Point(left, top);
            Rectangle rec = new Rectangle(cP, cS);

            g.SetClip(rec);

            SolidBrush px = new SolidBrush(Color.Black);
            Pen redPen2 = new Pen(Color.Black);
            Pen bp = new Pen(Color.Black);

            Font drawFont = new Font("Courier", 8);

            ResourceManager str = new ResourceManager("VisaViewer.str", Assembly.GetExecutingAssembly());
            int graphBegin = top + 2, a;
            decimal xp;
            #region report
            #region Title
            String temp;
            temp = str.GetString("revent");
            g.DrawString(temp, drawFont, px, Convert.ToSingle(left + 2), Convert.ToSingle(graphBegin));
            // Column edges are estimated from the header: font size times characters plus 3
            // pixels.
            a = left + 2 + Convert.ToInt32(drawFont.Size) * temp.Length + 3;

            temp = str.GetString("rdistance");
            g.DrawString(temp, drawFont, px, Convert.ToSingle(a), Convert.ToSingle(graphBegin));
            int ra = a + Convert.ToInt32(drawFont.Size) * temp.Length + 3;

            temp = str.GetString("reventloss");
            g.DrawString(temp, drawFont, px, Convert.ToSingle(ra), Convert.ToSingle(graphBegin));
            int paa = ra + Convert.ToInt32(drawFont.Size) * temp.Length + 3;

            temp = str.GetString("rattcoef");
            g.DrawString(temp, drawFont, px, Convert.ToSingle(paa), Convert.ToSingle(graphBegin));
            int ma = paa + Convert.ToInt32(drawFont.Size) * temp.Length + 3;

            temp = str.GetString("reventref");
            g.DrawString(temp, drawFont, px, Convert.ToSingle(ma), Convert.ToSingle(graphBegin));
            int taa = ma + Convert.ToInt32(drawFont.Size) * temp.Length + 3;

            temp = str.GetString("rcomment");
            g.DrawString(temp, drawFont, px, Convert.ToSingle(taa), Convert.ToSingle(graphBegin));
            // r is the right edge of the table frame.
            int r = left + w;

            #endregion

            #region Content
            if (info[curOTDR].P_TNKE != 0)
                for (i = 0; i < info[curOTDR].P_TNKE; i++)
                {
                    #region  ReflectiveEvent
                    // Each event row lies 1.5 font heights below the one before.
                    graphBegin = graphBegin + Convert.ToInt32(drawFont.Height * 1.5);
                    char[] ss;
                    byte q;
                    ss = new Char[2];
                    info[curOTDR].P_EC[i].CopyTo(0, ss, 0, 2);
                    if (ss[1] == 'E')
                        q = 3;
                    else if (ss[0] == '0')
                    {
                        if (info[curOTDR].P_EL[i] >= 0)
                           q = 0;
                        else q = 1;
                    }
                    else q = 2;
                    // The icon is centred in the first column.
                    g.DrawImage(imageList1.Images[q], Convert.ToInt32((a - left) / 2) + left - 12, graphBegin);

                    // Distances as in FillEventTable, from the unscrolled column.
                    int wx = Convert.ToInt32((float)((10000.0 * (float)info[curOTDR].P_EPT[i] / (float)info[curOTDR].P_DS) * info[curOTDR].GetSetDec)) + 30;
                    decimal zg = (Decimal)wlength;
                    xp = decimal.Round(GetLPostion(wx) / zg, 3);
                    String d = Convert.ToString(xp), kk, kkk, zzz;

                    if (info[curOTDR].P_EL[i] != 0)
                        kk = Convert.ToString(Convert.ToSingle((float)info[curOTDR].P_EL[i]) / wlength);
                    else kk = "0";

                    if (info[curOTDR].P_ACI[i] != 0)
                        kkk = Convert.ToString(Convert.ToSingle((float)info[curOTDR].P_ACI[i]) / wlength);
                    else kkk = "0";

                    if (info[curOTDR].P_ER[i] != 0)
                        zzz = Convert.ToString(Convert.ToSingle((float)info[curOTDR].P_ER[i]) / wlength);
                                        else zzz = "0";               

                    g.DrawString(d, drawFont, px, Convert.ToSingle(a), Convert.ToSingle(graphBegin));
                    g.DrawString(kk, drawFont, px, Convert.ToSingle(ra), Convert.ToSingle(graphBegin));
                    g.DrawString(kkk, drawFont, px, Convert.ToSingle(paa), Convert.ToSingle(graphBegin));
                    g.DrawString(zzz, drawFont, px, Convert.ToSingle(ma), Convert.ToSingle(graphBegin));
                    g.DrawString(info[curOTDR].P_evCMT[i], drawFont, px, Convert.ToSingle(taa), Convert.ToSingle(graphBegin));

                    #endregion
                }
            graphBegin = graphBegin + Convert.ToInt32(drawFont.Height * 1.5);
            // Outer frame and column separators reach down to below the last row.
            g.DrawLine(bp,left, top, r, top);
            g.DrawLine(bp,left, top, left, graphBegin);
            g.DrawLine(bp,left, graphBegin, r, graphBegin);
            g.DrawLine(bp,r, top, r, graphBegin);
            g.DrawLine(bp, a-3, top, a - 3, graphBegin);
            g.DrawLine(bp, ra-3, top, ra - 3, graphBegin);
            g.DrawLine(bp, paa - 3, top, paa - 3, graphBegin);
            g.DrawLine(bp, ma - 3, top, ma - 3, graphBegin);
            g.DrawLine(bp, taa - 3, top, taa - 3, graphBegin);

            // A rule under the header row.
            graphBegin = top+2+Convert.ToInt32(drawFont.Height * 1.2);
            g.DrawLine(bp, left, graphBegin, r, graphBegin);
            px.Dispose();
            redPen2.Dispose();
            bp.Dispose();
            drawFont.Dispose();
            #endregion
            #endregion
            #endregion
        }
         #endregion

        //\DESRIPTION     Handler to Tab on same CWin
        private void CloseOTDR(object sender, System.EventArgs e)
        {
            byte index;
            TabControl temp = (TabControl)sender;

            #region Close
            // Choosing the page with index 2 makes its slot current without a redraw.
            if (temp.SelectedIndex == 2)
                for (byte i = 0; i != N_OTDRMAX + 1; i++)
                    if (sender == InfoWnd[i])
                    {
                        index = i;
                            ChangeCurOTDR((byte)i, false);
                        break;
                    }
            #endregion
        }
        #region ~ BAD KOD

        private void hScrollBar1_Scroll(object sender, ScrollEventArgs e)
        {
            // The offset follows the bar, then graph and maps are redrawn.
            firstX = hScrollBar1.Value;
            if (firstX != 0) kfX = (float)hScrollBar1.Maximum / (float)firstX;
            else kfX = 0;
            RedrawGraph(false);
            RedrawMaps();
        }

        private void toolStripStatusLabel3_TextChanged(object sender, EventArgs e)
        {

        }
        public object GetGraphPanel()
        {
            return GraphP;
        }
        
        private byte FindObjectIndex(object sender,object[] comparison_object)
        {
            // Returns the slot whose entry is the sender, or curOTDR when none matches.
            for (byte j = 0; j != N_OTDRMAX + 1; j++)
                if (sender == comparison_object[j])
                    return j;
            return (byte)curOTDR;
        }
        private unsafe void DetermineMapRectSize(byte i, int* x0, int* y0, int* w, int* h)
        {
            unsafe
            {
                // For the current slot the rectangle is the map shrunk by the zoom: width (map
                // width − 1) / kosX, at least 1, and left edge firstX / scroll maximum × map width
                // × (kosX − 1) / kosX. A 251-pixel map at kosX 5 gives a width of 50.
                if (i == curOTDR)
                {
                    Debug.WriteLine(Convert.ToString(hScrollBar1.Maximum));
                    *w = Convert.ToInt32((float)(MapPanel[i].Width - 1) / kosX);
                    if (*w == 0) *w = *w + 1;
                    *h = Convert.ToInt32((float)(MapPanel[i].Height - 1) / kosY);
                    if (*h == 0) *h = *h + 1;
                    // An unzoomed axis starts the rectangle at 0, which also keeps a zero scroll
                    // maximum out of the division.
                    if (kosX != 1) *x0 = Convert.ToInt32((float)firstX / (float)hScrollBar1.Maximum * MapPanel[i].Width * (kosX - 1) / kosX);
                    else *x0 = 0;
                    if (kosY != 1) *y0 = Convert.ToInt32((float)firstY / (float)vScrollBar1.Maximum * MapPanel[i].Height * (kosY - 1) / kosY);
                    else *y0 = 0;
                }
                else
                {
                    float kDb, kf;

                    // Another slot's map uses kf and the DbMax ratio, as CountFirstXY does.
                    kf = (float)info[curOTDR].P_TNDP * info[curOTDR].P_DS / ((float)info[i].P_TNDP * info[i].P_DS);
                    kDb = ((float)DbMax[curOTDR] / (float)DbMax[i]);

                    *w = Convert.ToInt32((float)(MapPanel[i].Width - 1) / kosX * kf);
                    if (*w == 0) *w = *w + 1;
                    *h = Convert.ToInt32((float)(MapPanel[i].Height - 1) / kosY * kDb);
                    if (*h == 0) *h = *h + 1;
                    if (kosX != 1) *x0 = Convert.ToInt32((float)firstX / (float)hScrollBar1.Maximum * MapPanel[i].Width * (kosX - 1) / kosX * kf);
                    else *x0 = 0;
                    // The rectangle is trimmed to stay inside that map.
                    if (*x0 + *w >= MapPanel[i].Width) *w = MapPanel[i].Width - *x0 - 1;
                    if (kosY != 1) *y0 = Convert.ToInt32((float)firstY / (float)vScrollBar1.Maximum * MapPanel[i].Height * (kosY - 1) / kosY * kDb);
                    else *y0 = 0;
                    if (*y0 + *h >= MapPanel[i].Height) *h = MapPanel[i].Height - *y0 - 1;
                }
            }
        }
        public void Analysis()
        {
            AutoAnalysis aa = new AutoAnalysis();

            // Runs the automatic event search on the current slot.
            aa.Analysis(info, (byte)curOTDR);

            // The table is refreshed only while it is shown.
            if (!splitContainer2.Panel1Collapsed)
                FillEventTable();

            RedrawGraph(false);

            // Disposed only when AutoAnalysis implements IDisposable.
            if (aa as IDisposable != null)(aa as IDisposable).Dispose();
        }

        //\DESRIPTION           Open the parameters window of the trace i filled from its Info; on OK the trace keeps the edits
        private void OpenParamsWindow(int i)
        {
            Info inf = info[i];

            // Only one parameters window per ChildWindow: the previous one is closed first.
            CloseParamsWindow();
            pWnd = new Params();
            // The date comes from the slot's list row, as FillInfoWnd formatted it.
            pWnd.SetDateTime(Data[i].SubItems[1].Text);
            pWnd.SetTBCable(inf.P_CID);
            pWnd.SetTBVolokno(inf.P_FID);
            pWnd.SetTBBeginLine(inf.P_OL);
            pWnd.SetTBEndLine(inf.P_TL);
            pWnd.SetTBOperator(inf.P_OP);
            pWnd.SetTBComment(inf.P_CMT);
            // Codes become combo indices by their place in these lists; an unknown code gives −1.
            pWnd.SetCBVoloknoType(Array.IndexOf(new short[] { 651, 652, 653, 655 }, inf.P_FT));
            pWnd.SetCBIf(Array.IndexOf(new string[] { "BC", "RC", "OT" }, inf.P_CDF));
            pWnd.SetCBOtdrType(Array.IndexOf(new string[] { "ST", "RT", "DT", "RF" }, inf.P_TT));
            // A measurement slot, while Otdr.Current is set, shows the next measurement's settings
            // as choices; other traces show their stored values as text.
            if (inf.P_InfoMeasure && Otdr.Current != null)
            {   // the settings of the next measurement
                pWnd.SetWaveLengthItems(Otdr.Current.WaveLengthItems());
                pWnd.SetWL((byte)inf.P_NWL);
                pWnd.SetRI(inf.P_RaI);
                pWnd.SetPI(inf.P_PuI);
                pWnd.SetAT(inf.P_TAI);
            }
            else
            {
                pWnd.SetWaveLengthText(WaveLength[i].SubItems[1].Text);
                pWnd.SetRangeText(Range[i].SubItems[1].Text);
                pWnd.SetPulseText(Pulse[i].SubItems[1].Text);
                pWnd.SetAverageTText(TAverage[i].SubItems[1].Text);
            }
            // Stored integers are shown scaled: P_GI / 100000, the thresholds / 1000 and P_BC /
            // 10, so 146800 shows as 1.468.
            pWnd.SetGI(Convert.ToString(inf.P_GI / 100000m));
            pWnd.GetSetLT = Convert.ToString(inf.P_LT / 1000m);
            pWnd.GetSetRT = Convert.ToString(inf.P_RT / 1000m);
            pWnd.GetSetET = Convert.ToString(inf.P_ET / 1000m);
            pWnd.GetSetBC = Convert.ToString(inf.P_BC / 10m);
            pWnd.SetProducer(inf.P_SN);
            pWnd.SetMainModule(inf.P_MFID);
            pWnd.SetSerialNumberMainModule(inf.P_OTDR);
            pWnd.SetModule(inf.P_OMID);
            pWnd.SetSerialNumberModule(inf.P_OMSN);

            // Closing handlers run in subscription order: the Info's own handler first, then the
            // one below.
            pWnd.FormClosing += inf.Params_FormClosing;
            pWnd.FormClosing += delegate (object sender, FormClosingEventArgs e)
            {
                Params p = (Params)sender;
                // The slot is looked up again because ConnectionLost may have moved the trace
                // while the window was open; −1 means it is gone.
                int j = Array.IndexOf(info, inf);
                if (p.GetButtonPressed() == 1 && j >= 0)
                {   // the window's own list shows what changed
                    WaveLength[j].SubItems[1].Text = p.GetWave();
                    Range[j].SubItems[1].Text = p.GetRange();
                    Pulse[j].SubItems[1].Text = p.GetPulse();
                    TAverage[j].SubItems[1].Text = p.GetAverageT();
                    n[j].SubItems[1].Text = p.GetGI();
                    if (j == curOTDR) { ResetCursors(); FillEventTable(); RedrawGraph(false); }   // distances on the new n
                }
                // Forgets pWnd only when it is still this window, since a newer one may already be
                // open.
                if (pWnd == p) pWnd = null;
            };
            // Shown modeless, owned by this window.
            pWnd.Show(this);
        }
        public void CloseParamsWindow()
        {
            // The FormClosing handler then clears pWnd.
            if (pWnd != null)
                pWnd.Close();
        }
        public bool P_XReachMax
        {
            get
            {
                return XReachMax;
            }
        }
        public bool P_YReachMax
        {
            get
            {
                return YReachMax;
            }
        }

        private void BDelete_Click(object sender, EventArgs e)
        {
            int i = 0;

           // Nothing happens for a trace without events.
           if(info[curOTDR].P_TNKE != 0)
           {
                int temp;
                // The cursors are ordered and turned into samples; events strictly between them
                // are deleted.
                if (GetSetCursorA < GetSetCursorB) temp = GetSetCursorA;
                else temp = GetSetCursorB;

                int iBegin = Convert.ToInt32((float)(temp - 30 + firstX) / (float)info[curOTDR].GetSetDec);
                if (GetSetCursorB > GetSetCursorA) temp = GetSetCursorB;
                else temp = GetSetCursorA;
                int iEnd = Convert.ToInt32((float)(temp - 30 + firstX) / (float)info[curOTDR].GetSetDec);
                int lPos = -1;
                
                // lPos becomes the first event in range and i the last; with positions in
                // ascending order the events between them form one block.
                for (int j = 0; j < info[curOTDR].P_TNKE; j++)
                {
                    int wx = (int)(10000 * ((float)info[curOTDR].P_EPT[j] / (float)info[curOTDR].P_DS));
                    if (wx < iEnd && wx > iBegin)
                    {
                        if (lPos != -1) i = j;
                        else
                        {
                            lPos = j;
                            i = j;                        
                        }
                    }
                    
                }
                #region Delete Function
                if (lPos != -1)
                {
                    // The tail after the block slides down to lPos in each parallel array.
                    if (i < info[curOTDR].P_TNKE - 1)
                    {
                        Array.Copy(info[curOTDR].P_EPT, i + 1, info[curOTDR].P_EPT, lPos,
                                                            info[curOTDR].P_TNKE - (i + 1));

                        Array.Copy(info[curOTDR].P_EC, i + 1, info[curOTDR].P_EC, lPos,
                                                            info[curOTDR].P_TNKE - (i + 1));

                        Array.Copy(info[curOTDR].P_EL, i + 1, info[curOTDR].P_EL, lPos,
                                                            info[curOTDR].P_TNKE - (i + 1));

                        Array.Copy(info[curOTDR].P_ER, i + 1, info[curOTDR].P_ER, lPos,
                                                            info[curOTDR].P_TNKE - (i + 1));

                        Array.Copy(info[curOTDR].P_ACI, i + 1, info[curOTDR].P_ACI, lPos,
                                                            info[curOTDR].P_TNKE - (i + 1));

                        Array.Copy(info[curOTDR].P_evCMT, i + 1, info[curOTDR].P_evCMT, lPos,
                                                            info[curOTDR].P_TNKE - (i + 1));
                    }

                        // Each array then shrinks by the block size i − lPos + 1 and P_TNKE
                        // follows: with 5 events and events 1 to 3 in range, event 4 moves to 1
                        // and 2 remain.
                        int[] t1 = info[curOTDR].P_EPT;
                        Array.Resize<int>(ref t1, info[curOTDR].P_EPT.Length - (i - lPos + 1));
                        info[curOTDR].P_EPT = t1;

                        string[] t3 = info[curOTDR].P_EC;
                        Array.Resize<string>(ref t3, info[curOTDR].P_EC.Length - (i - lPos + 1));
                        info[curOTDR].P_EC = t3;

                        short[] t4 = info[curOTDR].P_EL;
                        Array.Resize<short>(ref t4, info[curOTDR].P_EL.Length - (i - lPos + 1));
                        info[curOTDR].P_EL = t4;

                        int[] t5 = info[curOTDR].P_ER;
                        Array.Resize<int>(ref t5, info[curOTDR].P_ER.Length - (i - lPos + 1));
                        info[curOTDR].P_ER = t5;

                        short[] t6 = info[curOTDR].P_ACI;
                        Array.Resize<short>(ref t6, info[curOTDR].P_ACI.Length - (i - lPos + 1));
                        info[curOTDR].P_ACI = t6;

                        string[] t7 = info[curOTDR].P_evCMT;
                        Array.Resize<string>(ref t7, info[curOTDR].P_evCMT.Length - (i - lPos + 1));
                        info[curOTDR].P_evCMT = t7;

                        info[curOTDR].P_TNKE = (short)(info[curOTDR].P_TNKE - (i - lPos + 1));
                }
                #endregion
                // Table and graph show the remaining events.
                FillEventTable();
                RedrawGraph(false);
           }
        }

        private void listView1_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        private void Table1_CellParsing(object sender, DataGridViewCellParsingEventArgs e)
        {
            // Column 5 is the comment; a parsed edit is stored for that event when the row exists.
            if (e.ColumnIndex == 5 &&
                e.RowIndex < info[curOTDR].P_evCMT.Length)
            {
                info[curOTDR].P_evCMT[e.RowIndex] = Convert.ToString(e.Value);
            }
        }

        // Mono's grid commits an edit without CellParsing: the comment is stored when the edit ends too
        private void Table1_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            // Rows beyond the comment array are ignored here as well.
            if (e.ColumnIndex == 5 && e.RowIndex < info[curOTDR].P_evCMT.Length)
                info[curOTDR].P_evCMT[e.RowIndex] = Convert.ToString(Table1.Rows[e.RowIndex].Cells[5].Value);
        }

        private void ChangeCurOTDR(byte i,bool pRedraw)
        {
            // Switching traces resets zoom and offsets, since they are measured on the current
            // trace's scales.
            curOTDR = i;
            // The title shows the new trace's file name.
            Text = info[curOTDR].P_FileName;
            kosX = 1;
            kosY = 1;
            firstX = 0;
            firstY = 0;

            // The table follows the new trace only while it is shown.
            if (!splitContainer2.Panel1Collapsed)
                FillEventTable();

            if (pRedraw)
                RedrawGraph(false);          
        }

        private void BAddEvent_Click(object sender, EventArgs e)
        {
            // the new event, non-reflective at first, that the main cursor of 5P places
            addEventIndex = info[curOTDR].P_TNKE;
            // The count grows first, then IncrementEventMas; the new entry gets a non-reflective
            // code (first character '0'), a marker type and a blank comment.
            info[curOTDR].P_TNKE = (short)(addEventIndex + 1);
            info[curOTDR].IncrementEventMas();
            info[curOTDR].P_EC[addEventIndex] = "0F9999";
            info[curOTDR].P_LMT[addEventIndex] = "LS";
            info[curOTDR].P_evCMT[addEventIndex] = " ";
            // Entering add mode switches to 5P, which places and stores the event through
            // ChangeMainCursor.
            SetEventControlsVisibility(false);
        }
        private void SetEventControlsVisibility(bool p)
        {
            // The strip shows Delete and Add outside add mode, OK and Event Type inside it.
            bDelete.Visible = p;
            bAddEvent.Visible = p;
            bOK.Visible = !p;
            bEventType.Visible = !p;

            // While adding, the reference buttons are disabled so the current trace can't change.
            for(int i = 0;i!= N_OTDRMAX+1;i++)
                if(info[i] != null)
                    radioButtonReper[i].Enabled = p;

            // addMode is set before SetRegim so that the ChangeMainCursor call inside SetRegim
            // already stores the event; on the way back it is cleared first so nothing is stored.
            if (!p)
            {
                addMode = true;
                cursorsNeedSet = true;
                // The earlier mode is kept for the return through bOK_Click.
                lastRegim = regim;
                SetRegim(1, true);
            }
            else
            {
                addMode = false;
                SetRegim(lastRegim, true);
            }
        }
        private int FindLeftRigthEvent(bool leftOrRight)
        {
            int temp;
            int ret = -1, t;
            if (leftOrRight) // Ищем слева
            {
                // Returns the last event at or left of the main cursor's sample.
                for (int j = 0; j < info[curOTDR].P_TNKE; j++)
                {
                    int wx = (int)(10000 * ((float)info[curOTDR].P_EPT[j] / (float)info[curOTDR].P_DS));
                    if ((float)wx <= (float)(GetSetCursorM - 30 + firstX) / info[curOTDR].GetSetDec)
                    {
                        ret = j;
                    }
                }
            }
            else // Ищем справа
            {
                // Scanning from the end and overwriting, ret ends at the first event right of the
                // main cursor.
                for (int j = info[curOTDR].P_TNKE - 1; j >= 0; j--)
                {
                    temp = (int)(10000 * ((float)info[curOTDR].P_EPT[j] / (float)info[curOTDR].P_DS));
                    if ((float)temp > (float)(GetSetCursorM - 30 + firstX) / info[curOTDR].GetSetDec)
                    {
                        ret = j;
                    }
                }
            }
            // −1 when no event lies on that side.
            t = ret;

            return t;
        }
        private void CountEventReflectance(int i)
        {
            int a;
            float temp;
            char[] ss = null;

            ss = new Char[2];
            info[curOTDR].P_EC[i].CopyTo(0, ss, 0, 2);
            // Non-reflective events, first code character '0', get 0.
            if (ss[0] == '0') info[curOTDR].P_ER[i] = 0;
            else
            {
                // From the main cursor's sample, up to 49 following samples are searched for the
                // peak; a tie moves it further right, and the search stops at the end of the data.
                temp = (float)(GetSetCursorM - 30 + firstX) / info[curOTDR].GetSetDec;
                 int max = info[curOTDR].P_DbData[(int)((double)temp)],maxi=0;
                for (a = 1; a < 50; a++)
                {
                    if((double)temp + (float)a>=info[curOTDR].P_DbData.Length)break;
                     if (info[curOTDR].P_DbData[(int)((double)temp + (float)a)] <= max)   // the peak: the smallest sample, the highest point drawn
                     {
                         max = info[curOTDR].P_DbData[(int)((double)temp + (float)a)];
                         maxi = a; 
                     }
                }
                // Reflectance between the start sample and the peak; with no sample at or below
                // the start maxi stays 0 and Count_REFAn returns 0.
                info[curOTDR].P_ER[i] = Count_REFAn((int)((double)temp), (int)((double)temp + maxi));
            }
        }

        private void bEventType_Click(object sender, EventArgs e)
        {
            char[] ss = new Char[2];
            info[curOTDR].P_EC[addEventIndex].CopyTo(0, ss, 0, 2);
            byte temp;
            // The dialog starts on 0 for a non-reflective event, 1 otherwise.
            if (ss[0] == '0') temp = 0;
            else temp = 1;
            EventTypeSelect ets = new EventTypeSelect(temp);

            ets.FormClosing += new FormClosingEventHandler(EventTypeSelect_FormClosing);
            // Modal: the closing handler has run by the time ShowDialog returns.
            ets.ShowDialog();
        }

        private void EventTypeSelect_FormClosing(object sender, FormClosingEventArgs e)
        {
            char[] ss;
            byte ET;
            EventTypeSelect ets = (EventTypeSelect)sender;
            ET = ets.p_selectedEvent;
            // A choice of 3 keeps the code; 0 sets the first character to '0', any other to '1',
            // keeping the other five characters.
            if (ET != 3)
            {
                ss = new Char[6];
                // The code must have at least six characters for this copy.
                info[curOTDR].P_EC[addEventIndex].CopyTo(0, ss, 0, 6);
                if (ET == 0) ss[0] = '0';
                else ss[0] = '1';
                info[curOTDR].P_EC[addEventIndex] = new string(ss);
            }
            // The reflectance is recomputed for the new type and the table refreshed.
            CountEventReflectance(addEventIndex);
            FillEventTable();
        }
        public int Count_REFAn(int p1, int p2)
        {
            float p;
            int a;

            // As Count_REF, but on two samples given by index, with raw values over 1000.
            p = Module1.abs((float)((-(float)info[curOTDR].P_DbData[p1] / 1000 + (float)info[curOTDR].P_DbData[p2] / 1000) * 0.2));
            Debug.WriteLine("Db1=" + System.Convert.ToString((float)info[curOTDR].P_DbData[p1]) + " Db2=" + System.Convert.ToString((float)info[curOTDR].P_DbData[p2]));
            // Equal levels give 0.
            if (Module1.pow(10, p) - 1 <= 0)
            {
                return 0;
            }
            else
            {
                float r = (float)(10 * Math.Log10((Module1.pow(10, p) - 1)));
                p = (-(float)info[curOTDR].P_BC / 10 + 10 * Convert.ToSingle(Math.Log10(info[curOTDR].P_PWU)));

                // The result is kept in thousandths as an int: −40.458 is stored as −40458.
                a = (int)(1000 * Math.Round(r + p,3));
                return a;
            }
        }

        public  Object GetAddButton()
        {
            return bAddEvent;
        }
        public Object GetOKButton()
        {
            return bOK;
        }

        //\DESRIPTION               Replace the info by index
        public void CopyInfo(Info tinfo,short j)
        {
            // The old Info is disposed before the slot takes the new one.
            if (info[j] != null) info[j].Dispose();
            info[j] = tinfo;
        }

        private unsafe bool lsa2(float* A, float* B, float* A_db, int p1, int p2)
        {
            int i;
            uint n;
            double m_sum; 
            double y_sum; 
            double xy_sum;
            double N;
            bool ret;
            double p_sum = 0;
            N = 0;
            xy_sum = 0; m_sum=0; y_sum=0;
            // Works on sample indices, not screen columns: x is the index i itself and y the raw
            // value over 1000 with no change of sign.
            n = (uint)Math.Abs(p1 - p2);
            // Fewer than 4 samples give no line.
            if (n < 4) return false;

            unsafe
            {
                int u1;
                if (p1 < p2) u1 = p1; else u1 = p2;
                for (i = u1; i < ((p2 > p1) ? p2 : p1); i++)
                {
                    // Samples past the end of the data end the sums.
                    if (i >= info[curOTDR].P_DbData.Length) break;

                    N = (double)info[curOTDR].P_DbData[i] / 1000;

                    y_sum += N;
                    m_sum += (double)i;// x
                    xy_sum += N * (double)i;
                    p_sum += (double)i * i;
                }

                // Same normal equations as lsa1; a zero denominator gives false.
                double temp = (double)n * p_sum - (m_sum * m_sum);
                if (temp == 0) return false;
                *A = (float)(((double)n * xy_sum - (double)m_sum * (double)y_sum) / temp);


                *B = (float)((y_sum - *A * m_sum) / (double)n);
                float temp2, temp3;
                temp3 = (float)((float)info[curOTDR].P_DS * Module1.cpn * (float)p2 / (9.99999995904E+11 * (float)info[curOTDR].P_GI));
                temp2 = (float)((float)info[curOTDR].P_DS * Module1.cpn * (float)p1 / (9.99999995904E+11 * (float)info[curOTDR].P_GI));
                *A_db = (float)((float)n * (double)*A / Module1.abs((float)(temp3 - temp2)));
                ret = true;
            }
            
            return ret;
        }
#endregion

        private void ChildWindow_SizeChanged(object sender, EventArgs e)
        {

        }

        private void splitContainer1_Panel1_Resize(object sender, EventArgs e)
        {
            // Keeps the minimum form width at the info panel width plus 60, but never below 300: a
            // 250-pixel panel gives 310.
            if (splitContainer1.Panel1.Width + 60 > 300)
                MinimumSize = new Size(splitContainer1.Panel1.Width + 60, MinimumSize.Height);
            else MinimumSize = new Size(300, MinimumSize.Height);
        }
    }
}
