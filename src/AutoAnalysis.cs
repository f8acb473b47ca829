/*
 * Searches the loss curve P_DbData of the trace at info[curOTDR] for the features an event needs:
 * window spread ratios, the nearest maximum and minimum, the first sample above the end floor, the
 * steepest step and an upward turn. Samples are used as thousandths when lines are fitted, and
 * lsa2 also turns its slope into a change per distance from P_DS and P_GI. SvarkaOrReflect decides
 * from three windows which kind of event a step is, and Count_REFAn turns a step into a rounded
 * integer figure. SetEND, SetRef and SetSvarka then append the event to the same Info record, with
 * P_TNKE as the event count.
 */
namespace VisaViewer
{
    using System;

    public class AutoAnalysis
    {
        /// <summary>
        /// The speed of light in m/s as a float, used only in lsa2's index-to-distance conversion.
        /// </summary>
        private static float SpeedOfLight = 299792460f;

        /// <summary>
        /// Every helper reads and writes only info[curOTDR], so curOTDR must select a valid entry
        /// before any call.
        /// </summary>
        private Info[] info;
        private byte curOTDR;
        /// <summary>
        /// Separate buffer that only findNearestMax searches; P_DbData is not used there.
        /// </summary>
        private ushort[] TmpData;

        /// <summary>
        /// Finds the events of the trace info[curOTDR] afresh: the splices and the reflections along the fibre
        /// and its end. The trace's own thresholds decide what is an event: P_LT (loss), P_RT (reflectance)
        /// and P_ET (end), in thousandths of a dB. A step is measured between the line fitted on the stretch
        /// before it and a parallel line through a window after it, both clear of the pulse, and the windows
        /// are long enough for the noise of the trace.
        /// </summary>
        public unsafe void Analysis(Info[] info, byte curOTDR)
        {
            this.info = info;
            this.curOTDR = curOTDR;
            Info inf = info[curOTDR];
            ushort[] x = inf.P_DbData;
            int n = Math.Min(x.Length, ushort.MaxValue);
            inf.SetEventsMas();
            inf.P_TNKE = 0;
            if (n < 100) return;

            float a1, b1, d1, a2, b2, d2;
            ushort* m = stackalloc ushort[5];
            int L = Math.Max(3, Math.Min(n / 20, (int)(inf.P_PWU * 100000L / inf.P_DS)));  // the pulse in samples
            int G = 2 * L + 2;                                                             // an event's own samples
            int end = this.FindRazbrIdx();                                                 // where the noise begins
            if (end == 0) end = n - 1;
            int from = this.FindSpad(0, (ushort)L, (ushort)end);                         // past the launch
            int limit = end - 2 * L - 1;                                                   // the end's own stretch
            double least = Math.Max(1, (int)inf.P_LT) / 1000.0;                            // P_LT in dB

            // the noise of a sample before the end, where it is largest, from the median step between neighbours.
            // A window of V samples after an event, against the line of 4V samples before it, measures the event
            // to a sixth of P_LT or better; a window W after an event spans three pulses at least, and the stretch
            // from an event to the next is S samples at least
            int sf = Math.Max(from, limit - 256), ns = Math.Max(0, limit - 1 - sf);
            int[] steps = new int[ns];
            for (int j = 0; j < ns; j++) steps[j] = Math.Abs(x[sf + j + 1] - x[sf + j]);
            Array.Sort(steps);
            double sigma = ns > 0 ? 1.05 * steps[ns / 2] / 1000.0 : 0;
            int V = (int)Math.Ceiling(128 * sigma * sigma / (least * least)), W = Math.Max(Math.Max(3 * L, 30), V), S = Math.Max(W, 4 * V);
            double deep = Math.Max(5 * sigma, least / 2);                                  // a peak stands out of the noise

            // how far the samples [f, t) lie above the line a·j + b, on average
            double Above(double a, double b, int f, int t)
            {
                double s = 0;
                for (int j = f; j < t; j++) s += x[j] / 1000.0 - (a * j + b);
                return s / (t - f);
            }

            // where the trace in [f, t) passes the level above the line a·j + b: the place with the largest sum of
            // (distance above the line - level) from there to t, the level's sign taken
            int Pass(double a, double b, double level, int f, int t)
            {
                double sum = 0, best = double.MinValue;
                int place = f;
                for (int j = t - 1; j >= f; j--)
                {
                    sum += Math.Sign(level) * (x[j] / 1000.0 - (a * j + b) - level);
                    if (sum > best) { best = sum; place = j; }
                }
                return place;
            }

            // the deepest sample under the line a·j + b within [p, p + range): its depth, the place where the peak
            // reaches half that depth (back from the top), and its reflectance from the sample before, 0 below P_RT
            double Peak(double a, double b, int before, int p, int range, out int place, out int r)
            {
                ushort top = this.FindMin((ushort)p, (ushort)range);
                double height = (a * top + b) - x[top] / 1000.0;
                r = height > 0 ? this.Count_REFAn(before, top) : 0;
                if (r < -inf.P_RT) r = 0;
                for (place = top; place > p && (a * (place - 1) + b) - x[place - 1] / 1000.0 >= height / 2; place--) { }
                return height;
            }

            // a window of W samples past a gap of G samples after k, against the line of the stretch before k:
            // the first one that lies off that line by half of P_LT holds an event; the windows after it stop
            // where the end's own stretch begins
            int k = from + S;
            while (k + G + W < limit)
            {
                if (!this.lsa2(&a1, &b1, &d1, Math.Max(from, k - 8 * W), k) || Math.Abs(Above(a1, b1, k + G, k + G + W)) < least / 2)
                {
                    k++;
                    continue;
                }
                // a peak, deep under the line and under the level after it; else a step, which begins as far
                // before the place where it has a quarter of its size as that lies before the one of half its size
                int e, er, q = Math.Min(k + G + W + L, limit - 4);
                double h = Peak(a1, b1, k - 1, k, 2 * G + W, out e, out er);
                bool peak = h > deep && e + G + 4 < limit && h + Above(a1, b1, e + G, Math.Min(limit, e + G + W)) > deep;
                if (!peak)
                {
                    double size = Above(a1, b1, q, Math.Min(limit, q + W));
                    e = Math.Max(k, 2 * Pass(a1, b1, size / 4, k, q) - Pass(a1, b1, size / 2, k, q));
                }
                int lt = e - 1, rf = e + G, rt = Math.Min(limit, rf + W);
                if (rt - rf < 4) break;                                                    // the end comes next
                if (!this.lsa2(&a1, &b1, &d1, from, lt) || !this.lsa2(&a2, &b2, &d2, rf, rt))
                {
                    k += L;
                    continue;
                }
                double c = (rf + rt - 1) / 2.0, loss = (a2 * c + b2) - (a1 * c + b1);
                bool reflective = peak && er != 0;
                if (!reflective && Math.Abs(loss) < least)
                {
                    if (peak) { from = rf; k = from + S; }                                     // past the small peak
                    else k += L;
                    continue;
                }
                m[0] = (ushort)from; m[1] = (ushort)lt; m[2] = (ushort)e; m[3] = (ushort)rf; m[4] = (ushort)rt;
                if (reflective)
                    this.SetRef((ushort)e, (short)Math.Round(d1 * 1000), (short)Math.Round(loss * 1000), m, er);
                else
                    this.SetSvarka((ushort)e, (short)Math.Round(d1 * 1000), (short)Math.Round(loss * 1000), m);
                from = rf;
                k = from + S;
            }

            // the end: the trace falls from the line of the last stretch into the noise by P_ET at least,
            // or ends in a reflection
            int et = limit, ef = Math.Min(from, et - W);
            if (end < n - 1 && ef >= 0 && this.lsa2(&a1, &b1, &d1, ef, et))
            {
                int e, er;
                Peak(a1, b1, et - 1, et + 1, end - et - 1, out e, out er);
                double fall = 0;
                for (int j = end; j < Math.Min(n, end + W); j++) fall += x[j] / 1000.0 - (a1 * j + b1);
                fall /= Math.Min(n, end + W) - end;
                if (er != 0 || fall * 1000 >= inf.P_ET)
                {
                    if (er == 0)
                        for (e = et + 1; e < end && Math.Abs(x[e] / 1000.0 - (a1 * e + b1)) < inf.P_ET / 2000.0; e++) { }
                    m[0] = (ushort)ef; m[1] = (ushort)et; m[2] = (ushort)e; m[3] = (ushort)end; m[4] = (ushort)Math.Min(n - 1, end + W);
                    this.SetEND((ushort)e, (short)Math.Round(d1 * 1000), 0, m, er);
                }
            }
        }

        /// <summary>
        /// Returns the spread (max minus min) of window [p1, p1+h) as a percentage of the spread of
        /// the window just before it, [p1-h, p1). For example, spreads of 300 and 100 give 300. p1
        /// must be at least h.
        /// </summary>
        private ushort AnalysPoint3(int p1, int h)
        {
            ushort maxCur = this.info[this.curOTDR].P_DbData[p1];
            ushort minCur = maxCur;
            ushort maxPrev = this.info[this.curOTDR].P_DbData[p1 - h];
            ushort minPrev = maxPrev;
            for (int i = p1; i < (p1 + h); i++)
            {
                ushort cur = this.info[this.curOTDR].P_DbData[i];
                ushort prev = this.info[this.curOTDR].P_DbData[i - h];
                minCur = Math.Min(minCur, cur);
                maxCur = Math.Max(maxCur, cur);
                minPrev = Math.Min(minPrev, prev);
                maxPrev = Math.Max(maxPrev, prev);
            }
            // A flat previous window divides by zero in float arithmetic, giving infinity or NaN.
            // Both fail the test below, so the result is capped at 65000, which also keeps it
            // inside ushort.
            float ratio = (float) (((double) (float) ((maxCur - minCur) * 100.0)) / ((double) (float) (maxPrev - minPrev)));
            if (ratio < 65000.0)
            {
                return (ushort) Math.Round((double) ratio);
            }
            return 65000;
        }

        /// <summary>
        /// Scans TmpData from t for dt samples, stopping before maxN, and returns the index of the
        /// first largest value. Ties keep the earlier index, so 5,9,9,7 starting at t returns t+1.
        /// </summary>
        private ushort findNearestMax(ushort t, ushort dt, ushort maxN)
        {
            ushort end = (ushort) (t + dt);
            ushort maxVal = this.TmpData[t];
            ushort result = t;
            for (ushort i = t; i < ((end >= maxN) ? maxN : end); i++)
            {
                ushort newMax = Math.Max(this.TmpData[i], maxVal);
                if (maxVal != newMax)
                {
                    result = i;
                    maxVal = newMax;
                }
            }
            return result;
        }

        /// <summary>
        /// Takes the floor as the minimum of the 90 samples from P_TNDP-10 down to P_TNDP-99, so
        /// P_TNDP must be at least 99. It then returns the first index from 30 upward that lies
        /// above that floor, or 0 if none does before P_TNDP.
        /// </summary>
        private int FindRazbrIdx()
        {
            ushort floor = this.info[this.curOTDR].P_DbData[this.info[this.curOTDR].P_TNDP - 10];
            for (int i = this.info[this.curOTDR].P_TNDP - 10; i > (this.info[this.curOTDR].P_TNDP - 100); i--)
            {
                floor = Math.Min(floor, this.info[this.curOTDR].P_DbData[i]);
            }
            int result = 0;
            for (int i = 30; i < this.info[this.curOTDR].P_TNDP; i++)
            {
                if (this.info[this.curOTDR].P_DbData[i] > floor)
                {
                    result = i;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Starting kl samples after d and stopping before limit, finds the first sample higher
        /// than the one at d and returns its index plus kl. With d=100, kl=5 and sample 112 first
        /// higher, the result is 117. If no sample is higher, it returns d.
        /// </summary>
        private ushort FindSpad(ushort d, ushort kl, ushort limit)
        {
            ushort result = d;
            for (ushort i = (ushort) (d + kl); i < limit; i++)
            {
                if (this.info[this.curOTDR].P_DbData[i] > this.info[this.curOTDR].P_DbData[d])
                {
                    result = (ushort) (i + kl);
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Walks back from idx for range steps and returns the first i whose previous sample is
        /// lower than P_DbData[i], or idx if none is. range must not exceed idx, so that i-1 stays
        /// in the data.
        /// </summary>
        private ushort FindUp(ushort idx, ushort range)
        {
            ushort result = idx;
            for (ushort i = idx; i > (idx - range); i--)
            {
                if (this.info[this.curOTDR].P_DbData[i - 1] < this.info[this.curOTDR].P_DbData[i])
                {
                    result = i;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Over i in [idx, idx+d), compares P_DbData[i] with the sample P further on and returns
        /// the i with the largest absolute difference. The first such i wins ties, and idx is
        /// returned if none beats idx's own difference. idx+d+P-1 must lie inside the data.
        /// </summary>
        private ushort FindMaxDelta(ushort idx, ushort d, ushort P)
        {
            int maxDelta = Module1.abs(this.info[this.curOTDR].P_DbData[idx] - this.info[this.curOTDR].P_DbData[idx + P]);
            ushort result = idx;
            for (int i = idx; i < (idx + d); i++)
            {
                int delta = Math.Max(maxDelta, Module1.abs(this.info[this.curOTDR].P_DbData[i] - this.info[this.curOTDR].P_DbData[i + P]));
                if (delta != maxDelta)
                {
                    maxDelta = delta;
                    result = (ushort) i;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the index of the first smallest sample in [idx, idx+range), or idx when range is
        /// 0.
        /// </summary>
        private ushort FindMin(ushort idx, ushort range)
        {
            ushort minVal = this.info[this.curOTDR].P_DbData[idx];
            ushort result = idx;
            for (ushort i = idx; i < (idx + range); i++)
            {
                ushort newMin = Math.Min(this.info[this.curOTDR].P_DbData[i], minVal);
                if (newMin != minVal)
                {
                    minVal = newMin;
                    result = i;
                }
            }
            return result;
        }

        /// <summary>
        /// Fits a least-squares line to samples [f, f+kl) as thousandths, using slope = (n Σxy − Σx
        /// Σy)/(n Σxx − (Σx)²). It then sums the squared residuals over [f+1, f+kl], one sample
        /// later than the fit, so P_DbData[f+kl] must exist.
        /// </summary>
        private float for_First_point(ushort f, ushort kl)
        {
            double slope = 0.0;
            double intercept = 0.0;
            double sumXX = 0.0;
            double sumY = 0.0;
            double sumXY = 0.0;
            double sumX = 0.0;
            float residual = 0f;
            uint count = kl;
            for (int x = f; x < (f + kl); x++)
            {
                double y = ((double) this.info[this.curOTDR].P_DbData[x]) / 1000.0;
                sumY = sumY + y;
                sumX = sumX + x;
                sumXY = sumXY + (y * x);
                sumXX = sumXX + (((double) x) * x);
            }
            double det = (((double) count) * sumXX) - (sumX * sumX);
            // When det is zero (for example kl of 1), slope and intercept stay 0, so each residual
            // is just the scaled sample.
            if (det == 0.0)
            {
                det = 0.0001;
            }
            else
            {
                slope = ((count * sumXY) - (sumX * sumY)) / det;
                intercept = (sumY - (slope * sumX)) / count;
            }
            for (int x = f + 1; x < ((f + kl) + 1); x++)
            {
                double diff = ((slope * x) + intercept) - (((double) this.info[this.curOTDR].P_DbData[x]) / 1000.0);
                residual = (float) (residual + (((double) (float) diff) * ((double) (float) diff)));
            }
            // Normalises by kl squared: with kl=10 and a squared-residual sum of 0.5, the result
            // is 0.005.
            return (float) (residual / (((double) (float) kl) * ((double) (float) kl)));
        }

        /// <summary>
        /// Fits a line over the samples between p1 and p2 in either order, returning false with the
        /// outputs untouched when there are fewer than 4 points or det is zero. It writes the slope
        /// A and intercept B, then A_db, which is count times A divided by the distance between p1
        /// and p2.
        /// </summary>
        private unsafe bool lsa2(float* A, float* B, float* A_db, int p1, int p2)
        {
            double sumXX = 0.0;
            double sumY = 0.0;
            double sumXY = 0.0;
            double sumX = 0.0;
            uint count = (uint) Module1.abs(p1 - p2);
            if (count < 4u)
            {
                return false;
            }
            int from = (p1 < p2) ? p1 : p2;
            int to = (p2 > p1) ? p2 : p1;
            // The loop stops at the end of the data, but count stays |p1-p2|, so a range past the
            // end is still averaged over the full count.
            for (int x = from; x < to; x++)
            {
                if (x >= this.info[this.curOTDR].P_DbData.Length)
                {
                    break;
                }
                double y = ((double) this.info[this.curOTDR].P_DbData[x]) / 1000.0;
                sumY = sumY + y;
                sumX = sumX + x;
                sumXY = sumXY + (y * x);
                sumXX = sumXX + (((double) x) * x);
            }
            double det = (((double) count) * sumXX) - (sumX * sumX);
            if (det == 0.0)
            {
                return false;
            }
            *A = (float) (((count * sumXY) - (sumX * sumY)) / det);
            *B = (float) ((sumY - (*A * sumX)) / count);
            // Both endpoints use the same conversion, and only their absolute difference is used,
            // so the order of p1 and p2 does not change A_db. For example, count 100, A 0.0002 and
            // a distance difference of 2 give 0.01.
            float dist2 = (float) ((((double) (float) this.info[this.curOTDR].P_DS) * ((double) SpeedOfLight)) * ((float) p2) / (9.99999995904E+11 * ((float) this.info[this.curOTDR].P_GI)));
            float dist1 = (float) ((((double) (float) this.info[this.curOTDR].P_DS) * ((double) SpeedOfLight)) * ((float) p1) / (9.99999995904E+11 * ((float) this.info[this.curOTDR].P_GI)));
            *A_db = (float) ((((double) (float) count) * ((double) *A)) / Module1.abs((float) (((double) dist2) - ((double) dist1))));
            return true;
        }

        /// <summary>
        /// Takes the absolute step between the samples at p2 and p1 in thousandths, times 0.2. For
        /// samples 10000 and 11500 this is 1.5 × 0.2 = 0.3. It adds a term from P_BC and P_PWU and
        /// returns 1000 times the sum rounded to three decimals.
        /// </summary>
        private int Count_REFAn(int p1, int p2)
        {
            float step = Module1.abs((float) (((-((float) this.info[this.curOTDR].P_DbData[p1]) / 1000.0) + (((float) this.info[this.curOTDR].P_DbData[p2]) / 1000.0)) * 0.2f));
            // A zero step makes this zero, so it returns 0 before log10 is called on a
            // non-positive value.
            if ((Module1.pow(10f, step) - 1.0) <= 0.0)
            {
                return 0;
            }
            float stepLevel = (float) (10.0 * Module1.log10((float) (Module1.pow(10f, step) - 1.0)));
            float backscatter = (float) ((-((float) this.info[this.curOTDR].P_BC) / 10.0) + (10.0 * Module1.log10((float) this.info[this.curOTDR].P_PWU)));
            return (int) (1000.0 * Math.Round(((double) stepLevel) + ((double) backscatter), 3));
        }

        /// <summary>
        /// With base = *k + fp, it finds the first minimum and first maximum in [base+l, base+2l).
        /// "before" is the minimum over [base-4, base+l-4) and "after" is the maximum over
        /// [base+2l, base+2l+7). It returns 1 only when the minimum comes after the maximum and
        /// lies below "before", and "after" is also below "before"; otherwise it returns 0. base
        /// must be at least 4, and base+2l+6 must lie inside the data.
        /// </summary>
        private unsafe sbyte SvarkaOrReflect(ushort* k, ushort fp, ushort l)
        {
            ushort minIdx = (ushort) (*k + fp + l);
            ushort maxIdx = minIdx;
            ushort minVal = this.info[this.curOTDR].P_DbData[*k + fp + l];
            ushort maxVal = minVal;
            ushort before = this.info[this.curOTDR].P_DbData[*k + fp - 4];
            ushort after = this.info[this.curOTDR].P_DbData[*k + fp + (l * 2)];
            for (ushort i = (ushort) (*k + fp + l); i < (*k + fp + (l * 2)); i++)
            {
                ushort newMin = Math.Min(minVal, this.info[this.curOTDR].P_DbData[i]);
                ushort newMax = Math.Max(maxVal, this.info[this.curOTDR].P_DbData[i]);
                before = Math.Min(before, this.info[this.curOTDR].P_DbData[i - l - 4]);
                if (minVal != newMin)
                {
                    minVal = newMin;
                    minIdx = i;
                }
                if (maxVal != newMax)
                {
                    maxVal = newMax;
                    maxIdx = i;
                }
            }
            for (ushort i = (ushort) (*k + fp + (l * 2)); i < (*k + fp + (l * 2) + 7); i++)
            {
                after = Math.Max(after, this.info[this.curOTDR].P_DbData[i]);
            }
            if ((minIdx > maxIdx) && (this.info[this.curOTDR].P_DbData[minIdx] < before) && (after < before))
            {
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// The old P_TNKE value becomes the new event's slot. The count is raised and
        /// IncrementEventMas is called before any P_ array is written at that slot. m must point to
        /// at least five markers, which here are scaled by P_DS/10000 like the position.
        /// </summary>
        private unsafe void SetEND(ushort t, short aci, short el, ushort* m, int er)
        {
            short index = this.info[this.curOTDR].P_TNKE;
            this.info[this.curOTDR].P_TNKE = (short) (index + 1);
            this.info[this.curOTDR].IncrementEventMas();
            // Position is t scaled by P_DS/10000 and rounded by Convert.ToInt32. For example,
            // t=500 with P_DS=20000 gives 1000.
            this.info[this.curOTDR].P_EPT[index] = Convert.ToInt32(Convert.ToDouble(t) * (Convert.ToDouble(this.info[this.curOTDR].P_DS) / 10000.0));
            this.info[this.curOTDR].P_ACI[index] = aci;
            this.info[this.curOTDR].P_EL[index] = el;
            this.info[this.curOTDR].P_ER[index] = er;
            this.info[this.curOTDR].P_LMT[index] = "2P";
            this.info[this.curOTDR].P_ML1[index] = Convert.ToInt32((float) (Convert.ToSingle(m[0] * this.info[this.curOTDR].P_DS) / 10000.0));
            this.info[this.curOTDR].P_ML2[index] = Convert.ToInt32((float) (Convert.ToSingle(m[1] * this.info[this.curOTDR].P_DS) / 10000.0));
            this.info[this.curOTDR].P_ML3[index] = Convert.ToInt32((float) (Convert.ToSingle(m[2] * this.info[this.curOTDR].P_DS) / 10000.0));
            this.info[this.curOTDR].P_ML4[index] = Convert.ToInt32((float) (Convert.ToSingle(m[3] * this.info[this.curOTDR].P_DS) / 10000.0));
            this.info[this.curOTDR].P_ML5[index] = Convert.ToInt32((float) (Convert.ToSingle(m[4] * this.info[this.curOTDR].P_DS) / 10000.0));
            this.info[this.curOTDR].P_EC[index] = "1E9999";
            this.info[this.curOTDR].P_evCMT[index] = " ";
        }

        /// <summary>
        /// Appends an event the same way as SetEND, but stores the five markers unscaled and uses
        /// different P_LMT and P_EC codes.
        /// </summary>
        private unsafe void SetRef(ushort t, short aci, short el, ushort* m, int er)
        {
            short index = this.info[this.curOTDR].P_TNKE;
            this.info[this.curOTDR].P_TNKE = (short) (index + 1);
            this.info[this.curOTDR].IncrementEventMas();
            this.info[this.curOTDR].P_EPT[index] = Convert.ToInt32(Convert.ToDouble(t) * (Convert.ToDouble(this.info[this.curOTDR].P_DS) / 10000.0));
            this.info[this.curOTDR].P_ACI[index] = aci;
            this.info[this.curOTDR].P_EL[index] = el;
            this.info[this.curOTDR].P_ER[index] = er;
            this.info[this.curOTDR].P_LMT[index] = "LS";
            this.info[this.curOTDR].P_ML1[index] = m[0];
            this.info[this.curOTDR].P_ML2[index] = m[1];
            this.info[this.curOTDR].P_ML3[index] = m[2];
            this.info[this.curOTDR].P_ML4[index] = m[3];
            this.info[this.curOTDR].P_ML5[index] = m[4];
            this.info[this.curOTDR].P_EC[index] = "1F9999";
            this.info[this.curOTDR].P_evCMT[index] = " ";
        }

        /// <summary>
        /// Same as SetRef, except that P_ER is always 0 and a different P_EC code is written, so no
        /// er argument is taken.
        /// </summary>
        private unsafe void SetSvarka(ushort t, short aci, short el, ushort* m)
        {
            short index = this.info[this.curOTDR].P_TNKE;
            this.info[this.curOTDR].P_TNKE = (short) (index + 1);
            this.info[this.curOTDR].IncrementEventMas();
            this.info[this.curOTDR].P_EPT[index] = Convert.ToInt32(Convert.ToDouble(t) * (Convert.ToDouble(this.info[this.curOTDR].P_DS) / 10000.0));
            this.info[this.curOTDR].P_ACI[index] = aci;
            this.info[this.curOTDR].P_EL[index] = el;
            this.info[this.curOTDR].P_ER[index] = 0;
            this.info[this.curOTDR].P_LMT[index] = "LS";
            this.info[this.curOTDR].P_ML1[index] = m[0];
            this.info[this.curOTDR].P_ML2[index] = m[1];
            this.info[this.curOTDR].P_ML3[index] = m[2];
            this.info[this.curOTDR].P_ML4[index] = m[3];
            this.info[this.curOTDR].P_ML5[index] = m[4];
            this.info[this.curOTDR].P_EC[index] = "0F9999";
            this.info[this.curOTDR].P_evCMT[index] = " ";
        }
    }
}
