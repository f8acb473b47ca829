using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace VisaViewer.Tests
{
    /// <summary>Runs the UI of every test on one thread, as the program has one.</summary>
    static class Ui
    {
        static readonly BlockingCollection<Action> jobs = new BlockingCollection<Action>();

        static Ui()
        {
            Thread t = new Thread(() => { foreach (Action job in jobs.GetConsumingEnumerable()) job(); }) { IsBackground = true };
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
        }

        public static void Run(Action test)
        {
            Exception error = null;
            ManualResetEventSlim done = new ManualResetEventSlim();
            jobs.Add(() =>
            {
                try { test(); } catch (Exception e) { error = e; }
                finally { foreach (Form f in Application.OpenForms.Cast<Form>().ToList()) f.Dispose(); done.Set(); }
            });
            done.Wait();
            if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
        }

        /// <summary>Raises the event of a control as the user's mouse or keyboard does (OnMouseDown and the like).</summary>
        public static void Raise(Control c, string name, EventArgs e)
        {
            c.GetType().GetMethod("On" + name, BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { e.GetType() }, null)
                .Invoke(c, new object[] { e });
        }

        public static MouseEventArgs Mouse(int x, int y, int delta = 0)
        {
            return new MouseEventArgs(MouseButtons.Left, 1, x, y, delta);
        }

        public static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true)[0];
        }

        public static ToolStripItem Status(ChildWindow cw, string name)
        {
            return Find<StatusStrip>(cw, "StatusPanel").Items[name];
        }

        /// <summary>Does the job on the first window of type T that opens, as its user would.</summary>
        public static void WhenShown<T>(Action<T> job) where T : Form
        {
            EventHandler idle = null;
            idle = (s, e) =>
            {
                foreach (Form f in Application.OpenForms)
                    if (f is T && f.Visible)
                    {
                        Application.Idle -= idle;
                        job((T)f);
                        return;
                    }
            };
            Application.Idle += idle;
        }

        /// <summary>The private field of an object, for what the program shows in no control.</summary>
        public static object Field(object o, string name)
        {
            return o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        /// <summary>The screen column of a sample of the window's current trace.</summary>
        public static int Column(ChildWindow cw, int sample)
        {
            return (int)Math.Round(sample * cw.GetCurOTDRDec()) + 30;
        }

        /// <summary>A click on the graph at a sample.</summary>
        public static void Click(ChildWindow cw, int sample)
        {
            Control g = (Control)cw.GetGraphPanel();
            Raise(g, "MouseDown", Mouse(Column(cw, sample), 50));
            Raise(g, "MouseUp", Mouse(Column(cw, sample), 50));
        }

        /// <summary>Cursor A at sample a, B at sample b, by the status buttons and clicks; B is the current one.</summary>
        public static void Place(ChildWindow cw, int a, int b)
        {
            Status(cw, "A").PerformClick();
            Click(cw, a);
            Status(cw, "A").PerformClick();
            Status(cw, "B").PerformClick();
            Click(cw, b);
            Status(cw, "B").PerformClick();
        }

        /// <summary>The parameters window that a click on the header of the trace's list opens.</summary>
        public static Params OpenParams(ChildWindow cw, int idx)
        {
            Raise(Find<ListView>(cw, "listViewInfo" + idx), "ColumnClick", new ColumnClickEventArgs(0));
            return Application.OpenForms.OfType<Params>().Single(p => p.Visible);
        }

        /// <summary>The main window shown, as the program starts it.</summary>
        public static MainForm Start(params string[] files)
        {
            MainForm main = new MainForm(files) { Say = text => { throw new InvalidOperationException(text); } };
            main.Show();
            Application.DoEvents();
            return main;
        }
    }

    /// <summary>A trace file made by a test: Bellcore SR-4731 issue 2.</summary>
    class Sor
    {
        public ushort[] Data;
        public int DS = 2000000, GI = 146800;   // a sample is 4.085 m
        public short PWU = 200, NW = 1550, BC = 800, FT = 652;
        public ushort LT = 200, RT = 40000, ET = 3000, AT = 30;
        public string Cable = "C-17", FibreId = "F-3", Operator = "Ivanov", Comment = "made by a test", CDF = "BC", TT = "ST";
        public List<Tuple<int, short, int, string>> Events = new List<Tuple<int, short, int, string>>();  // sample, loss, reflectance, code
        public bool KeyEvents = true;

        public const double MetresPerSample = 299792458.0 * 2000000 / (1e9 * 146800);

        /// <summary>
        /// Samples of a fibre of n samples: 15 dB at the start and slope dB a sample, the steps of loss dB at
        /// their samples, peaks of height dB over so many samples (the pulse), and noise of sigma dB; past end only noise at 40 dB.
        /// </summary>
        public static ushort[] Fibre(int n, double slope, double sigma, int end, params double[][] events)
        {
            Random random = new Random(7);
            ushort[] data = new ushort[n];
            for (int i = 0; i < n; i++)
            {
                double level = 15 + slope * i;
                bool peak = false;
                foreach (double[] e in events)
                {
                    if (i >= e[0]) level += e[1];
                    if (i >= e[0] && i < e[0] + e[3]) { level -= e[2]; peak = true; }
                }
                bool floor = i >= end && end > 0 && !peak;
                double g = Gauss(random);
                data[i] = (ushort)Math.Max(0, Math.Round((floor ? 40 + (3 * sigma + 1) * g : level + sigma * g) * 1000));
            }
            return data;
        }

        /// <summary>A normal random number of mean 0 and deviation 1.</summary>
        public static double Gauss(Random random)
        {
            return Math.Sqrt(-2 * Math.Log(1 - random.NextDouble())) * Math.Cos(2 * Math.PI * random.NextDouble());
        }

        /// <summary>
        /// 12.25 km of fibre at 0.35 dB/km: a 0.5 dB splice at sample 700, a connector of 0.3 dB and -35 dB
        /// reflectance at 1500, and a reflective end at 2500, with the three events in the file.
        /// </summary>
        public static Sor Line()
        {
            Sor s = new Sor { Data = Fibre(3000, 0.35 * MetresPerSample / 1000, 0.01, 2500,
                new double[] { 700, 0.5, 0, 0 }, new double[] { 1500, 0.3, 12.5, 10 }, new double[] { 2500, 0, 10, 10 }) };
            s.Events.Add(Tuple.Create(700, (short)500, 0, "0F9999"));
            s.Events.Add(Tuple.Create(1500, (short)300, -35000, "1F9999"));
            s.Events.Add(Tuple.Create(2500, (short)0, -20000, "1E9999"));
            return s;
        }

        public string Write(string name)
        {
            string path = Path.Combine(Path.GetTempPath(), "vv-" + Guid.NewGuid().ToString("N").Substring(0, 8), name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, Bytes());
            return path;
        }

        public byte[] Bytes()
        {
            var blocks = new List<Tuple<string, byte[]>>();
            blocks.Add(Tuple.Create("GenParams", Block("GenParams", w =>
            {
                w.Write(Encoding.ASCII.GetBytes("EN")); Str(w, Cable); Str(w, FibreId); w.Write(FT); w.Write(NW);
                Str(w, "A"); Str(w, "B"); Str(w, ""); w.Write(Encoding.ASCII.GetBytes(CDF)); w.Write(0); w.Write(0); Str(w, Operator); Str(w, Comment);
            })));
            blocks.Add(Tuple.Create("SupParams", Block("SupParams", w =>
            {
                Str(w, "Maker"); Str(w, "MF-1"); Str(w, "12345"); Str(w, "OM-2"); Str(w, " "); Str(w, "2.1"); Str(w, "");
            })));
            blocks.Add(Tuple.Create("FxdParams", Block("FxdParams", w =>
            {
                w.Write(1700000000u); w.Write(Encoding.ASCII.GetBytes("mt")); w.Write((short)(NW * 10)); w.Write(0); w.Write(0);
                w.Write((short)1); w.Write(PWU); w.Write(DS); w.Write(Data.Length); w.Write(GI); w.Write(BC); w.Write(30000); w.Write(AT);
                w.Write((int)((long)Data.Length * DS / 10000)); w.Write(0); w.Write(0); w.Write((ushort)0); w.Write((short)1000); w.Write((ushort)0);
                w.Write(LT); w.Write(RT); w.Write(ET); w.Write(Encoding.ASCII.GetBytes(TT)); w.Write(0); w.Write(0); w.Write(0); w.Write(0);
            })));
            if (KeyEvents) blocks.Add(Tuple.Create("KeyEvents", Block("KeyEvents", w =>
            {
                w.Write((short)Events.Count);
                for (int i = 0; i < Events.Count; i++)
                {
                    w.Write((short)(i + 1)); w.Write((int)((long)Events[i].Item1 * DS / 10000)); w.Write((short)350); w.Write(Events[i].Item2);
                    w.Write(Events[i].Item3); w.Write(Encoding.ASCII.GetBytes(Events[i].Item4)); w.Write(Encoding.ASCII.GetBytes("LS"));
                    for (int j = 0; j < 5; j++) w.Write(0);
                    Str(w, "event " + (i + 1));
                }
                w.Write(0); w.Write(0); w.Write(0); w.Write((ushort)0); w.Write(0); w.Write(0);
            })));
            blocks.Add(Tuple.Create("DataPts", Block("DataPts", w =>
            {
                w.Write(Data.Length); w.Write((short)1); w.Write(Data.Length); w.Write((short)1000);
                foreach (ushort v in Data) w.Write(v);
            })));

            byte[] map = Block("Map", w =>
            {
                w.Write((ushort)200); w.Write(0); w.Write((short)(blocks.Count + 1));
                foreach (var b in blocks) { Str(w, b.Item1); w.Write((ushort)200); w.Write(b.Item2.Length); }
            });
            BitConverter.GetBytes(map.Length).CopyTo(map, 6);
            MemoryStream all = new MemoryStream();
            all.Write(map, 0, map.Length);
            foreach (var b in blocks) all.Write(b.Item2, 0, b.Item2.Length);
            return all.ToArray();
        }

        static byte[] Block(string name, Action<BinaryWriter> body)
        {
            MemoryStream m = new MemoryStream();
            BinaryWriter w = new BinaryWriter(m);
            Str(w, name);
            body(w);
            w.Flush();
            return m.ToArray();
        }

        static void Str(BinaryWriter w, string s)
        {
            w.Write(Encoding.ASCII.GetBytes(s));
            w.Write((byte)0);
        }
    }
}
