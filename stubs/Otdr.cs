// Stand-in for the OTDR device, a host these machines lack. It keeps the device's state (connection,
// user or factory mode, serial number, software) and measures a simulated fibre described in a text
// file (stubs/fibre.txt; the setting OtdrFibreFile points at it): the trace is computed from that file
// and from the settings of each measurement.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;

namespace VisaViewer
{
    public class OtdrTrace
    {
        public ushort[] Data;       // samples, thousandths of a dB
        public int DS;              // time of 10000 samples, 100 ps
        public int GI;              // group index * 100000
        public short PulseNs, WaveLength, BC = 800;
        public ushort AverageTime;  // s
        public int Averages;
    }

    public class Otdr
    {
        public static Otdr Current;     // the connected device, null without one

        // one range a sampling frequency, as the measurement's settings list them
        static readonly double[] Freq = { 480e6, 240e6, 120e6, 80e6, 40e6, 20e6, 10e6, 5e6, 2.5e6 };
        static readonly double[] RangeKm = { 1, 2, 4, 5, 10, 20, 40, 80, 160 };
        static readonly short[] PulseNs = { 10, 30, 100, 300, 1000, 3000, 10000, 20000 };
        static readonly ushort[] AverageS = { 15, 30, 60, 180 };
        const int GroupIndex = 146800, MaxPoints = 4096;

        public const string Supplier = "Stand-in", Model = "OTDR stand-in";

        public string FibreFile;
        public byte Mode;               // 1 - user, 2 - factory
        public uint SerialNumber;
        public string Software = "1.0";
        readonly Random random = new Random();

        public static Otdr Connect()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            Current = new Otdr
            {
                FibreFile = Path.Combine(dir, ConfigurationManager.AppSettings["OtdrFibreFile"] ?? "fibre.txt"),
                Mode = Convert.ToByte(ConfigurationManager.AppSettings["OtdrMode"] ?? "1"),
                SerialNumber = Convert.ToUInt32(ConfigurationManager.AppSettings["OtdrSerialNumber"] ?? "1")
            };
            return Current;
        }

        public void Disconnect()
        {
            if (Current == this) Current = null;
        }

        // the wavelengths are those the fibre file gives an attenuation for
        public short[] WaveLengths()
        {
            return new List<short>(ReadFibre().Attenuation.Keys).ToArray();
        }

        public object[] WaveLengthItems()
        {
            return Array.ConvertAll(WaveLengths(), w => (object)(w + " нм"));
        }

        public bool UpdateSoftware(string file)
        {
            if (!File.Exists(file) || new FileInfo(file).Length == 0) return false;
            Software = Path.GetFileNameWithoutExtension(file);
            return true;
        }

        public bool WriteNumber(uint number)
        {
            if (Mode != 2) return false;
            SerialNumber = number;
            return true;
        }

        class Fibre
        {
            public double LengthKm, EndReflectance = double.NaN;
            public SortedDictionary<short, double> Attenuation = new SortedDictionary<short, double>();
            public List<double[]> Events = new List<double[]>();   // place km, loss dB, reflectance dB or NaN
        }

        Fibre ReadFibre()
        {
            Fibre f = new Fibre();
            foreach (string line in File.ReadAllLines(FibreFile))
            {
                string[] w = line.Split('#')[0].Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (w.Length == 0) continue;
                Func<int, double> num = i => i < w.Length && w[i] != "none" ? double.Parse(w[i], CultureInfo.InvariantCulture) : double.NaN;
                switch (w[0])
                {
                    case "length": f.LengthKm = num(1); break;
                    case "attenuation": f.Attenuation[(short)num(1)] = num(2); break;
                    case "event": f.Events.Add(new[] { num(1), num(2), num(3) }); break;
                    case "end": f.EndReflectance = num(1); break;
                    default: throw new InvalidDataException("Unknown line in " + FibreFile + ": " + line);
                }
            }
            return f;
        }

        // peak height in dB of a reflectance R (dB) for a pulse of pw ns
        static double PeakHeight(double r, short bc, double pw)
        {
            return 5 * Math.Log10(1 + Math.Pow(10, (r + bc / 10.0 - 10 * Math.Log10(pw)) / 10));
        }

        // averaging steps of a measurement
        public int Steps(byte average)
        {
            return AverageS[average] / 5;
        }

        // measures the fibre: step is called after each averaging step
        public OtdrTrace Measure(byte wl, byte range, byte pulse, byte average, Action step)
        {
            Fibre f = ReadFibre();
            short[] wls = new List<short>(f.Attenuation.Keys).ToArray();
            OtdrTrace t = new OtdrTrace
            {
                DS = (int)Math.Round(1e14 / Freq[range]), GI = GroupIndex, PulseNs = PulseNs[pulse],
                WaveLength = wls[Math.Min(wl, wls.Length - 1)], AverageTime = AverageS[average]
            };
            double spacingKm = Module1.cpn * t.DS / (1e9 * t.GI) / 1000;
            int n = (int)Math.Min(MaxPoints, Math.Ceiling(RangeKm[range] / spacingKm));
            int L = Math.Max(1, (int)Math.Round(t.PulseNs * 1e5 / t.DS));   // pulse in samples
            double alpha = f.Attenuation[t.WaveLength];

            // level in dB along the fibre, each loss spread over the pulse
            double[] raw = new double[n], level = new double[n];
            for (int i = 0; i < n; i++)
            {
                double z = i * spacingKm;
                raw[i] = 5 + alpha * Math.Min(z, f.LengthKm);
                foreach (double[] e in f.Events)
                    if (z >= e[0]) raw[i] += e[1];
            }
            for (int i = 0; i < n; i++)
            {
                double s = 0;
                for (int j = Math.Max(0, i - L + 1); j <= i; j++) s += raw[j];
                level[i] = s / (i - Math.Max(0, i - L + 1) + 1);
            }
            // reflections: the launch connector, the events that have one and the end
            Action<double, double> peak = (km, r) =>
            {
                int at = (int)Math.Round(km / spacingKm);
                for (int i = at; i < Math.Min(n, at + L); i++) level[i] -= PeakHeight(r, t.BC, t.PulseNs);
            };
            peak(0, -45);
            foreach (double[] e in f.Events)
                if (!double.IsNaN(e[2])) peak(e[0], e[2]);
            if (!double.IsNaN(f.EndReflectance)) peak(f.LengthKm, f.EndReflectance);

            // averaging: every step adds a noisy acquisition in linear power; the noise of one step is
            // set by the pulse (a longer one reaches further)
            int steps = Steps(average);
            double sigma = Math.Pow(10, -(20 + 5 * Math.Log10(t.PulseNs / 10.0)) / 5);
            double[] sum = new double[n], power = new double[n];
            for (int i = 0; i < n; i++)     // no light back past the end but for the end's reflection
                power[i] = i * spacingKm < f.LengthKm || level[i] < raw[i] - 0.001 ? Math.Pow(10, -level[i] / 5) : 0;
            for (int k = 0; k < steps; k++)
            {
                for (int i = 0; i < n; i++)
                {
                    double g = Math.Sqrt(-2 * Math.Log(1 - random.NextDouble())) * Math.Cos(2 * Math.PI * random.NextDouble());
                    sum[i] += power[i] + sigma * g;
                }
                if (step != null) step();
            }
            t.Averages = steps * 1000;
            t.Data = new ushort[n];
            for (int i = 0; i < n; i++)
            {
                double p = Math.Max(sum[i] / steps, sigma / 100);
                t.Data[i] = (ushort)Math.Max(0, Math.Min(65535, Math.Round(-5000 * Math.Log10(p))));
            }
            return t;
        }
    }
}
