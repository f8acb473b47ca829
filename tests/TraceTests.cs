/*
 * Tests that drive the viewer's MDI windows from inside Ui.Run. Each test builds synthetic traces
 * with Sor, opens them through MainForm (at start or with OpenFile), and then checks the active
 * ChildWindow, its Info objects, its status labels and its graph panel. Input is simulated by
 * clicking menu and status items looked up by name, raising mouse, key and scroll events, and
 * placing cursors with Ui.Place. Expected values come from the slopes and steps of the synthetic
 * fibre. The helpers at the top cast the active child, read a number from a status label, and
 * count event markers in the rendered graph.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace VisaViewer.Tests
{
    public class TraceTests
    {
        /// <summary>
        /// The tests assume every MDI child is a ChildWindow; any other child type would throw
        /// InvalidCastException here.
        /// </summary>
        static ChildWindow Active(MainForm main)
        {
            return (ChildWindow)main.ActiveMdiChild;
        }

        // the number a status label shows lies between lo and hi
        static void Near(ToolStripItem label, double lo, double hi)
        {
            // Only the text before the first space is parsed, using the current culture, so "0,35
            // dB" on a comma-decimal machine gives 0.35. A label with no leading number throws
            // FormatException instead of failing the assertion.
            double v = double.Parse(label.Text.Split(' ')[0], CultureInfo.CurrentCulture);
            // Both bounds are inclusive, and the message carries the label text so a failure shows
            // what was displayed.
            Assert.True(v >= lo && v <= hi, label.Text + " not in " + lo + ".." + hi);
        }

        // the event markers under the graph: runs of drawn columns along the rows of their icons
        static int Icons(ChildWindow cw)
        {
            // The count comes from the painted pixels, so it sees only what the panel actually
            // draws.
            Control g = (Control)cw.GetGraphPanel();
            Bitmap b = new Bitmap(g.Width, g.Height);
            g.DrawToBitmap(b, new Rectangle(Point.Empty, g.Size));
            // A column counts as drawn when any pixel in rows Height-25 through Height-16 has
            // brightness below 0.6.
            Func<int, bool> drawn = x => Enumerable.Range(g.Height - 25, 10).Any(y => b.GetPixel(x, y).GetBrightness() < 0.6f);
            int runs = 0;
            // A run starts at a drawn column that follows three undrawn ones, so gaps of up to two
            // columns do not split an icon. Drawn columns 50–55 and 60–62 count as two runs, while
            // 50–55 and 57–60 count as one. Starting at 34 keeps x-3 inside the bitmap.
            for (int x = 34; x < g.Width; x++)
                if (drawn(x) && !drawn(x - 1) && !drawn(x - 2) && !drawn(x - 3)) runs++;
            return runs;
        }

        [Fact]
        public void J1_OpenShowsTheCurveAndTheParameters()
        {
            Ui.Run(() =>
            {
                MainForm main = Ui.Start(Sor.Line().Write("line.sor"));
                ChildWindow cw = Active(main);
                Info inf = (Info)cw.GetInfo(0);
                Assert.Equal("line.sor", cw.Text);
                Assert.Equal(3, inf.P_TNKE);
                ListView list = Ui.Find<ListView>(cw, "listViewInfo0");
                Assert.Equal("1550 нм", list.Items[7].SubItems[1].Text);
                Assert.Equal("200 нс", list.Items[8].SubItems[1].Text);
                Assert.Equal("12253.1 м", list.Items[9].SubItems[1].Text);
                Assert.Equal("1.468", list.Items[12].SubItems[1].Text);
                // the whole trace across the graph: the first column at 15 dB, the last before the end at 19.25 dB
                GraphPanel g = (GraphPanel)cw.GetGraphPanel();
                // The expected X is 20 + h·dB/DbMax, so XYData's X holds the vertical screen
                // position. With h = 400 and DbMax = 30, the 15 dB column is expected at X 220 ±
                // 2.
                int h = g.Height - 50;
                // DbMax is a private array read by reflection; element 0 is the one used for trace
                // 0.
                float max = ((float[])Ui.Field(cw, "DbMax"))[0];
                // XYData holds one point per plot column, which is the panel width less the
                // 30-column left margin.
                Assert.Equal(g.Width - 30, inf.XYData.Length);
                Assert.InRange(inf.XYData[0].X, 20 + h * 15.0 / max - 2, 20 + h * 15.0 / max + 2);
                // Ui.Column gives the panel column of sample 2490; subtracting 30 turns it into an
                // XYData index.
                int end = Ui.Column(cw, 2490) - 30;
                Assert.InRange(inf.XYData[end].X, 20 + h * 19.25 / max - 2, 20 + h * 19.25 / max + 2);
            });
        }

        [Fact]
        public void J1_AFileThatIsNoTraceIsRefusedAndATenthTraceOpensANewWindow()
        {
            Ui.Run(() =>
            {
                MainForm main = Ui.Start();
                string said = null;
                // Messages are captured instead of shown, so a refusal can be asserted without a
                // dialog.
                main.Say = t => said = t;
                string bad = Sor.Line().Write("bad.sor");
                // The file is overwritten with eight bytes the reader must reject; OpenFile must
                // report through Say and create no window.
                File.WriteAllBytes(bad, new byte[] { 77, 97, 112, 0, 200, 0, 1, 2 });
                main.OpenFile(bad);
                Assert.NotNull(said);
                Assert.Empty(main.MdiChildren);

                string f = Sor.Line().Write("t.sor");
                // Nine copies fill the first window, so the tenth trace opens a second window
                // where it is the only trace, at index 0.
                for (int i = 0; i < 9; i++) main.OpenFile(f);
                Sor shortOne = Sor.Line();
                shortOne.Events.Clear();
                shortOne.Data = shortOne.Data.Take(1500).ToArray();
                main.OpenFile(shortOne.Write("short.sor"));
                Assert.Equal(2, main.MdiChildren.Length);
                ChildWindow first = (ChildWindow)main.MdiChildren[0];
                Assert.NotNull(first.GetInfo(8));
                Assert.Equal(0, Active(main).GetCurOTDR());
                // back in the first window its cursors are read on its own scale
                first.Activate();
                Assert.Same(first, main.ActiveMdiChild);
                // Once reactivated, the first window uses its own columns per sample (plot width
                // over its 3000 samples), not the scale of the 1500-sample trace.
                Assert.Equal((((Control)first.GetGraphPanel()).Width - 30) / 3000f, first.GetCurOTDRDec(), 4);
            });
        }

        [Fact]
        public void TheReaderRefusesBrokenFilesAndScalesTheSamples()
        {
            Ui.Run(() =>
            {
                MainForm main = Ui.Start();
                int refused = 0;
                main.Say = t => refused++;
                byte[] good = Sor.Line().Bytes();
                string path = Sor.Line().Write("t.sor");
                // Each case rewrites the same path and opens it, so only the bytes differ between
                // cases.
                Action<byte[]> open = bytes => { File.WriteAllBytes(path, bytes); main.OpenFile(path); };

                open(good.Take(good.Length - 3000).ToArray());                      // cut inside the samples
                byte[] issue1 = (byte[])good.Clone();
                issue1[4] = 100;                                                   // the map of issue 1
                open(issue1);
                byte[] noData = (byte[])good.Clone();
                int at = Encoding.ASCII.GetString(noData).IndexOf("DataPts");     // the map names another block
                noData[at] = (byte)'X';
                open(noData);
                // refused counts Say calls, so each broken file must be reported exactly once.
                Assert.Equal(3, refused);
                Assert.Empty(main.MdiChildren);

                Sor twice = Sor.Line();
                byte[] scaled = twice.Bytes();
                // The first "DataPts" lies in the map (see above), so LastIndexOf finds the block
                // itself. The offset skips the 8 bytes of the name and its terminator, then fields
                // of 4, 2 and 4 bytes.
                int sf = Encoding.ASCII.GetString(scaled).LastIndexOf("DataPts") + 8 + 4 + 2 + 4;
                // With 2000 written there, sample 100 must read twice the value Sor.Line
                // generated, which shows the reader multiplies each sample by this factor.
                BitConverter.GetBytes((short)2000).CopyTo(scaled, sf);
                open(scaled);
                // refused stays at 3, so the altered file is accepted without a message.
                Assert.Equal(3, refused);
                Assert.Equal(2 * twice.Data[100], ((Info)Active(main).GetInfo(0)).P_DbData[100]);
            });
        }

        [Fact]
        public void J2_ReperVisibilityAndCloseOfSeveralTraces()
        {
            Ui.Run(() =>
            {
                Sor shortOne = Sor.Line();
                // The second trace keeps only its first event, so its marker count differs from
                // the first trace's three.
                shortOne.Events.RemoveRange(1, 2);
                shortOne.Data = Sor.Fibre(1500, 0.35 * Sor.MetresPerSample / 1000, 0.01, 0);
                MainForm main = Ui.Start(Sor.Line().Write("a.sor"), shortOne.Write("b.sor"));
                ChildWindow cw = Active(main);
                // The trace opened last becomes the current one.
                Assert.Equal(1, cw.GetCurOTDR());
                Assert.Equal(1, Icons(cw));                      // the markers of the current trace's events alone
                ((RadioButton)cw.GetReperButton(0)).PerformClick();
                // Selecting trace 0 with its radio button switches the markers to its three
                // events.
                Assert.Equal(3, Icons(cw));
                Assert.Equal(0, cw.GetCurOTDR());
                Assert.False(((RadioButton)cw.GetReperButton(1)).Checked);
                // the second trace, half as long, drawn on the distance scale of the first
                Info a = (Info)cw.GetInfo(0), b = (Info)cw.GetInfo(1);
                int c = Ui.Column(cw, 600) - 30;
                // At sample 600 both traces must sit within 2 px of each other, so the short trace
                // is drawn on the first trace's distance scale.
                Assert.InRange(b.XYData[c].X, a.XYData[c].X - 2, a.XYData[c].X + 2);
                // Past its 1500 samples the short trace has X 0, meaning nothing is drawn there.
                Assert.True(b.XYData[Ui.Column(cw, 1400) - 30].X > 0 && b.XYData[Ui.Column(cw, 1600) - 30].X == 0);

                CheckBox visible = cw.checkBoxVisible[1];
                // Raising Click directly both unchecks the box and must clear the trace's P_Show.
                Ui.Raise(visible, "Click", EventArgs.Empty);
                Assert.False(visible.Checked);
                Assert.False(b.P_Show);

                ((TabControl)cw.GetExitPage(0)).SelectedIndex = 2;
                // Tab index 2 closes the trace. Slot 0 becomes null rather than being compacted,
                // and the trace at index 1 becomes current.
                Assert.Null(cw.GetInfo(0));
                Assert.Equal(1, cw.GetCurOTDR());
                ((TabControl)cw.GetExitPage(1)).SelectedIndex = 2;
                // Closing the last trace closes the window itself.
                Assert.Empty(main.MdiChildren);
            });
        }

        [Fact]
        public void J3_TheMapShowsTheViewAndMovesIt()
        {
            Ui.Run(() =>
            {
                MainForm main = Ui.Start(Sor.Line().Write("line.sor"));
                ChildWindow cw = Active(main);
                TabControl tabs = (TabControl)cw.GetExitPage(0);
                tabs.SelectedIndex = 1;
                Control map = tabs.TabPages[1].Controls[0];
                // DoEvents lets the newly shown map lay out and paint before it is captured.
                Application.DoEvents();
                Bitmap shot = new Bitmap(map.Width, map.Height);
                map.DrawToBitmap(shot, new Rectangle(Point.Empty, map.Size));
                // MapData holds one entry per map column.
                Assert.Equal(map.Width, ((Info)cw.GetInfo(0)).MapData.Length);

                // Two zoom-ins make the view narrower than the trace, which gives the scroll bar a
                // range.
                main.Item("mzoomin").PerformClick();
                main.Item("mzoomin").PerformClick();
                ScrollBar scroll = Ui.Find<HScrollBar>(cw, "hScrollBar1");
                // Pressing at three quarters of the map's width moves the view there, so the
                // scroll value lands in the upper half.
                Ui.Raise(map, "MouseDown", Ui.Mouse(map.Width * 3 / 4, 5));
                int first = scroll.Value;
                Assert.InRange(first, scroll.Maximum / 2, scroll.Maximum);
                Ui.Raise(map, "MouseMove", Ui.Mouse(map.Width / 2, 5));
                Assert.True(scroll.Value < first);
                Ui.Raise(map, "MouseUp", Ui.Mouse(map.Width / 2, 5));
                // After MouseUp, a move to the right edge must leave the value below its first
                // reading, so moves without a pressed button do not drag.
                Ui.Raise(map, "MouseMove", Ui.Mouse(map.Width - 1, 5));
                Assert.True(scroll.Value < first);
            });
        }

        [Fact]
        public void J4_CursorsFollowTheMouseAndTheKeys()
        {
            Ui.Run(() =>
            {
                MainForm main = Ui.Start(Sor.Line().Write("line.sor"));
                ChildWindow cw = Active(main);
                Control g = (Control)cw.GetGraphPanel();
                // Clicking the status item "B" selects cursor B for mouse placement.
                Ui.Status(cw, "B").PerformClick();
                Ui.Raise(g, "MouseDown", Ui.Mouse(Ui.Column(cw, 1000), 50));
                Ui.Raise(g, "MouseUp", Ui.Mouse(Ui.Column(cw, 1000), 50));
                Assert.Equal(Ui.Column(cw, 1000), cw.GetSetCursorB);
                // 1000 samples of 4.085 m, 15 + 1.43 + 0.5 dB
                Assert.StartsWith("4.1 km; 16.9", Ui.Status(cw, "LCursorB").Text.Replace(',', '.'));

                Ui.Status(cw, "B").PerformClick();
                // Clicking B again releases it, and A is then selected.
                Ui.Status(cw, "A").PerformClick();
                Ui.Raise(g, "MouseDown", Ui.Mouse(Ui.Column(cw, 400), 50));
                // A move with the button down drags A while B stays put.
                Ui.Raise(g, "MouseMove", Ui.Mouse(Ui.Column(cw, 500), 50));
                Assert.Equal(Ui.Column(cw, 500), cw.GetSetCursorA);
                Assert.Equal(Ui.Column(cw, 1000), cw.GetSetCursorB);
                Ui.Raise(g, "MouseUp", Ui.Mouse(Ui.Column(cw, 500), 50));
                // The Right key moves the active cursor by one column.
                Ui.Raise(cw, "KeyDown", new KeyEventArgs(Keys.Right));
                Assert.Equal(Ui.Column(cw, 500) + 1, cw.GetSetCursorA);
                Ui.Raise(g, "MouseDown", Ui.Mouse(5, 50));
                // A press at x = 5, left of the plot, clamps A to column 30, the first plot
                // column.
                Assert.Equal(30, cw.GetSetCursorA);
            });
        }

        [Fact]
        public void J5_EachModeCountsItsValue()
        {
            Ui.Run(() =>
            {
                MainForm main = Ui.Start(Sor.Line().Write("line.sor"));
                ChildWindow cw = Active(main);
                // This label shows the value measured in the current mode.
                ToolStripItem result = Ui.Status(cw, "toolStripStatusLabel3");
                Ui.Place(cw, 400, 1000);
                Assert.Equal("2P", Ui.Status(cw, "LRegim").Text);
                // Two-point loss between samples 400 and 1000: 600 × 0.00143 dB plus the 0.5 dB
                // step gives 1.358 ± 0.04.
                Near(result, 600 * 0.00143 + 0.5 - 0.04, 600 * 0.00143 + 0.5 + 0.04);

                main.Item("mlsa").PerformClick();
                Ui.Place(cw, 100, 650);
                Assert.Equal("LSA", Ui.Status(cw, "LRegim").Text);
                // The least-squares slope over samples 100–650 is 0.00143 dB per 4.085 m, about
                // 0.35 dB/km.
                Near(result, 0.34, 0.36);
                Assert.True(cw.drawLSAline);

                main.Item("mref").PerformClick();
                Ui.Place(cw, 1490, 1505);
                // 12.5 dB of peak over 0.3 dB of loss and 15 samples of slope:
                // -80 dB + 10 lg(10^(12.18 / 5) - 1) + 10 lg(200 ns)
                Near(result, -32.8, -32.5);

                main.Item("morl").PerformClick();
                Ui.Place(cw, 30, 2480);
                // The range 20 to 60 is a loose bound on the value measured across nearly the
                // whole trace.
                Near(result, 20, 60);

                // The cursors are placed before switching modes; 5P then sets M to B's column and
                // spreads the four other cursors around it in strict order.
                Ui.Place(cw, 1000, 700);
                main.Item("m5p").PerformClick();
                Assert.Equal("5P", Ui.Status(cw, "LRegim").Text);
                Assert.Equal(cw.GetSetCursorB, cw.GetSetCursorM);
                Assert.True(cw.GetSetCursorLL < cw.GetSetCursorLR && cw.GetSetCursorLR < cw.GetSetCursorM);
                Assert.True(cw.GetSetCursorM < cw.GetSetCursorRL && cw.GetSetCursorRL < cw.GetSetCursorRR);
                // The five-point result must come out close to the 0.5 dB step.
                Near(result, 0.46, 0.54);

                // a long trace zoomed in: the columns are far from 0, and their squares summed in a float drowned the line
                Sor l = Sor.Line();
                l.DS = 200000;
                l.Data = Sor.Fibre(50000, 0.35 * Sor.MetresPerSample / 10000, 0, 0);
                main.OpenFile(l.Write("long.sor"));
                main.Item("mlsa").PerformClick();
                Ui.Place(cw, 45000, 46000);
                for (int i = 0; i < 6; i++) main.Item("mzoomin").PerformClick();
                // Dividing by columns per sample turns plot columns 70 and 270 of the zoomed view
                // into sample positions for the cursors.
                Ui.Place(cw, (int)(70 / cw.GetCurOTDRDec()), (int)(270 / cw.GetCurOTDRDec()));
                Near(result, 0.34, 0.36);
            });
        }

        [Fact]
        public void J6_ZoomRectangleScrollAndCancel()
        {
            Ui.Run(() =>
            {
                MainForm main = Ui.Start(Sor.Line().Write("line.sor"));
                ChildWindow cw = Active(main);
                Info inf = (Info)cw.GetInfo(0);
                ScrollBar h = Ui.Find<HScrollBar>(cw, "hScrollBar1");
                Control g = (Control)cw.GetGraphPanel();
                main.Item("mzoomin").PerformClick();
                Assert.Equal(2, cw.kosX);
                Assert.True(h.Visible);
                // One zoom-in doubles kosX and the columns per sample, and shows the scroll bar.
                Assert.Equal(2f * (g.Width - 30) / 3000, cw.GetCurOTDRDec(), 4);

                Point[] before = (Point[])inf.XYData.Clone();
                Ui.Raise(cw, "KeyDown", new KeyEventArgs(Keys.Right));   // the view moves one column on
                Assert.Equal(1, h.Value);
                // After the one-column move, each point takes the value of its right neighbour.
                Assert.Equal(before.Skip(1), inf.XYData.Take(before.Length - 1));
                h.Value = 100;
                // Setting Value does not raise Scroll, so the event is raised by hand for the
                // window to update firstX.
                Ui.Raise(h, "Scroll", new ScrollEventArgs(ScrollEventType.ThumbPosition, 100));
                Assert.Equal(100, (int)Ui.Field(cw, "firstX"));
                main.Item("mzoomout").PerformClick();
                Assert.Equal(1, cw.kosX);

                int w = g.Width - 30;
                main.Item("mzoomrect").PerformClick();
                Ui.Raise(g, "MouseDown", Ui.Mouse(130, 40));
                Ui.Raise(g, "MouseUp", Ui.Mouse(330, 140));
                main.Item("mzoomrect").PerformClick();
                Assert.Equal(w / 200f, cw.kosX, 3);
                // The rectangle is 200 px wide, so kosX = w/200, and it starts 100 columns into
                // the plot (130 - 30). With w = 900, kosX is 4.5 and firstX is 450.
                Assert.Equal(100 * cw.kosX, (int)Ui.Field(cw, "firstX"), 0);
                // The rectangle's 100 px height zooms the vertical axis as well.
                Assert.True(cw.kosY > 1);

                // Cancel resets both factors to 1 and hides the scroll bar again.
                main.Item("mzoomcancel").PerformClick();
                Assert.Equal(1, cw.kosX);
                Assert.Equal(1, cw.kosY);
                Assert.False(h.Visible);
            });
        }
    }
}
