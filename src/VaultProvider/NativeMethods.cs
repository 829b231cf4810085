using System;
using System.Runtime.InteropServices;

namespace VaultProvider
{
    internal static class NativeMethods
    {
        /// <summary>
        /// frees a GDI object such as the bitmap handle of a preview image
        /// </summary>
        [DllImport("gdi32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool DeleteObject(IntPtr aObject);
    }
}
