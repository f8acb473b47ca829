/*
 * Parses a Bellcore SR-4731 issue 2 trace file held fully in memory. The Map block at offset 0
 * gives its own size and then, for each further block, a name and a size; block offsets are the
 * running sum of those sizes. Only the GenParams, SupParams, FxdParams, KeyEvents and DataPts
 * blocks are parsed, each by a Reader placed at its offset, and any other block is skipped by its
 * size. Range and format errors while parsing become an InvalidDataException naming the file,
 * after the half-filled Info has been disposed.
 */
using System;
using System.IO;
using System.Text;

namespace VisaViewer
{
    /// <summary>
    /// Reads a Bellcore SR-4731 issue 2 trace file: the map, then the GenParams, SupParams, FxdParams,
    /// KeyEvents and DataPts blocks, into a new Info.
    /// </summary>
    public static class SorFile
    {
        /// <summary>
        /// Returns the trace of the file at path; a file that is not such a trace file is refused with an
        /// InvalidDataException.
        /// </summary>
        public static Info Read(string path)
        {
            Info info = new Info(Path.GetFileName(path), false);
            try
            {
                // The whole file is read at once; an input/output or access error from reading
                // passes out unwrapped, since the filter below does not catch it.
                Fill(info, File.ReadAllBytes(path));
            }
            catch (Exception e) when (e is ArgumentException || e is IndexOutOfRangeException || e is InvalidDataException)
            {
                // The Info is disposed before rethrowing, so a caller never gets a half-filled
                // trace.
                info.Dispose();
                // The file name leads the message, and the original exception is kept as the inner
                // one.
                throw new InvalidDataException(Path.GetFileName(path) + ": " + e.Message, e);
            }
            info.P_FileName = Path.GetFileName(path);
            info.P_FullFileName = path;
            // FillData runs only after every block has been read.
            info.FillData();
            return info;
        }

        /// <summary>
        /// A cursor over the file's bytes; integers are read in the machine's byte order that
        /// BitConverter uses. Reading past the end throws an ArgumentException or
        /// ArgumentOutOfRangeException, which Read turns into InvalidDataException.
        /// </summary>
        private class Reader
        {
            private readonly byte[] b;
            /// <summary>
            /// Public so the FxdParams case can skip over arrays it does not read.
            /// </summary>
            public int Pos;

            public Reader(byte[] bytes, int pos) { b = bytes; Pos = pos; }

            /// <summary>
            /// Pos moves first and the value is then read at the old position.
            /// </summary>
            public short I16() { Pos += 2; return BitConverter.ToInt16(b, Pos - 2); }
            public ushort U16() { Pos += 2; return BitConverter.ToUInt16(b, Pos - 2); }
            public int I32() { Pos += 4; return BitConverter.ToInt32(b, Pos - 4); }
            public uint U32() { Pos += 4; return BitConverter.ToUInt32(b, Pos - 4); }

            public string Chars(int n)
            {
                // Checked here because GetString would otherwise throw a different exception for a
                // short file.
                if (Pos + n > b.Length) throw new InvalidDataException("the file ends inside a block");
                Pos += n;
                return Encoding.Default.GetString(b, Pos - n, n);
            }

            public string Str()
            {
                // A zero-terminated string: for bytes 'M', 'a', 'p', 0 at Pos it returns "Map" and
                // leaves Pos after the zero, so the terminator is consumed.
                int end = Array.IndexOf(b, (byte)0, Pos);
                if (end < 0) throw new InvalidDataException("a text field has no end");
                string s = Encoding.Default.GetString(b, Pos, end - Pos);
                Pos = end + 1;
                return s;
            }
        }

        private static void Fill(Info info, byte[] bytes)
        {
            Reader map = new Reader(bytes, 0);
            // The length test runs first, so a file shorter than "Map" and its zero byte is
            // refused before any read.
            if (bytes.Length < 4 || map.Str() != "Map")
                throw new InvalidDataException("not a Bellcore SR-4731 issue 2 trace file");
            // Revisions below 200 are refused.
            if (map.U16() < 200)
                throw new InvalidDataException("only issue 2 trace files are read");
            // The Map block starts at offset 0, so its size is also the offset of the first block
            // after it.
            int pos = map.I32();
            // The count includes the Map block itself, which is why the loop starts at 1.
            short blocks = map.I16();
            bool gen = false, sup = false, fxd = false, data = false;

            for (int k = 1; k < blocks; k++)
            {
                string name = map.Str();
                // The block's revision number is read and ignored.
                map.U16();
                int size = map.I32();
                // The reader is placed before pos advances, so skipping a block, or stopping
                // partway through one, still leaves the next offset right.
                Reader r = new Reader(bytes, pos);
                pos += size;
                if (name != "GenParams" && name != "SupParams" && name != "FxdParams" && name != "KeyEvents" && name != "DataPts")
                    continue;
                // Each block begins with its own name as a zero-terminated string; a mismatch
                // means the map's sizes are wrong.
                if (r.Str() != name)
                    throw new InvalidDataException("the block " + name + " is not where the map puts it");
                switch (name)
                {
                    case "GenParams":
                        r.Chars(2);                         // language
                        info.P_CID = r.Str();
                        info.P_FID = r.Str();
                        info.P_FT = r.I16();
                        info.P_NW = r.I16();
                        info.P_OL = r.Str();
                        info.P_TL = r.Str();
                        info.P_CCD = r.Str();
                        info.P_CDF = r.Chars(2);
                        info.P_UO = r.I32();
                        info.P_UOD = r.I32();
                        info.P_OP = r.Str();
                        info.P_CMT = r.Str();
                        gen = true;
                        break;
                    case "SupParams":
                        info.P_SN = r.Str();
                        info.P_MFID = r.Str();
                        info.P_OTDR = r.Str();
                        info.P_OMID = r.Str();
                        info.P_OMSN = r.Str();
                        info.P_SR = r.Str();
                        info.P_OT = r.Str();
                        sup = true;
                        break;
                    case "FxdParams":
                        info.P_DTS = r.U32();
                        info.P_UD = r.Chars(2);
                        info.P_AW = r.I16();
                        info.P_AO = r.I32();
                        info.P_AOD = r.I32();
                        // FxdParams holds, for each of tpw pulse widths, an array of widths (2
                        // bytes each), then sample spacings (4 bytes each), then point counts (4
                        // bytes each); only the first width and spacing are kept. With tpw = 3 the
                        // skips are 4, 8 and 12 bytes.
                        short tpw = r.I16();
                        // A count below 1 would make the skips below negative.
                        if (tpw < 1) throw new InvalidDataException("the trace has no pulse width");
                        info.P_TPW = tpw;
                        info.P_PWU = r.I16();
                        r.Pos += 2 * (tpw - 1);
                        info.P_DS = r.I32();
                        r.Pos += 4 * (tpw - 1);
                        r.Pos += 4 * tpw;                   // points of each pulse width
                        info.P_GI = r.I32();
                        info.P_BC = r.I16();
                        info.P_NAV = r.I32();
                        info.P_AT = r.U16();
                        info.P_AR = r.I32();
                        info.P_ARD = r.I32();
                        info.P_FPO = r.I32();
                        info.P_NF = r.U16();
                        info.P_NFSF = r.I16();
                        info.P_PO = r.U16();
                        info.P_LT = r.U16();
                        info.P_RT = r.U16();
                        info.P_ET = r.U16();
                        info.P_TT = r.Chars(2);
                        info.P_WC1 = r.I32();
                        info.P_WC2 = r.I32();
                        info.P_WC3 = r.I32();
                        info.P_WC4 = r.I32();
                        // Zero or negative values are refused.
                        if (info.P_DS <= 0 || info.P_GI <= 0)
                            throw new InvalidDataException("the sample spacing or the group index is not positive");
                        fxd = true;
                        break;
                    case "KeyEvents":
                        short num = r.I16();
                        // A negative count is refused before any array is sized from it; a count
                        // of 0 gives empty arrays.
                        if (num < 0) throw new InvalidDataException("the event count is negative");
                        int[] ept = new int[num], er = new int[num];
                        short[] aci = new short[num], el = new short[num];
                        string[] ec = new string[num], lmt = new string[num], cmt = new string[num];
                        // The five location fields of each event, one array per field.
                        int[][] ml = { new int[num], new int[num], new int[num], new int[num], new int[num] };
                        for (int i = 0; i < num; i++)
                        {
                            r.I16();                        // event number
                            ept[i] = r.I32();
                            aci[i] = r.I16();
                            el[i] = r.I16();
                            er[i] = r.I32();
                            // Each event has a 6-character code and 2 characters of
                            // loss-measurement method before its five locations and its comment.
                            ec[i] = r.Chars(6);
                            lmt[i] = r.Chars(2);
                            for (int j = 0; j < 5; j++) ml[j][i] = r.I32();
                            cmt[i] = r.Str();
                        }
                        info.SetKeyEvents(num, ept, aci, el, er, ec, lmt, ml[0], ml[1], ml[2], ml[3], ml[4], cmt);
                        // The end-to-end loss and return loss fields follow the last event.
                        info.P_EEL = r.I32();
                        info.P_ELMP1 = r.I32();
                        info.P_ELMP2 = r.I32();
                        info.P_ORL = r.U16();
                        info.P_RLMP1 = r.I32();
                        info.P_RLMP2 = r.I32();
                        break;
                    case "DataPts":
                        // Total point count, number of scale factors, then the point count and
                        // scale factor of the first trace, which is the only one read.
                        int tndp = r.I32();
                        info.P_TSF = r.I16();
                        int tps = r.I32();
                        short sf = r.I16();
                        // There must be at least two points, no more than the total, and they must
                        // fit in the file; 2L keeps the byte count from overflowing int.
                        if (info.P_TSF < 1 || tps < 2 || tps > tndp || r.Pos + 2L * tps > bytes.Length)
                            throw new InvalidDataException("the data points do not fit the block");
                        info.P_TPS1 = tps;
                        info.P_SF1 = sf;
                        ushort[] points = new ushort[tps];
                        for (int i = 0; i < tps; i++)
                            points[i] = (ushort)Math.Min(65535, r.U16() * (sf > 0 ? sf : 1000) / 1000);
                        info.SetDbData(points, tps);
                        data = true;
                        break;
                }
            }
            // A KeyEvents block is optional; the other four are required.
            if (!gen || !sup || !fxd || !data)
                throw new InvalidDataException("a block the trace needs is missing");
            if (info.P_EPT == null)
                info.SetEventsMas();                // no KeyEvents block: no events, and room for the first
        }
    }
}
