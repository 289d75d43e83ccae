/*
 * Starts the app on an STA thread with invariant culture, so decimal numbers format and parse with
 * a dot, then runs Form1.
 */
using System;
using System.Windows.Forms;

namespace vector_cnc
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Form1());
        }
    }
}
