using System;
using System.Windows.Forms;

namespace DorvoNia
{
    public static class Utilities
    {
        /// <summary>
        /// Asks where to save; true when a file was chosen.
        /// </summary>
        public static bool SaveFile(string title, string filterName, string extension, out string filename)
        {
            using (SaveFileDialog d = new SaveFileDialog())
                return Choose(d, title, filterName, extension, out filename);
        }

        /// <summary>
        /// Asks for a file to open; true when a file was chosen.
        /// </summary>
        public static bool RestoreFile(string title, string filterName, string extension, out string filename)
        {
            using (OpenFileDialog d = new OpenFileDialog())
                return Choose(d, title, filterName, extension, out filename);
        }

        private static bool Choose(FileDialog d, string title, string filterName, string extension, out string filename)
        {
            d.Title = title;
            d.Filter = filterName + " (*." + extension + ")|*." + extension + "|All Files (*.*)|*.*";
            d.DefaultExt = extension;
            bool chosen = d.ShowDialog() == DialogResult.OK;
            filename = chosen ? d.FileName : "";
            return chosen;
        }
    }
}
