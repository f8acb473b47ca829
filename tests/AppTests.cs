/*
 * xUnit tests that open line.sor, written by Sor.Line(), in a MainForm started through Ui. They
 * check that the params window shows the file's fields and saves edits only on OK, that PrintPage
 * draws the event table inside the page margins, that the language items switch every window's
 * texts, and that the info panel and grid menu items toggle their flags and what is drawn.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace VisaViewer.Tests
{
    public class AppTests
    {
        [Fact]
        public void J11_ParamsShowsTheTraceAndKeepsTheEditsOnOkOnly()
        {
            Ui.Run(() =>
            {
                // The expected texts below are the fields of the file Sor.Line() writes.
                MainForm main = Ui.Start(Sor.Line().Write("line.sor"));
                ChildWindow cw = (ChildWindow)main.ActiveMdiChild;
                Info inf = (Info)cw.GetInfo(0);
                Params p = Ui.OpenParams(cw, 0);
                Assert.Equal(3, Ui.Find<TabControl>(p, "tabControlParams").TabCount);
                Assert.Equal("C-17", Ui.Find<TextBox>(p, "TBCable").Text);
                Assert.Equal("Ivanov", Ui.Find<TextBox>(p, "TBOperator").Text);
                Assert.Equal("G.652", Ui.Find<ComboBox>(p, "CBVoloknoType").Text);
                Assert.Equal("BC", Ui.Find<ComboBox>(p, "CBIf").Text);
                Assert.Equal("ST", Ui.Find<ComboBox>(p, "CBOtdrType").Text);
                Assert.Equal("1550 нм", Ui.Find<ComboBox>(p, "CBWaveLength").Text);
                Assert.Equal("1.468", Ui.Find<MaskedTextBox>(p, "MTBN").Text);
                Assert.Equal("30 c", Ui.Find<ComboBox>(p, "CBAverageT").Text);
                // Parsed with the current culture because the field uses its decimal separator.
                Assert.Equal(0.2m, decimal.Parse(p.GetSetLT, CultureInfo.CurrentCulture));
                Assert.Equal("Maker", Ui.Find<Label>(p, "LProducer").Text);
                Assert.Equal("12345", Ui.Find<Label>(p, "LSerialNumberMainModule").Text);

                Ui.Find<TextBox>(p, "TBCable").Text = "C-18";
                Ui.Find<TextBox>(p, "TBOperator").Text = "Petrov";
                Ui.Find<ComboBox>(p, "CBVoloknoType").SelectedIndex = 3;
                Ui.Find<MaskedTextBox>(p, "MTBN").Text = "1.5";
                p.GetSetLT = "0.5";
                p.GetSetBC = "";
                // At sample 1000 cursor B reads 4.1 km with the old index of 1.468; after OK with
                // 1.5 it reads 4.0 km, as 4.1 × 1.468 / 1.5 ≈ 4.01.
                Ui.Place(cw, 100, 1000);
                Assert.StartsWith("4.1 km", Ui.Status(cw, "LCursorB").Text);
                Ui.Find<Button>(p, "BOk").PerformClick();
                Assert.Equal("C-18", inf.P_CID);
                Assert.Equal("Petrov", inf.P_OP);
                // Fibre-type index 3 is stored as 655, which later shows as "G.655".
                Assert.Equal(655, inf.P_FT);
                // The group index is stored times 100000: 1.5 becomes 150000.
                Assert.Equal(150000, inf.P_GI);
                // The loss threshold is stored in thousandths: 0.5 becomes 500.
                Assert.Equal(500, inf.P_LT);
                // An emptied BC field still leaves P_BC at 800 after OK.
                Assert.Equal(800, inf.P_BC);
                Assert.StartsWith("4.0 km", Ui.Status(cw, "LCursorB").Text);   // 1000 samples on the new n
                // Row 10 of the info list keeps the averaging time, which was not edited.
                Assert.Equal("30 c", Ui.Find<ListView>(cw, "listViewInfo0").Items[10].SubItems[1].Text);

                p = Ui.OpenParams(cw, 0);
                Assert.Equal("C-18", Ui.Find<TextBox>(p, "TBCable").Text);
                Assert.Equal("G.655", Ui.Find<ComboBox>(p, "CBVoloknoType").Text);
                Ui.Find<TextBox>(p, "TBCable").Text = "C-19";
                Ui.Find<ComboBox>(p, "CBVoloknoType").SelectedIndex = 0;
                // Escape must drop both edits: the cable name and the fibre type stay as OK saved
                // them.
                Ui.Find<Button>(p, "BEscape").PerformClick();
                Assert.Equal("C-18", inf.P_CID);
                Assert.Equal(655, inf.P_FT);
                Assert.Equal("C-18", Ui.Find<TextBox>(Ui.OpenParams(cw, 0), "TBCable").Text);
            });
        }

        [Fact]
        public void J12_PrintDrawsTheEventReport()
        {
            Ui.Run(() =>
            {
                MainForm main = Ui.Start(Sor.Line().Write("line.sor"));
                Bitmap page = new Bitmap(850, 1100);
                using (Graphics g = Graphics.FromImage(page))
                    main.PrintPage((ChildWindow)main.ActiveMdiChild, new PrintPageEventArgs(g, new Rectangle(100, 100, 650, 900),
                        new Rectangle(0, 0, 850, 1100), new PageSettings()));
                // the frame of the table: its top, the line under the titles and its bottom, the events' rows between
                Func<int, int, bool> dark = (x, y) => page.GetPixel(x, y).GetBrightness() < 0.5f;
                Assert.True(dark(100, 100) && dark(400, 100) && dark(749, 100));
                // A dark run counts once, at its first pixel after a light one, so 2 means two
                // horizontal lines below the top between y = 101 and 300.
                int rows = Enumerable.Range(101, 200).Count(y => dark(400, y) && !dark(400, y - 1));
                Assert.Equal(2, rows);
                // Some dark pixel in that band shows the event row has text.
                Assert.Contains(Enumerable.Range(130, 60), y => Enumerable.Range(300, 100).Any(x => dark(x, y)));
                // The page is blank well below the table.
                Assert.False(dark(400, 400));
            });
        }

        [Fact]
        public void J13_LanguageSwitchesEveryWindow()
        {
            Ui.Run(() =>
            {
                MainForm main = Ui.Start(Sor.Line().Write("line.sor"));
                ChildWindow cw = (ChildWindow)main.ActiveMdiChild;
                ListView list = Ui.Find<ListView>(cw, "listViewInfo0");
                try
                {
                    // Item finds the language items by their Name, which is their display text.
                    main.Item("Русский").PerformClick();
                    Assert.Equal("Имя файла", list.Items[0].Text);
                    Assert.Equal("Параметры", ((TabControl)cw.GetExitPage(0)).TabPages[0].Text);
                    Assert.Equal("Событие", Ui.Find<DataGridView>(cw, "Table1").Columns[0].HeaderText);
                    // Items[0] is the File menu.
                    Assert.Equal("Файл", main.MainMenuStrip.Items[0].Text);
                    Assert.EndsWith("дБ", Ui.Status(cw, "toolStripStatusLabel3").Text);
                    Assert.Equal("Кабель", Ui.Find<Label>(Ui.OpenParams(cw, 0), "Cable").Text);
                    main.Item("English").PerformClick();
                    Assert.Equal("File name", list.Items[0].Text);
                    Assert.Equal("File", main.MainMenuStrip.Items[0].Text);
                }
                finally
                {
                    // Only the current thread's UI culture is reset, so later tests on this thread
                    // run without Russian texts.
                    Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;
                }
            });
        }

        [Fact]
        public void J14_InfoPanelAndGrid()
        {
            Ui.Run(() =>
            {
                MainForm main = Ui.Start(Sor.Line().Write("line.sor"));
                ChildWindow cw = (ChildWindow)main.ActiveMdiChild;
                // Each click flips the collapsed flag, so two clicks bring the panel back.
                main.Item("minfopanel").PerformClick();
                Assert.True(cw.GetSetInfoPanelCollapsed);
                main.Item("minfopanel").PerformClick();
                Assert.False(cw.GetSetInfoPanelCollapsed);

                Control g = (Control)cw.GetGraphPanel();
                // Counts light-grey pixels sampled every 7 pixels across from x = 40 and every 3
                // pixels down from y = 25, stopping 35 pixels short of the bottom.
                Func<int> grey = () =>
                {
                    Bitmap b = new Bitmap(g.Width, g.Height);
                    g.DrawToBitmap(b, new Rectangle(Point.Empty, g.Size));
                    int n = 0;
                    for (int x = 40; x < g.Width; x += 7)
                        for (int y = 25; y < g.Height - 35; y += 3)
                            if (b.GetPixel(x, y).ToArgb() == Color.LightGray.ToArgb()) n++;
                    return n;
                };
                // With the grid on, more than 100 samples are grey; with it off none are, so
                // nothing else in the sampled area is drawn in that grey.
                Assert.True(grey() > 100);
                main.Item("mgrid").PerformClick();
                Assert.False(cw.GetSetGrid);
                Assert.Equal(0, grey());
            });
        }
    }
}
