using System;

namespace DorvoNia
{
    /// <summary>
    /// Raised by a screen to hand control back to Main: Mode is the screen to show next, -1 the
    /// main menu and -2 the screen shown before.
    /// </summary>
    public class ReturnEventArgs : EventArgs
    {
        public ReturnEventArgs(int mode)
        {
            Mode = mode;
        }

        public int Mode { get; private set; }
    }

    public delegate void ReturnEventHandler(Object sender, ReturnEventArgs e);
}
