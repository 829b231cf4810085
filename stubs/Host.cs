// Stand-in for the host program the library runs in: its file manifest and its preview renderer.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Autodesk.Mflo
{
    public enum FileType
    {
        FILE,
        FOLDER
    }

    /// <summary>
    /// one manifest entry: a file or folder by its full path, with its vault id (0 when it has none)
    /// </summary>
    public class InternalFile
    {
        private readonly string mPath;

        public InternalFile(string aPath, FileType aType, long aFileId)
        {
            mPath = aPath;
            Type = aType;
            FileId = aFileId;
        }

        public FileType Type { get; private set; }
        public long FileId { get; private set; }

        public string GetFilePath()
        {
            return mPath;
        }
    }

    public interface IFileManifest
    {
        IList<InternalFile> InternalFileList { get; }
        bool Contains(string aPath);
        bool ContainsAndExists(string aPath);
    }

    /// <summary>
    /// a manifest over a list of entries
    /// </summary>
    public class FileManifest : IFileManifest
    {
        public FileManifest(IList<InternalFile> aFiles)
        {
            InternalFileList = aFiles;
        }

        public IList<InternalFile> InternalFileList { get; private set; }

        /// <summary>
        /// true when an entry has that full path
        /// </summary>
        public bool Contains(string aPath)
        {
            return InternalFileList.Any(f => string.Equals(f.GetFilePath(), aPath, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// true when an entry has that full path and the file is on disk
        /// </summary>
        public bool ContainsAndExists(string aPath)
        {
            return Contains(aPath) && System.IO.File.Exists(aPath);
        }
    }

    /// <summary>
    /// stands in for the host's preview renderer: a plain bitmap of the asked size for a file on disk
    /// </summary>
    public static class VaultImageProvider
    {
        public static IntPtr GetPreviewImage(string aPath, int aWidth, int aHeight)
        {
            if (!System.IO.File.Exists(aPath))
            {
                return IntPtr.Zero;
            }

            using (Bitmap lBitmap = new Bitmap(aWidth, aHeight))
            {
                return lBitmap.GetHbitmap();
            }
        }
    }
}
