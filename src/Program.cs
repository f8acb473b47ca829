using System;
using System.Windows.Forms;

namespace VisaViewer
{
    static class Program
    {
        /// <summary>
        /// Starts the main window; trace files named on the command line open at start.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm(args));
        }
    }
}
