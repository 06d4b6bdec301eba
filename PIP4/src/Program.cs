using System;
using System.Windows.Forms;

namespace PIP4
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // Runs the main form on this STA thread until it closes.
            Application.Run(new PIPMain());
        }
    }
}
