/*
 * Checks the event table, manual event adding, automatic analysis and the filter on synthetic
 * traces built by Sor. Events are compared by sample index, converted back from P_EPT with the
 * trace's DS. Cursors are placed through the status-bar buttons, and dragging is done by raising
 * mouse events on the graph panel. Tolerances follow from the screen scale, where one column
 * covers several samples, and from the noise that the tests add. Each new file opens as the next
 * trace index in the same child window.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace VisaViewer.Tests
{
    public class EventTests
    {
        static double Cell(DataGridView t, int row, int col)
        {
            // The table writes numbers as strings in the current culture, so they are parsed the
            // same way.
            return double.Parse((string)t.Rows[row].Cells[col].Value, CultureInfo.CurrentCulture);
        }

        // the place of each event in samples
        static int[] Places(Info inf)
        {
            // Inverts how Sor writes positions: with DS 2000000, sample 700 is stored as 700 ×
            // 2000000 / 10000 = 140000, and 10000 × 140000 / 2000000 gives back 700. Only the
            // first P_TNKE entries are read, because the arrays can be longer.
            return Enumerable.Range(0, inf.P_TNKE).Select(i => (int)Math.Round(10000.0 * inf.P_EPT[i] / inf.P_DS)).ToArray();
        }

        [Fact]
        public void J7_TheTableListsEditsAndDeletesEvents()
        {
            Ui.Run(() =>
            {
                MainForm main = Ui.Start(Sor.Line().Write("line.sor"));
                ChildWindow cw = (ChildWindow)main.ActiveMdiChild;
                Info inf = (Info)cw.GetInfo(0);
                main.Item("mtable").PerformClick();
                DataGridView t = Ui.Find<DataGridView>(cw, "Table1");
                Assert.True(t.Visible);
                // One row for each of the three KeyEvents in the file.
                Assert.Equal(3, t.Rows.Count);
                // The distance in km: 700 samples × about 4.084 m is about 2.859 km.
                Assert.Equal(700 * Sor.MetresPerSample / 1000, Cell(t, 0, 1), 2);
                Assert.Equal(0.5, Cell(t, 0, 2), 3);
                // The attenuation column shows 0.35 from the 350 written for every event.
                Assert.Equal(0.35, Cell(t, 0, 3), 3);
                // The reflectance of -35000 in the file is shown in dB.
                Assert.Equal(-35, Cell(t, 1, 4), 3);
                Assert.Equal("event 2", t.Rows[1].Cells[5].Value);

                t.CurrentCell = t.Rows[1].Cells[5];                  // the comment typed into the cell
                // EditingControl exists only while editing; EndEdit commits the text into P_evCMT.
                Assert.True(t.BeginEdit(true));
                t.EditingControl.Text = "spliced 2026";
                t.EndEdit();
                Assert.Equal("spliced 2026", inf.P_evCMT[1]);

                Button delete = Ui.Find<Button>(cw, "bDelete");
                // Cursors at 1400 and 1600 enclose only the connector at 1500, so Delete removes
                // it and the later row moves up.
                Ui.Place(cw, 1400, 1600);
                delete.PerformClick();
                Assert.Equal(new[] { 700, 2500 }, Places(inf));
                Assert.Equal(2, t.Rows.Count);
                Assert.Equal("event 3", t.Rows[1].Cells[5].Value);
                Ui.Place(cw, 2400, 2600);
                delete.PerformClick();
                Ui.Place(cw, 100, 800);
                // The last bracket, 100 to 800, encloses the splice at 700 and empties the table.
                delete.PerformClick();
                Assert.Equal(0, inf.P_TNKE);
                Assert.Equal(0, t.Rows.Count);
            });
        }

        [Fact]
        public void J8_AddEventWithTheFiveCursorsAndItsType()
        {
            Ui.Run(() =>
            {
                Sor s = Sor.Line();
                // Dropping the splice leaves the file events at 1500 and 2500, so the event added
                // at 600 sorts first.
                s.Events.RemoveAt(0);
                MainForm main = Ui.Start(s.Write("line.sor"));
                ChildWindow cw = (ChildWindow)main.ActiveMdiChild;
                Info inf = (Info)cw.GetInfo(0);
                main.Item("mtable").PerformClick();
                DataGridView t = Ui.Find<DataGridView>(cw, "Table1");
                Ui.Place(cw, 100, 600);

                ((Button)cw.GetAddButton()).PerformClick();
                Assert.Equal("5P", Ui.Status(cw, "LRegim").Text);
                main.Item("m5p").PerformClick();                   // 5P again adds no second event
                // The two file events plus exactly one added event.
                Assert.Equal(3, inf.P_TNKE);
                Assert.InRange(Places(inf)[0], 597, 603);           // a column holds four samples
                Control g = (Control)cw.GetGraphPanel();          // the main cursor dragged onto the splice
                Ui.Raise(g, "MouseDown", Ui.Mouse(cw.GetSetCursorM, 50));
                Ui.Raise(g, "MouseMove", Ui.Mouse(Ui.Column(cw, 700), 50));
                Ui.Raise(g, "MouseUp", Ui.Mouse(Ui.Column(cw, 700), 50));
                Assert.InRange(Places(inf)[0], 697, 703);
                // Dragging the main cursor moves only the new event; the file events stay, and the
                // new one is still first.
                Assert.Equal(new[] { 1500, 2500 }, Places(inf).Skip(1));
                int ll = cw.GetSetCursorLL;                        // the far left cursor a little further left
                Ui.Raise(g, "MouseDown", Ui.Mouse(ll, 50));
                Ui.Raise(g, "MouseMove", Ui.Mouse(ll - 5, 50));
                Ui.Raise(g, "MouseUp", Ui.Mouse(ll - 5, 50));
                Assert.Equal(ll - 5, cw.GetSetCursorLL);
                // Moving the far-left cursor recomputes the loss: the 0.5 dB splice gives 500
                // thousandths, ±40.
                Assert.InRange(inf.P_EL[0], 460, 540);
                Assert.Equal("0F9999", inf.P_EC[0]);
                Assert.Equal(0, inf.P_ER[0]);
                Assert.Equal(0.5, Cell(t, 0, 2), 1);

                // The handler must be registered before the click, because the click shows the
                // modal dialog and returns only when it closes. The handler runs from
                // Application.Idle once the dialog is visible.
                Ui.WhenShown<EventTypeSelect>(f => { Ui.Find<RadioButton>(f, "rBRef").Checked = true; Ui.Find<Button>(f, "bOK").PerformClick(); });
                Ui.Find<Button>(cw, "bEventType").PerformClick();
                Assert.Equal("1F9999", inf.P_EC[0]);
                Assert.NotEqual(0, inf.P_ER[0]);
                Ui.Raise(g, "MouseDown", Ui.Mouse(cw.GetSetCursorM, 50));   // moved onto the connector: its peak's -32.6 dB
                Ui.Raise(g, "MouseMove", Ui.Mouse(Ui.Column(cw, 1496), 50));
                Ui.Raise(g, "MouseUp", Ui.Mouse(Ui.Column(cw, 1496), 50));
                // At the connector the loss is recomputed, and the reflectance follows its peak:
                // -32.6 dB is -32600.
                Assert.InRange(inf.P_ER[0], -33000, -32000);
                Ui.WhenShown<EventTypeSelect>(f => { Ui.Find<RadioButton>(f, "rBNon").Checked = true; Ui.Find<Button>(f, "bCancel").PerformClick(); });
                Ui.Find<Button>(cw, "bEventType").PerformClick();
                // Cancel discards the choice of a non-reflective type.
                Assert.Equal("1F9999", inf.P_EC[0]);

                ((Button)cw.GetOKButton()).PerformClick();
                // OK ends adding: the mode returns to 2P and the Add button shows again.
                Assert.Equal("2P", Ui.Status(cw, "LRegim").Text);
                Assert.Equal(3, t.Rows.Count);
                Assert.True(((Button)cw.GetAddButton()).Visible);
            });
        }

        [Fact]
        public void AddEventOnATraceWithoutEventsAndOnAMeasurement()
        {
            Ui.Run(() =>
            {
                Sor s = Sor.Line();
                // Without the KeyEvents block the trace starts with no events.
                s.KeyEvents = false;
                MainForm main = Ui.Start(s.Write("bare.sor"));
                ChildWindow cw = (ChildWindow)main.ActiveMdiChild;
                main.Item("mtable").PerformClick();
                main.Item("mconnect").PerformClick();
                // Index 0 is the file trace; index 9 is the measurement taken on the second pass.
                foreach (short idx in new short[] { 0, 9 })
                {
                    if (idx == 9) main.Item("mmeasure").PerformClick();
                    Info inf = (Info)cw.GetInfo(idx);
                    Assert.Equal(0, inf.P_TNKE);
                    // The added event goes to cursor B, the current cursor, at 700.
                    Ui.Place(cw, 100, 700);
                    ((Button)cw.GetAddButton()).PerformClick();
                    ((Button)cw.GetOKButton()).PerformClick();
                    Assert.Equal(1, inf.P_TNKE);
                    Assert.InRange(Places(inf)[0], 697, 703);
                    Assert.Equal(1, Ui.Find<DataGridView>(cw, "Table1").Rows.Count);
                }
            });
        }

        [Fact]
        public void J9_AnalysisFindsTheSpliceTheConnectorAndTheEnd()
        {
            Ui.Run(() =>
            {
                Sor s = Sor.Line();
                // The KeyEvents block is still written, with a count of zero.
                s.Events.Clear();
                MainForm main = Ui.Start(s.Write("line.sor"));
                ChildWindow cw = (ChildWindow)main.ActiveMdiChild;
                Info inf = (Info)cw.GetInfo(0);
                main.Item("manalysis").PerformClick();

                int[] at = Places(inf);
                Assert.Equal(3, at.Length);
                Assert.InRange(at[0], 695, 705);
                Assert.InRange(at[1], 1495, 1505);
                Assert.InRange(at[2], 2495, 2505);
                // Only the two-character prefix is compared: splice, reflective connector,
                // reflective end.
                Assert.Equal(new[] { "0F", "1F", "1E" }, inf.P_EC.Take(3).Select(c => c.Substring(0, 2)));
                Assert.InRange(inf.P_EL[0], 450, 550);
                // Losses are in thousandths of a dB: 0.5 dB gives 500 and 0.3 dB gives 300; the
                // attenuation of 0.35 dB/km gives 350.
                Assert.InRange(inf.P_EL[1], 250, 350);
                Assert.InRange(inf.P_ER[1], -33000, -32000);
                Assert.InRange(inf.P_ER[2], -37500, -36500);
                Assert.InRange(inf.P_ACI[0], 330, 370);

                // 0.41 m a sample: a splice past sample 46340, where the square of an index no longer fits an int
                s.DS = 200000;
                // A tenth of the DS gives a tenth of the spacing, so the slope per sample is 0.35
                // × MetresPerSample / 10000. The 0.4 dB splice sits at 47000, and the end has a 10
                // dB peak over 100 samples at 49000.
                s.Data = Sor.Fibre(50000, 0.35 * Sor.MetresPerSample / 10000, 0.01, 49000,
                    new double[] { 47000, 0.4, 0, 0 }, new double[] { 49000, 0, 10, 100 });
                main.OpenFile(s.Write("long.sor"));
                main.Item("manalysis").PerformClick();
                inf = (Info)cw.GetInfo(1);
                at = Places(inf);
                // Only the splice and the end, found on the second trace of the window.
                Assert.Equal(2, at.Length);
                Assert.InRange(at[0], 46990, 47010);
                Assert.InRange(inf.P_EL[0], 350, 450);
                Assert.InRange(inf.P_ACI[1], 330, 370);
            });
        }

        [Fact]
        public void J9_AnalysisHoldsOnNoisyTraces()
        {
            Ui.Run(() =>
            {
                // 20 km at 0.22 dB/km: a 0.4 dB splice at sample 1224, a 0.4 dB connector with a 6 dB peak of four
                // samples at 2938, the end at 4896; noise of 0.02 dB at the launch, five times that at the end
                MainForm main = Ui.Start();
                // Each seed opens a new trace in the active window, so its Info is at index seed -
                // 1.
                for (int seed = 1; seed <= 3; seed++)
                {
                    Sor s = Sor.Line();
                    s.Events.Clear();
                    s.Data = Sor.Fibre(6000, 0.22 * Sor.MetresPerSample / 1000, 0, 4896,
                        new double[] { 1224, 0.4, 0, 0 }, new double[] { 2938, 0.4, 6, 4 }, new double[] { 4896, 0, 8, 4 });
                    Random r = new Random(seed);
                    for (int i = 0; i < 4896; i++)
                        s.Data[i] = (ushort)Math.Round(s.Data[i] + 20 * (1 + 4.0 * i / 4896) * Sor.Gauss(r));
                    main.OpenFile(s.Write("noisy.sor"));
                    main.Item("manalysis").PerformClick();
                    Info inf = (Info)((ChildWindow)main.ActiveMdiChild).GetInfo((short)(seed - 1));

                    int[] at = Places(inf);                        // 50 m are 12 samples
                    // The test expects the short connector peak to be reported as non-reflective,
                    // like the splice.
                    Assert.Equal(new[] { "0F", "0F", "1E" }, inf.P_EC.Take(inf.P_TNKE).Select(c => c.Substring(0, 2)));
                    Assert.InRange(at[0], 1212, 1236);
                    Assert.InRange(at[1], 2926, 2950);
                    Assert.InRange(at[2], 4884, 4908);
                    Assert.InRange(inf.P_EL[0], 300, 500);
                    Assert.InRange(inf.P_EL[1], 300, 500);
                }
            });
        }

        [Fact]
        public void AnalysisFollowsTheTracesThresholds()
        {
            Ui.Run(() =>
            {
                Sor s = Sor.Line();
                s.Events.Clear();
                s.LT = 600;                // the 0.5 dB splice is below it
                s.RT = 30000;              // the -32.6 dB connector too: a 0.3 dB loss, below 0.6 dB
                MainForm main = Ui.Start(s.Write("strict.sor"));
                Info inf = (Info)((ChildWindow)main.ActiveMdiChild).GetInfo(0);
                main.Item("manalysis").PerformClick();
                // With both thresholds above the splice and the connector, only the end at 2500 is
                // found.
                Assert.Equal(new[] { 2500 }, Places(inf));

                s.LT = 200;                // the connector now a loss without a reflection, the end a fall
                main.OpenFile(s.Write("lax.sor"));
                inf = (Info)((ChildWindow)main.ActiveMdiChild).GetInfo(1);
                main.Item("manalysis").PerformClick();
                Assert.Equal(3, inf.P_TNKE);
                Assert.Equal(new[] { "0F", "0F", "1E" }, inf.P_EC.Take(3).Select(c => c.Substring(0, 2)));
                // Neither the connector nor the end gets a reflectance at these thresholds.
                Assert.Equal(0, inf.P_ER[1]);
                Assert.Equal(0, inf.P_ER[2]);

                s.Data = s.Data.Take(2490).ToArray();  // a fibre longer than the trace: no end
                main.OpenFile(s.Write("long.sor"));
                inf = (Info)((ChildWindow)main.ActiveMdiChild).GetInfo(2);
                main.Item("manalysis").PerformClick();
                // Truncated to 2490 samples, the trace holds only the splice and the connector.
                Assert.Equal(new[] { "0F", "0F" }, inf.P_EC.Take(inf.P_TNKE).Select(c => c.Substring(0, 2)));
            });
        }

        [Fact]
        public void J10_FilterSmoothsANoisyTraceAndAgainRestoresIt()
        {
            Ui.Run(() =>
            {
                Sor s = Sor.Line();
                // Noise of 0.1 dB (100 thousandths) on a trace with only the splice.
                s.Data = Sor.Fibre(3000, 0.35 * Sor.MetresPerSample / 1000, 0.1, 2500, new double[] { 700, 0.5, 0, 0 });
                ushort[] raw = (ushort[])s.Data.Clone();
                MainForm main = Ui.Start(s.Write("noisy.sor"));
                ChildWindow cw = (ChildWindow)main.ActiveMdiChild;
                Info inf = (Info)cw.GetInfo(0);
                // The RMS distance from the ideal line. 1.43 is 0.35 dB/km × 4.084 m in
                // thousandths of a dB per sample, and 500 is the splice step.
                Func<int, int, double> noise = (from, to) => Math.Sqrt(Enumerable.Range(from, to - from)
                    .Select(i => inf.P_DbData[i] - (15000 + 1.43 * i + (i >= 700 ? 500 : 0))).Select(d => d * d).Average());

                main.Item("mfilter").PerformClick();
                Assert.True(cw.Filtered);
                // Filtering must bring the RMS from about 100 down to 40 or less.
                Assert.InRange(noise(100, 2400), 0, 40);
                // the splice keeps its size and its place: the trace crosses the middle of the step at 700
                Func<int, int, double> mean = (from, to) => Enumerable.Range(from, to - from).Average(i => inf.P_DbData[i] - 1.43 * i);
                Assert.InRange(mean(710, 750) - mean(650, 690), 450, 550);
                double middle = (mean(710, 750) + mean(650, 690)) / 2;
                // The first detrended sample above the step's midpoint must stay within 3 samples
                // of 700.
                Assert.InRange(Enumerable.Range(680, 40).First(i => inf.P_DbData[i] - 1.43 * i > middle), 697, 703);

                main.OpenFile(s.Write("noisy2.sor"));               // a new current trace is filtered the first time
                main.Item("mfilter").PerformClick();
                Assert.True(((Info)cw.GetInfo(1)).P_FTRD);
                ((RadioButton)cw.GetReperButton(0)).PerformClick();
                main.Item("mfilter").PerformClick();
                Assert.False(cw.Filtered);
                // The restored data equals the samples written to the file, element by element.
                Assert.Equal(raw, inf.P_DbData);
            });
        }
    }
}
