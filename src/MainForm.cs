/*
 * Runs the MDI main window: it builds a menu whose item names double as resource keys, sends most
 * menu jobs to the active ChildWindow through Child, and opens trace files read by SorFile into
 * child windows. A file goes to the active window unless there is none or it is full; ShowTrace
 * then makes the new trace current and wires its Close tab. The fields device and setup are shared
 * state: Measure, UpdateSoftware and WriteNumber do nothing useful until Connect has set device,
 * and the setup window's items are enabled or disabled as the device comes and goes.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Windows.Forms;

namespace VisaViewer
{
    /// <summary>
    /// The MDI main window: it opens trace files into ChildWindow windows and gives each job a menu item.
    /// </summary>
    public class MainForm : Form
    {
        /// <summary>
        /// Looked up by the Name of each menu item and by the r-prefixed message keys; GetString
        /// uses the thread's current UI culture, which SetLanguage changes.
        /// </summary>
        private readonly ResourceManager str = new ResourceManager("VisaViewer.str", Assembly.GetExecutingAssembly());
        private readonly MenuStrip menu = new MenuStrip();
        /// <summary>
        /// Null while no device is connected; Connect sets it and Disconnect clears it, and every
        /// device job checks it first.
        /// </summary>
        private Otdr device;
        /// <summary>
        /// Null while no setup window is open; FormClosed clears it, so Setup can tell whether to
        /// make a new one or bring the old one forward.
        /// </summary>
        private SetupFactory setup;

        /// <summary>Shows a message; the tests put their own in its place.</summary>
        public Action<string> Say = text => MessageBox.Show(text, "VisaViewer");

        public MainForm(string[] files)
        {
            IsMdiContainer = true;
            Text = "VisaViewer";
            Size = new Size(1100, 700);

            // The overload with an EventHandler makes a leaf item and returns it; the overload
            // with items makes the top-level menu from those leaves and adds it to the strip.
            Add("mfile", Add("mopen", (s, e) => OpenDialog()), Add("mprint", (s, e) => Print()));
            // The five mode items pass the indices 0 to 4 to SetRegim, in menu order.
            Add("mmode", Add("m2p", (s, e) => Child(c => c.SetRegim(0, true))), Add("m5p", (s, e) => Child(c => c.SetRegim(1, true))),
                Add("mref", (s, e) => Child(c => c.SetRegim(2, true))), Add("morl", (s, e) => Child(c => c.SetRegim(3, true))),
                Add("mlsa", (s, e) => Child(c => c.SetRegim(4, true))));
            // The chained assignment flips the window's scale flag and sets the menu item's check
            // mark to the same new value.
            Add("mzoom", Add("mzoomin", (s, e) => Child(c => c.MouseScroll(true))), Add("mzoomout", (s, e) => Child(c => c.MouseScroll(false))),
                Add("mzoomrect", (s, e) => Child(c => c.GetSetScaleChecked = ((ToolStripMenuItem)s).Checked = !c.GetSetScaleChecked)),
                Add("mzoomcancel", (s, e) => Child(c => c.CancelScale())));
            // The grid item flips the flag and then redraws the graph itself.
            Add("mview", Add("mtable", (s, e) => Child(c => c.ShowEventTable = !c.ShowEventTable)),
                Add("minfopanel", (s, e) => Child(c => c.GetSetInfoPanelCollapsed = !c.GetSetInfoPanelCollapsed)),
                Add("mgrid", (s, e) => Child(c => { c.GetSetGrid = !c.GetSetGrid; c.RedrawGraph(false); })));
            Add("mtrace", Add("manalysis", (s, e) => Child(c => c.Analysis())), Add("mfilter", (s, e) => Child(c => c.FilterTrace(!c.Filtered))));
            // These two leaf names are display texts rather than keys; if the resources have no
            // string of that name, SetTexts falls back to the name as it stands.
            Add("mlang", Add("English", (s, e) => SetLanguage("en")), Add("Русский", (s, e) => SetLanguage("ru")));
            Add("mdevice", Add("mconnect", (s, e) => Connect()), Add("mmeasure", (s, e) => Measure()),
                Add("mdisconnect", (s, e) => Disconnect()), Add("msetup", (s, e) => Setup()));
            MainMenuStrip = menu;
            Controls.Add(menu);
            // Runs after every item exists, because it only sets the texts of items already on the
            // strip.
            SetTexts();

            // The command-line files are opened only once the main window is on screen, so
            // NewChild reads the MDI client's size after layout.
            Shown += (s, e) => { foreach (string f in files) OpenFile(f); };
            // the scale of the traces is shared by all windows: the active one sets it again
            MdiChildActivate += (s, e) => Child(c => c.RedrawGraph(false));
        }

        /// <summary>
        /// Text and Name both start as the key; SetTexts replaces the text later, and Item finds
        /// the item by the key.
        /// </summary>
        private ToolStripMenuItem Add(string name, EventHandler click)
        {
            return new ToolStripMenuItem(name, null, click, name);
        }

        private void Add(string name, params ToolStripMenuItem[] items)
        {
            // This constructor takes no name, so Name is set on its own line for SetTexts to find
            // the key.
            ToolStripMenuItem item = new ToolStripMenuItem(name, null, items);
            item.Name = name;
            menu.Items.Add(item);
        }

        /// <summary>The menu item of that name.</summary>
        public ToolStripMenuItem Item(string name)
        {
            // Only the second level is searched, so a top-level menu name never matches; the first
            // match wins.
            foreach (ToolStripMenuItem top in menu.Items)
                foreach (ToolStripItem item in top.DropDownItems)
                    if (item.Name == name) return (ToolStripMenuItem)item;
            // Null when no leaf item has that name.
            return null;
        }

        private void SetTexts()
        {
            foreach (ToolStripItem top in menu.Items)
            {
                top.Text = str.GetString(top.Name) ?? top.Name;
                // The cast holds because the params overload of Add only puts ToolStripMenuItem
                // objects on the strip.
                foreach (ToolStripItem item in ((ToolStripMenuItem)top).DropDownItems)
                    item.Text = str.GetString(item.Name) ?? item.Name;
            }
        }

        private void Child(Action<ChildWindow> job)
        {
            // Menu jobs are dropped silently when no window is active or the active one is not a
            // ChildWindow.
            ChildWindow cw = ActiveMdiChild as ChildWindow;
            if (cw != null) job(cw);
        }

        // a new window, shown when it has its first trace
        private ChildWindow NewChild()
        {
            ChildWindow cw = new ChildWindow();
            cw.MdiParent = this;
            // Manual placement keeps the Bounds set below from being overridden when the window is
            // shown.
            cw.StartPosition = FormStartPosition.Manual;
            foreach (Control c in Controls)
                if (c is MdiClient) cw.Bounds = new Rectangle(Point.Empty, c.ClientSize);
            return cw;
        }

        // the new trace idx becomes the current one, and its Close tab closes it
        private void ShowTrace(ChildWindow cw, short idx)
        {
            // Samples are in thousandths of a dB, so the scale top is the largest sample in dB
            // plus one, rounded up: a highest sample of 23456 gives 23.456, then ceiling of
            // 24.456, so 0 to 25 dB. With no samples it stays at 0 to 1.
            float maxDb = 0;
            foreach (ushort v in ((Info)cw.GetInfo(idx)).P_DbData) maxDb = Math.Max(maxDb, v / 1000f);
            cw.SetDbMinMax(0, (float)Math.Ceiling(maxDb + 1), idx);
            // Only slots 0 to 9 are checked; every other filled slot loses its reference radio
            // button, so only the new trace keeps its check.
            for (short j = 0; j < 10; j++)
                if (j != idx && cw.GetInfo(j) != null) ((RadioButton)cw.GetReperButton(j)).Checked = false;
            TabControl tabs = (TabControl)cw.GetExitPage(idx);
            // Removing before adding keeps the handler attached once when the same slot is shown
            // again, as Measure does with its reused slot.
            tabs.SelectedIndexChanged -= CloseTrace;
            tabs.SelectedIndexChanged += CloseTrace;
            cw.SetCurOTDR(idx);
            // The window's filter flag follows the trace's own stored flag.
            cw.Filtered = ((Info)cw.GetInfo(idx)).P_FTRD;
            cw.ResetCursors();
            cw.Show();
            cw.RedrawGraph(false);
            cw.RedrawMaps();
        }

        private void CloseTrace(object sender, EventArgs e)
        {
            // Only choosing the third tab (index 2) closes; selecting any other tab does nothing
            // here.
            if (((TabControl)sender).SelectedIndex != 2) return;
            ChildWindow cw = (ChildWindow)((Control)sender).FindForm();
            cw.CloseParamsWindow();
            // The last trace closes the whole window; otherwise only the current trace is removed.
            if (cw.IfGraphLast()) cw.Close();
            else cw.GraphClose();
        }

        private void OpenDialog()
        {
            OpenFileDialog dlg = new OpenFileDialog { Filter = "SOR (*.sor)|*.sor|*.*|*.*", Multiselect = true };
            if (dlg.ShowDialog(this) == DialogResult.OK)
                foreach (string f in dlg.FileNames) OpenFile(f);
        }

        /// <summary>
        /// Opens the trace file into the active window, or into a new one when there is none or it is full.
        /// </summary>
        public void OpenFile(string path)
        {
            Info inf;
            try
            {
                inf = SorFile.Read(path);
            }
            catch (Exception e) when (e is IOException || e is InvalidDataException || e is UnauthorizedAccessException)
            {
                Say(e.Message);
                return;
            }

            ChildWindow cw = ActiveMdiChild as ChildWindow;
            // A window that VerifyMaxGraphics reports as full is left alone and the trace gets a
            // new one.
            if (cw == null || cw.VerifyMaxGraphics()) cw = NewChild();
            // CreateSorObject returns the slot index that CopyInfo, FillInfoWnd and ShowTrace all
            // use for this trace.
            short idx = cw.CreateSorObject(inf.P_FileName, false, true);
            cw.CopyInfo(inf, idx);
            cw.FillInfoWnd(inf.P_FileName, idx);
            ShowTrace(cw, idx);
        }

        private void Print()
        {
            ChildWindow cw = ActiveMdiChild as ChildWindow;
            if (cw == null) return;
            PrintDocument doc = new PrintDocument();
            // The window is captured when the job starts, so the page prints that window even if
            // another becomes active meanwhile.
            doc.PrintPage += (s, e) => PrintPage(cw, e);
            PrintDialog dlg = new PrintDialog { Document = doc, UseEXDialog = true };
            if (dlg.ShowDialog(this) == DialogResult.OK) doc.Print();
        }

        /// <summary>Prints the event report of the window's current trace on a page.</summary>
        public void PrintPage(ChildWindow cw, PrintPageEventArgs e)
        {
            Rectangle m = e.MarginBounds;
            // The margin is passed as height, width, top, left, then the full page size, in the
            // order GetPageForPrinting2 takes them.
            cw.GetPageForPrinting2(e.Graphics, m.Height, m.Width, m.Top, m.Left, e.PageBounds.Width, e.PageBounds.Height);
        }

        /// <summary>Switches the texts of every window to the language ("en" or "ru").</summary>
        public void SetLanguage(string culture)
        {
            // Setting the default as well means threads started later also use the language; the
            // CultureInfo constructor throws for an unknown culture name.
            Thread.CurrentThread.CurrentUICulture = CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo(culture);
            SetTexts();
            foreach (Form f in MdiChildren)
                ((ChildWindow)f).ChangeLang();
        }

        public void Connect()
        {
            device = Otdr.Connect();
            // An open setup window enables its items for the new device's mode.
            if (setup != null) setup.SetItemsEnable(true, device.Mode);
        }

        /// <summary>
        /// Measures with the settings of the active window's measurement and shows the result as its measurement trace.
        /// </summary>
        public void Measure()
        {
            if (device == null) return;
            // With no active window the measurement gets a new window.
            ChildWindow cw = ActiveMdiChild as ChildWindow ?? NewChild();
            string name = str.GetString("rmeasure_f_n");
            short idx = 0;
            Info m = (Info)cw.GetInfoClassMeasure();
            // A window without a measurement trace gets a new slot named from the resources;
            // otherwise the slot holding that same Info object is found by counting up from 0.
            if (m == null)
            {
                idx = cw.CreateSorObject(name, true, true);
                m = (Info)cw.GetInfoClassMeasure();
            }
            else
                while (cw.GetInfo(idx) != m) idx++;

            // The bar gets one step for each averaging step; the callback passed to Measure below
            // runs after each step.
            cw.SetProgressBar(true, device.Steps(m.P_TAI));
            OtdrTrace t = device.Measure((byte)m.P_NWL, m.P_RaI, m.P_PuI, m.P_TAI, () => cw.SetProgressBar(false, 0));
            m.CreateDataMas(t.Data.Length);
            m.CopyDbData(t.Data, t.Data.Length, 0);
            cw.SetProgressBar(false, 0);                        // the last step: the data has arrived
            m.P_NW = t.WaveLength;
            m.P_PWU = t.PulseNs;
            m.P_DS = t.DS;
            m.P_GI = t.GI;
            m.P_BC = t.BC;
            m.P_AT = t.AverageTime;
            m.P_NAV = t.Averages;
            // DS is the time of 10000 samples in units of 100 ps, so this is the time of the whole
            // trace: 4096 samples at DS 2083 give 4096 × 2083 / 10000 = 853. The long cast keeps
            // the product from overflowing int.
            m.P_AR = (int)((long)t.Data.Length * t.DS / 10000);
            m.P_DTS = (uint)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            m.P_SN = Otdr.Supplier;
            m.P_MFID = Otdr.Model;
            // Zero-padded to six digits: serial 42 becomes "000042".
            m.P_OTDR = device.SerialNumber.ToString("000000");
            m.P_OMID = Otdr.Model;
            m.P_OMSN = " ";
            m.P_SR = device.Software;
            m.P_TT = "ST";
            // P_LT of 200 reads as 0.2 in the params window, so these thresholds are in
            // thousandths of a dB.
            m.P_LT = 200;
            m.P_RT = 40000;
            m.P_ET = 3000;
            m.P_FileName = name;
            m.P_Show = true;
            m.SetEventsMas();                                   // the events of the measurement before go
            m.P_TNKE = 0;
            cw.FillInfoWnd(name, idx);
            // Marks the window as holding a measurement.
            cw.wasMeasured = true;
            ShowTrace(cw, idx);
        }

        /// <summary>Keeps each measurement as an ordinary trace and lets the device go.</summary>
        public void Disconnect()
        {
            if (device == null) return;
            foreach (Form f in MdiChildren)
            {
                ChildWindow cw = (ChildWindow)f;
                // Windows without a measurement trace are skipped.
                if (cw.GetInfoClassMeasure() == null) continue;
                cw.ConnectionLost();
                // CheckSpace returning false shows the no-space message for that window.
                if (!cw.CheckSpace()) Say(str.GetString("rno_space"));
            }
            device.Disconnect();
            device = null;
            // Mode 0 goes to the setup window while no device is connected.
            if (setup != null) setup.SetItemsEnable(false, 0);
        }

        private void Setup()
        {
            // Only one setup window exists at a time; a second request brings the open one
            // forward.
            if (setup != null) { setup.Activate(); return; }
            setup = new SetupFactory(device != null, device != null ? device.Mode : (byte)0);
            ((Button)setup.ChageSoftButton()).Click += (s, e) =>
            {
                OpenFileDialog dlg = new OpenFileDialog();
                if (dlg.ShowDialog(setup) == DialogResult.OK) UpdateSoftware(dlg.FileName);
            };
            ((Button)setup.NumberButton()).Click += (s, e) => WriteNumber();
            // Clearing the field lets the next Setup call make a fresh window.
            setup.FormClosed += (s, e) => setup = null;
            setup.Show(this);
        }

        /// <summary>Sends the software file to the device and says whether it took it.</summary>
        public void UpdateSoftware(string file)
        {
            // Without a device the update is never attempted and the failure message is shown.
            Say(str.GetString(device != null && device.UpdateSoftware(file) ? "rsoft_ok" : "rsoft_no"));
        }

        /// <summary>Writes the number of the setup window, when all its six digits are filled in, to the device as its serial number.</summary>
        public void WriteNumber()
        {
            // The checks short-circuit in order: no device, or an incomplete six-digit mask, gives
            // the failure message without writing anything.
            Say(str.GetString(device != null && setup.maskedTextNumber.MaskCompleted && device.WriteNumber(setup.GetNumber()) ? "rnumber_ok" : "rnumber_no"));
        }

        public SetupFactory SetupWindow
        {
            // Null while no setup window is open.
            get { return setup; }
        }
    }
}
