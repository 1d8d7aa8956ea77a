using System;
using System.Windows.Forms;
using DorvoNia;

namespace BumbleBee_Toughbook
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
            // Main here is the form class constructed as the application window, not this entry
            // method.
            Application.Run(new Main());
        }
    }



}
