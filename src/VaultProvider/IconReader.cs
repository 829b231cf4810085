using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace VaultProvider
{
    /// <summary>
    /// reads the icons the system associates with files
    /// </summary>
    internal static class IconReader
    {
        internal enum IconSize
        {
            Small
        }

        /// <summary>
        /// get the icon associated with a file
        /// </summary>
        /// <param name="aFileName">file with full path</param>
        /// <param name="aSize">icon size</param>
        /// <param name="aIcon">the icon found</param>
        /// <returns>false when the file has no associated icon</returns>
        internal static bool GetFileIcon(string aFileName, IconSize aSize, ref Icon aIcon)
        {
            try
            {
                using (Icon lIcon = Icon.ExtractAssociatedIcon(aFileName))
                {
                    aIcon = new Icon(lIcon, SystemInformation.SmallIconSize);
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("IconReader.GetFileIcon() " + ex.Message);
                return false;
            }

            return true;
        }
    }
}
