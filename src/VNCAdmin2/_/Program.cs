using System;
using System.Windows.Forms;

namespace VNCAdmin2._
{
    static class Program
    {
        /// <summary>
        /// Starts the main window; settings.xml is read from the working folder.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new Form1());
        }
    }
}
