/*
 * Launches the app's main AppMonitorForm window with visual styles.
 */
using System;
using System.Windows.Forms;

namespace AppMonitor
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            // Blocks until the form closes, then the process exits.
            Application.Run(new AppMonitorForm());
        }
    }
}
