/*
 * Drives the device menu items (connect, measure, setup, disconnect) through the main window on
 * the shared UI thread and checks what a simulated instrument leaves in the windows. The
 * measurement's Info goes into slot 9 of the child window, is reused by each further measurement,
 * and becomes trace 0 on disconnect. Text fibre files written to the temp folder set the fibre
 * length that the next measurement sees. The setup tests replace Say to capture the messages the
 * program would show.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace VisaViewer.Tests
{
    public class DeviceTests
    {
        /// <summary>
        /// Writes five lines to a temp file with a unique eight-character GUID name and returns the
        /// path. The length uses the invariant culture, so 1.5 is written as "1.5" under any
        /// current culture.
        /// </summary>
        static string FibreFile(double km)
        {
            string path = Path.Combine(Path.GetTempPath(), "vv-fibre-" + Guid.NewGuid().ToString("N").Substring(0, 8) + ".txt");
            File.WriteAllLines(path, new[] { "length " + km.ToString(System.Globalization.CultureInfo.InvariantCulture),
                "attenuation 1310 0.35", "attenuation 1550 0.20", "event 1.0 0.5 none", "end -20" });
            return path;
        }

        // the sample where the trace falls into the noise
        static int End(ushort[] data)
        {
            // First throws InvalidOperationException when no sample exceeds 30000, so a trace
            // without an end fails the test instead of yielding 0.
            return Enumerable.Range(0, data.Length).First(i => data[i] > 30000);
        }

        [Fact]
        public void J15_MeasureShowsTheFibreWithItsSettingsAndDisconnectKeepsIt()
        {
            Ui.Run(() =>
            {
                MainForm main = Ui.Start();
                main.Item("mconnect").PerformClick();
                Otdr.Current.FibreFile = FibreFile(1.5);
                main.Item("mmeasure").PerformClick();
                ChildWindow cw = (ChildWindow)main.ActiveMdiChild;
                Info m = (Info)cw.GetInfoClassMeasure();
                // The measurement lands in slot 9; after disconnect the same Info is found in slot
                // 0.
                Assert.Equal(9, cw.GetCurOTDR());
                Assert.Equal("Measurement", cw.Text);
                Assert.Equal(1310, m.P_NW);
                ToolStripProgressBar progress = (ToolStripProgressBar)Ui.Find<StatusStrip>(cw, "StatusPanel").Items["ProgressBar"];
                Assert.Equal(progress.Maximum, progress.Value);
                // range 1 km at 480 MHz: 0.4255 m a sample; the fibre ends at 1.5 km, past the range
                Assert.Equal(2351, m.P_DbData.Length);

                Params p = Ui.OpenParams(cw, 9);
                Ui.Find<ComboBox>(p, "CBRange").SelectedIndex = 2;
                // Setting SelectedIndex in code does not raise SelectionChangeCommitted, so it is
                // raised by hand to make the form refill the pulse list for the new range.
                Ui.Raise(Ui.Find<ComboBox>(p, "CBRange"), "SelectionChangeCommitted", EventArgs.Empty);
                ComboBox pulse = Ui.Find<ComboBox>(p, "CBPulse");
                Assert.Equal(5, pulse.Items.Count);
                pulse.SelectedIndex = 4;
                Ui.Find<ComboBox>(p, "CBWaveLength").SelectedIndex = 1;
                Ui.Find<Button>(p, "BOk").PerformClick();
                Assert.Equal(2, m.P_RaI);
                Assert.Equal(4, m.P_PuI);

                main.Item("mmeasure").PerformClick();
                // A second measurement refills the same Info object rather than making a new one,
                // so m stays valid.
                Assert.Same(m, cw.GetInfoClassMeasure());
                Assert.Equal(1550, m.P_NW);
                Assert.Equal(1000, m.P_PWU);
                // 4 km at 120 MHz: 1.702 m a sample; the end at 1.5 km, its reflection a pulse of 120 samples long
                Assert.Equal(2351, m.P_DbData.Length);
                // 1500 / 1.702 ≈ 881.3, so the first sample above 30000 must fall between about
                // 999.3 and 1003.3.
                Assert.InRange(End(m.P_DbData), 1500 / 1.702 + 118, 1500 / 1.702 + 122);
                ListView list = Ui.Find<ListView>(cw, "listViewInfo9");
                // These rows are read in Russian units, before the language is switched to English
                // below.
                Assert.Equal("1550 нм", list.Items[7].SubItems[1].Text);
                Assert.Equal("1 мкс", list.Items[8].SubItems[1].Text);
                // 4001 m / 1.702 m ≈ 2351, the same sample count as the 1 km range at 0.4255 m.
                Assert.Equal("4001.0 м", list.Items[9].SubItems[1].Text);

                Otdr.Current.FibreFile = FibreFile(3);
                main.Item("mmeasure").PerformClick();
                // The new fibre file is picked up by the next measurement without reconnecting:
                // 3000 / 1.702 ≈ 1762.6, plus 118 to 122.
                Assert.InRange(End(m.P_DbData), 3000 / 1.702 + 118, 3000 / 1.702 + 122);

                main.Item("mdisconnect").PerformClick();
                Assert.Null(cw.GetInfoClassMeasure());
                Assert.Same(m, cw.GetInfo(0));
                Assert.False(m.P_InfoMeasure);
                Assert.Equal(0, cw.GetCurOTDR());
                main.Item("English").PerformClick();
                TabControl tabs = (TabControl)cw.GetExitPage(0);
                tabs.SelectedIndex = 1;
                Application.DoEvents();
                // DoEvents lets the page lay out first; the test expects MapData to have one entry
                // per pixel of the page's first control.
                Assert.Equal(tabs.TabPages[1].Controls[0].Width, m.MapData.Length);
                tabs.SelectedIndex = 2;
                // The test expects selecting the third tab to leave no MDI child open.
                Assert.Empty(main.MdiChildren);
            });
        }

        [Fact]
        public void AMeasurementKeptAsTheNinthTraceFillsTheWindow()
        {
            Ui.Run(() =>
            {
                string f = Sor.Line().Write("t.sor");
                // Eight copies of one file are opened, then a measurement is kept on disconnect;
                // opening the file once more must start a second child window.
                MainForm main = Ui.Start(Enumerable.Repeat(f, 8).ToArray());
                main.Item("mconnect").PerformClick();
                main.Item("mmeasure").PerformClick();
                main.Item("mdisconnect").PerformClick();
                main.OpenFile(f);
                Assert.Equal(2, main.MdiChildren.Length);
            });
        }

        [Fact]
        public void J16_SetupUpdatesSoftwareAndInFactoryModeWritesTheNumber()
        {
            Ui.Run(() =>
            {
                MainForm main = Ui.Start();
                string said = null;
                // Start makes Say throw on any message; here it is replaced so the last message
                // can be checked.
                main.Say = t => said = t;
                main.Item("msetup").PerformClick();
                SetupFactory setup = main.SetupWindow;
                Assert.False(setup.ChangeSoft.Enabled || setup.Number.Enabled);

                main.Item("mconnect").PerformClick();
                Otdr.Current.FibreFile = FibreFile(1);
                // Once connected, only software update is enabled, because the device mode does
                // not yet allow writing the number.
                Assert.True(setup.ChangeSoft.Enabled);
                Assert.False(setup.Number.Enabled);
                string soft = Path.GetTempFileName();
                File.WriteAllText(soft, "firmware 2.0");
                main.UpdateSoftware(soft);
                Assert.Equal("The device took the software.", said);
                // An empty temp file is refused.
                main.UpdateSoftware(Path.GetTempFileName());
                Assert.Equal("The device did not take the software.", said);

                setup.Close();
                // Mode 2 takes effect only when the setup window is opened anew, which is why it
                // is closed and reopened.
                Otdr.Current.Mode = 2;
                main.Item("msetup").PerformClick();
                setup = main.SetupWindow;
                Assert.True(setup.Number.Enabled);
                setup.maskedTextNumber.Text = "004711";
                setup.Number.PerformClick();
                Assert.Equal("The serial number is written.", said);
                setup.maskedTextNumber.Text = "";                   // a number not filled in is not written
                setup.Number.PerformClick();
                // An empty mask is refused, and the number written before stays on the device.
                Assert.Equal("The device did not take the number.", said);
                main.Item("mmeasure").PerformClick();
                // The measurement carries the serial number from the successful write.
                Assert.Equal("004711", ((Info)((ChildWindow)main.ActiveMdiChild).GetInfoClassMeasure()).P_OTDR);

                main.Item("mdisconnect").PerformClick();
                // Disconnect disables both buttons on the setup window that is still open.
                Assert.False(setup.ChangeSoft.Enabled || setup.Number.Enabled);
            });
        }
    }
}
