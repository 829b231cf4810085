// Stand-in for the vault server's web services and their client tools: an in-memory vault of
// folders and file versions, with the calls the library makes and the few a caller needs to fill it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Connectivity.WebServices
{
    public enum FileStatus
    {
    }

    public enum FileHistoryTypeOptions
    {
        All
    }

    public class Folder
    {
        public long Id { get; set; }
        public string Name { get; set; }
        internal long ParentId { get; set; }
    }

    /// <summary>
    /// lifecycle state of a file version
    /// </summary>
    public class FileLfCyc
    {
        public string LfCycStateName { get; set; }
    }

    /// <summary>
    /// one version of a vault file; the versions of one file share a MasterId
    /// </summary>
    public class File
    {
        public long Id { get; set; }
        public long MasterId { get; set; }
        public long FolderId { get; set; }
        public string Name { get; set; }
        public DateTime CreateDate { get; set; }
        public FileStatus FileStatus { get; set; }
        public bool CheckedOut { get; set; }
        public long CkOutUserId { get; set; }
        public string CkOutMach { get; set; }
        public FileLfCyc FileLfCyc { get; set; }
        public string RevisionLabel { get; set; }
    }

    public class FileArray
    {
        public File[] Files { get; set; }
    }

    /// <summary>
    /// keeps folders and file versions in memory, with the root folder "$"
    /// </summary>
    public class DocumentService
    {
        private readonly List<Folder> mFolders = new List<Folder>();
        private readonly List<File> mFiles = new List<File>();
        private readonly Dictionary<long, byte[]> mContents = new Dictionary<long, byte[]>();
        private long mNextId = 1;

        public DocumentService()
        {
            mFolders.Add(new Folder { Id = mNextId++, Name = "$" });
        }

        public Folder GetFolderRoot()
        {
            return mFolders[0];
        }

        /// <summary>
        /// takes "$/A/B"; null where there is no such folder
        /// </summary>
        public Folder GetFolderByPath(string aPath)
        {
            string[] lNames = aPath.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            Folder lFolder = lNames.Length > 0 && lNames[0] == GetFolderRoot().Name ? GetFolderRoot() : null;
            for (int i = 1; i < lNames.Length && lFolder != null; i++)
            {
                lFolder = mFolders.FirstOrDefault(f => f.ParentId == lFolder.Id && f.Name == lNames[i]);
            }

            return lFolder;
        }

        /// <summary>
        /// the folders directly below a folder; the library asks for no deeper ones
        /// </summary>
        public Folder[] GetFoldersByParentId(long aParentId, bool aRecurse)
        {
            return mFolders.Where(f => f.ParentId == aParentId).ToArray();
        }

        /// <summary>
        /// one FileArray per master id with all its versions, oldest first
        /// </summary>
        public FileArray[] GetFilesByHistoryType(long[] aMasterIds, FileHistoryTypeOptions aOption)
        {
            return aMasterIds.Select(m => new FileArray { Files = mFiles.Where(f => f.MasterId == m).ToArray() }).ToArray();
        }

        /// <summary>
        /// the newest version of each master id
        /// </summary>
        public File[] GetLatestFilesByMasterIds(long[] aMasterIds)
        {
            return aMasterIds.Select(m => mFiles.LastOrDefault(f => f.MasterId == m)).ToArray();
        }

        public Folder AddFolder(long aParentId, string aName)
        {
            Folder lFolder = new Folder { Id = mNextId++, Name = aName, ParentId = aParentId };
            mFolders.Add(lFolder);
            return lFolder;
        }

        /// <summary>
        /// adds a file with its first version
        /// </summary>
        public File AddFile(long aFolderId, string aName, byte[] aContent, string aRevisionLabel, string aStateName)
        {
            long lId = mNextId++;
            return AddVersion(new File { Id = lId, MasterId = lId, FolderId = aFolderId, Name = aName }, aContent, aRevisionLabel, aStateName);
        }

        /// <summary>
        /// adds a later version of the file with the given master id
        /// </summary>
        public File AddFileVersion(long aMasterId, byte[] aContent, string aRevisionLabel, string aStateName)
        {
            File lLatest = GetLatestFilesByMasterIds(new long[] { aMasterId })[0];
            return AddVersion(new File { Id = mNextId++, MasterId = aMasterId, FolderId = lLatest.FolderId, Name = lLatest.Name }, aContent, aRevisionLabel, aStateName);
        }

        private File AddVersion(File aFile, byte[] aContent, string aRevisionLabel, string aStateName)
        {
            aFile.CreateDate = DateTime.Now;
            aFile.RevisionLabel = aRevisionLabel;
            aFile.FileLfCyc = new FileLfCyc { LfCycStateName = aStateName };
            mFiles.Add(aFile);
            mContents[aFile.Id] = aContent;
            return aFile;
        }

        /// <summary>
        /// the content of a file version, or null for a version the vault doesn't hold
        /// </summary>
        internal byte[] GetContent(long aFileId)
        {
            byte[] lContent;
            return mContents.TryGetValue(aFileId, out lContent) ? lContent : null;
        }

        /// <summary>
        /// the folder's path below the root, e.g. "Designs/A" for "$/Designs/A"
        /// </summary>
        internal string GetRelativePath(long aFolderId)
        {
            Folder lFolder = mFolders.First(f => f.Id == aFolderId);
            return lFolder.ParentId == 0 ? string.Empty : (GetRelativePath(lFolder.ParentId) + "/" + lFolder.Name).TrimStart('/');
        }
    }
}

namespace Autodesk.Connectivity.WebServicesTools
{
    using Autodesk.Connectivity.WebServices;

    public class WebServiceManager
    {
        public WebServiceManager()
        {
            DocumentService = new DocumentService();
        }

        public DocumentService DocumentService { get; private set; }
    }
}
