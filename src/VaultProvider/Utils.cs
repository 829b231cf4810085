/*
 * Static helpers for a Vault client that work between a local working folder and the Vault server.
 * Local paths and Vault folder paths are converted in both directions, using the server's root
 * folder name and the CheckEndingPath/RemoveEndingPath trailing-backslash helpers. Other helpers
 * scan a disk tree against a file manifest to total file sizes and collect shell icons, and
 * download files to the temp folder to render a preview bitmap before deleting them again. The
 * rest read revisions and lifecycle states from the server, flip read-only attributes and shorten
 * long labels. Two static fields cache the root folder name and the root Folder on their first
 * successful read and reuse them for the life of the process.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Resources;
using System.Windows.Forms;
using Autodesk.Connectivity.WebServices;
using Autodesk.Connectivity.WebServicesTools;
using Autodesk.DataManagement.Client.Framework;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Properties;
using Autodesk.DataManagement.Client.Framework.Vault.Results;
using Autodesk.DataManagement.Client.Framework.Vault.Settings;
using Autodesk.Mflo;
using VDF=Autodesk.DataManagement.Client.Framework;
using File = Autodesk.Connectivity.WebServices.File;
using Folder = Autodesk.Connectivity.WebServices.Folder;

namespace VaultProvider
{
    /// <summary>
    /// helper class for our Vault API calls 
    /// </summary>
    public sealed class Utils
    {
        #region enums

        /// <summary>
        /// Members take consecutive values 0 to 3, so each can serve directly as an index into an
        /// image list.
        /// </summary>
        internal enum OpenDlgIcons : int
        {
            FolderClose = 0,
            FolderOpened,
            Synergy,
            Adviser
        }

        #endregion // enums

        /// <summary>
        /// max size of files for preview
        /// </summary>
        public const int MaxFileSize = 33554432;

        /// <summary>
        /// Cached Vault root folder name. Only GetFolderRootName sets it, on the first call that
        /// finds it null or empty, and nothing in this class resets it.
        /// </summary>
        private static string mFolderRootName;

        /// <summary>
        /// Length threshold for ReduceLabel: only inputs longer than 80 characters are shortened.
        /// </summary>
        private const int MaxChars = 80;

        /// <summary>
        /// Cached root Folder. GetRootFolder sets it once, while a connected Connection is
        /// available, and returns it on every later call.
        /// </summary>
        private static Folder gRootFolder;

        #region ctor

        /// <summary>
        /// A private constructor means no instances can be made; every member is static.
        /// </summary>
        private Utils()
        {
        }

        #endregion // ctor

        /// <summary>
        /// get the existing files count from the selected path for our vault
        /// </summary>
        /// <param name="aSmallImageList">image list with extensions supported by windows</param>
        /// <param name="aMergeImageList">merge image list, in our case the default folder and synergy icons</param>
        /// <param name="aStartPath">folder where to start searching for files</param>
        /// <param name="aExtension">file pattern</param>
        /// <param name="aManifest">manifest file to have entries for vault added</param>
        /// <returns>total size of files</returns>
        internal static ulong GetExistingFileCountAndShellIcons(ref ImageList aSmallImageList,
                                                                ImageList aMergeImageList,
                                                                string aStartPath,
                                                                string aExtension,
                                                                IFileManifest aManifest)
        {
            // Despite the method name, the value returned is the summed byte length of the files
            // that pass the filter, not a count of them.
            ulong lTotalFileSize = 0;

            // The list is rebuilt from scratch on each call. The first two merge images go in at
            // indices 0 and 1, ahead of any extension-keyed icons, so aMergeImageList must hold at
            // least two images.
            aSmallImageList.Images.Clear();
            if (aMergeImageList != null)
            {
                aSmallImageList.Images.AddRange(new Image[] {aMergeImageList.Images[0], aMergeImageList.Images[1]});
            }

            // GetFiles with AllDirectories searches every subfolder. A missing start path makes it
            // throw, and nothing in this method catches that.
            DirectoryInfo lDirInfo = new DirectoryInfo(aStartPath);
            
            Object thisLock = new Object();
            
            FileInfo[] lFilesList = lDirInfo.GetFiles(aExtension, SearchOption.AllDirectories);
            if (lFilesList != null && lFilesList.Length > 0)
            {
                foreach (var lFile in lFilesList)
                {
                    lock (thisLock)
                    {
                        // These are substring tests on the full path, so a folder such as
                        // "C:\Work\old.lck\" excludes every file under it. ContainsAndExists is
                        // the only point where this method differs in what it counts from
                        // GetFileCountAndShellIcons, which calls Contains.
                        if (!lFile.FullName.Contains(".lck") && !lFile.FullName.Contains(".lci")
                                && !lFile.FullName.Contains(".mfl") && aManifest.ContainsAndExists(lFile.FullName))
                        {
                            // Only one icon is stored per extension, keyed by the extension with
                            // its dot (such as ".prj"); the first matching file supplies it.
                            if (!aSmallImageList.Images.Keys.Contains(lFile.Extension))
                            {
                                Icon lFileIcon = null;
                                // An icon is added only when the reader reports success and also
                                // hands back a non-null icon. Otherwise the extension gets no
                                // entry, and a later file with the same extension tries again.
                                if (IconReader.GetFileIcon(lFile.FullName, IconReader.IconSize.Small, ref lFileIcon))
                                {
                                    if (lFileIcon != null)
                                    {
                                        aSmallImageList.Images.Add(lFile.Extension, lFileIcon);
                                    }
                                    lFileIcon = null;
                                }
                            }

                            // The size is counted whether or not an icon was found. The ulong
                            // total keeps large trees from overflowing.
                            lTotalFileSize += (ulong)lFile.Length;
                        }
                    }
                }
                lFilesList = null;
            }
            
            return lTotalFileSize;
        }

        /// <summary>
        /// get the existing files count from the selected path for our vault
        /// </summary>
        /// <param name="aSmallImageList">image list with extensions supported by windows</param>
        /// <param name="aMergeImageList">merge image list, in our case the default folder and synergy icons</param>
        /// <param name="aStartPath">folder where to start searching for files</param>
        /// <param name="aExtension">file pattern</param>
        /// <param name="aManifest">manifest file to have entries for vault added</param>
        /// <returns>total size of files</returns>
        internal static ulong GetFileCountAndShellIcons(ref ImageList aSmallImageList,
                                                        ImageList aMergeImageList,
                                                        string aStartPath,
                                                        string aExtension,
                                                        IFileManifest aManifest)
        {
            // Works like GetExistingFileCountAndShellIcons, but here a file only has to be listed
            // in the manifest (Contains), and entries are null-checked first.
            ulong lTotalFileSize = 0;

            aSmallImageList.Images.Clear();
            if (aMergeImageList != null)
            {
                aSmallImageList.Images.AddRange(new Image[] {aMergeImageList.Images[0], aMergeImageList.Images[1]});
            }

            DirectoryInfo lDirInfo = new DirectoryInfo(aStartPath);
            
            Object thisLock = new Object();

            FileInfo[] lFilesList = lDirInfo.GetFiles(aExtension, SearchOption.AllDirectories);
            if (lFilesList != null && lFilesList.Length > 0)
            {
                foreach (var lFile in lFilesList)
                {
                    lock (thisLock)
                    {
                        if (lFile != null)
                        {
                            // The same ".lck", ".lci" and ".mfl" substring exclusion applies as in
                            // the other scan, anywhere in the full path.
                            if (!lFile.FullName.Contains(".lck") && !lFile.FullName.Contains(".lci") 
                                && !lFile.FullName.Contains(".mfl") && aManifest.Contains(lFile.FullName))
                            {
                                if (!aSmallImageList.Images.Keys.Contains(lFile.Extension))
                                {
                                    Icon lFileIcon = null;
                                    if (IconReader.GetFileIcon(lFile.FullName, IconReader.IconSize.Small, ref lFileIcon))
                                    {
                                        if (lFileIcon != null)
                                        {
                                            aSmallImageList.Images.Add(lFile.Extension, lFileIcon);
                                        }
                                        lFileIcon = null;
                                    }
                                }

                                // Example: a.prj of 1,000 bytes and b.slp of 500 bytes, both in
                                // the manifest, give 1,500.
                                lTotalFileSize += (ulong)lFile.Length;
                            }
                        }
                    }
                }
                lFilesList = null;
            }
            
            return lTotalFileSize;
        }

        internal static string GetFolderRootName(WebServiceManager aServiceManager)
        {
            // Only the first call with no cached name asks the server. After that the cached name
            // is returned, and the aServiceManager argument is not used.
            if (string.IsNullOrEmpty(mFolderRootName)) 
                mFolderRootName = aServiceManager.DocumentService.GetFolderRoot().Name;

            return mFolderRootName;
        }

        /// <summary>
        /// extract disk path from vault folder path
        /// </summary>
        /// <param name="aVaultFolder">vault/folder/my_folder</param>
        /// <param name="aWorkingFolder">working folder</param>
        /// <returns>working_folder\folder\my_folder </returns>
        [System.CLSCompliant(false)]
        public static string ExtractDiskPath(WebServiceManager aServiceManager, 
                                      string aVaultFolder, 
                                      string aWorkingFolder, 
                                      Autodesk.DataManagement.Client.Framework.Services.IExceptionParserService aExceptionService,
                                      string aApplicationName)
        {
            // Returns an empty string when any step throws, after the error has been passed to
            // ErrorHandler.
            string lDiskPath = string.Empty;
            // Example with root name "$": "$/Designs/Pump" loses its first character to give
            // "/Designs/Pump", then becomes "\Designs\Pump". Working folder "C:\Work\" is trimmed
            // to "C:\Work", and the two join to form "C:\Work\Designs\Pump". A Vault path shorter
            // than the root name makes Substring throw, so the result is empty.
            try
            {
                //remove $
                lDiskPath = aVaultFolder.Substring(GetFolderRootName(aServiceManager).Length);
                
                //swap slashes
                lDiskPath = lDiskPath.Replace('/', '\\');

                lDiskPath = RemoveEndingPath(aWorkingFolder) + lDiskPath;
            }
            catch (Exception ex)
            {
                ErrorHandler.HandleError(aApplicationName, aExceptionService, ex);
            }

            return lDiskPath;
        }

        /// <summary>
        /// extracts the Vault folder from full windows path
        /// </summary>
        /// <param name="aPath">full windows path</param>
        /// <param name="aWorkingFolder">our working folder</param>
        [System.CLSCompliant(false)]
        public static string ExtractVaultPath(WebServiceManager aServiceManager,
                                       String aPath, 
                                       String aWorkingFolder, 
                                       Autodesk.DataManagement.Client.Framework.Services.IExceptionParserService aExceptionService,
                                       string aApplicationName)
        {
            // The result stays empty when aPath does not contain the working folder or when the
            // conversion throws.
            string lVaultPath = string.Empty;

            // Both sides get a trailing backslash so that "C:\Work" and "C:\Work\" compare alike.
            // This also means "C:\Workshop" does not match the working folder "C:\Work".
            string lCompareTo = CheckEndingPath(aWorkingFolder);
            aPath = CheckEndingPath(aPath);
            
            // Contains is a substring match, while the Substring below cuts by the working
            // folder's length from the start of aPath.
            if (aPath.Contains(lCompareTo) || aPath.Equals(lCompareTo))
            {
                try
                {
                    // The trailing backslash is removed again before cutting, so the part that
                    // remains begins with a separator.
                    lCompareTo = RemoveEndingPath(lCompareTo);
                    aPath = RemoveEndingPath(aPath);

                    // Guards Substring: the working folder part cannot be longer than the path it
                    // is cut from.
                    if (aPath.Length >= lCompareTo.Length)
                    {
                        // Example: working folder "C:\Work" and path "C:\Work\Designs\Pump" leave
                        // "\Designs\Pump". That becomes "/Designs/Pump" and, with root name "$",
                        // "$/Designs/Pump". If the path equals the working folder, the remainder
                        // is empty and the result is "$/".
                        lVaultPath = aPath.Substring(lCompareTo.Length);
                        lVaultPath = lVaultPath.Replace('\\', '/');

                        //add our root file path
                        if (!lVaultPath.StartsWith("/", StringComparison.CurrentCulture))
                        {
                            lVaultPath = "/" + lVaultPath;
                        }
                        lVaultPath = GetFolderRootName(aServiceManager) + lVaultPath;
                    }
                }
                catch (Exception ex)
                {
                    ErrorHandler.HandleError(aApplicationName, aExceptionService, ex);
                }
            }

            return lVaultPath;
        }

        /// <summary>
        /// Queues every non-null, named file for download into the system temp folder under its own
        /// name, sends them all in one AcquireFiles request, and returns the temp paths it queued.
        /// The returned list does not depend on whether each download succeeded; per-file results
        /// only go to debug output.
        /// </summary>
        private static string[] ExtractToTmp(Connection aConnection, File[] aProjectFileList)
        {
            List<string> lTmpFiles = new List<string>();

            String lFileName = String.Empty;
            AcquireFilesSettings lAcquireSettings = new AcquireFilesSettings(aConnection, false);
            // ForceOverwriteAll lets the download replace any copy still sitting at the temp path.
            lAcquireSettings.OptionsResolution.OverwriteOption = AcquireFilesSettings.AcquireFileResolutionOptions.OverwriteOptions.ForceOverwriteAll;
            foreach (File lFile in aProjectFileList)
            {
                if (lFile != null && !string.IsNullOrEmpty(lFile.Name))
                {
                    lFileName = System.IO.Path.GetTempPath() + lFile.Name;
                    // A stale temp copy is deleted first, with its read-only flag cleared so
                    // Delete is not refused. A failed delete is only logged, and the download
                    // still goes ahead.
                    if (System.IO.File.Exists(lFileName))
                    {
                        try
                        {
                            System.IO.File.SetAttributes(lFileName, System.IO.FileAttributes.Normal);
                            System.IO.File.Delete(lFileName);
                        }
                        catch (Exception ex)
                        {
                            Debug.WriteLine("cannot delete file: " + lFileName);
                        }
                    }
                    lAcquireSettings.AddFileToAcquire(new FileIteration(aConnection, lFile),
                        AcquireFilesSettings.AcquisitionOption.Download,
						new Autodesk.DataManagement.Client.Framework.Currency.FilePathAbsolute(lFileName));
                    // The path is recorded at queue time so that RemoveExtractedToTmp can delete
                    // it later, including when the download failed.
                    lTmpFiles.Add(lFileName);
                }
            }

            // One call downloads the whole batch built up in the loop above.
            AcquireFilesResults lResults = aConnection.FileManager.AcquireFiles(lAcquireSettings);
            if (lResults != null)
            {
                foreach (FileAcquisitionResult lResult in lResults.FileResults)
                {
                    Debug.WriteLine(lResult.Status.ToString());
                }
            }
            lAcquireSettings = null;
            
            return lTmpFiles.ToArray();
        }

        /// <summary>
        /// Downloads the files to temp, renders a preview sized to the PictureBox from the temp
        /// copy named aProject, and then deletes the temp copies. Nothing happens when no file was
        /// queued. When rendering returns no bitmap handle, the PictureBox keeps its current image.
        /// </summary>
        internal static void GetPreviewImage(Connection aConnection, File[] aProjectFileList, string aProject, ref PictureBox aImage)
        {
            string[] lTmpFiles = ExtractToTmp(aConnection, aProjectFileList);

            //Generate preview image from prj/slp
            if (lTmpFiles.Length > 0)
            {
                // The path is built the same way ExtractToTmp builds it, so aProject must be the
                // name of one of the downloaded files.
                IntPtr hBitmap = VaultImageProvider.GetPreviewImage(System.IO.Path.GetTempPath() + aProject, aImage.Width, aImage.Height);
                if (hBitmap != IntPtr.Zero)
                {
                    //use this code sample to get a clone to the image otherwise we'll get a memory problem when deleting the object
                    Image lHbitmapImage = Image.FromHbitmap(hBitmap);
                    // The new Bitmap copies the pixels. That lets the temporary wrapper be
                    // disposed and the GDI handle be freed with DeleteObject, while the PictureBox
                    // keeps its own copy.
                    Bitmap lBitmap = new Bitmap(lHbitmapImage, lHbitmapImage.Width, lHbitmapImage.Height);
                    lHbitmapImage.Dispose();
                    if (lBitmap != null)
                    {
                        NativeMethods.DeleteObject(hBitmap);

                        aImage.Image = lBitmap; // create the image from HBitmap;
                    }
                }

                //clean up extracted tmp files
                RemoveExtractedToTmp(lTmpFiles);
                
                lTmpFiles = null;
            }
        }

        /// <summary>
        /// Deletes each given file that still exists, clearing read-only first. A failure is
        /// written to debug output and the loop moves on to the next file.
        /// </summary>
        private static void RemoveExtractedToTmp(string[] aTmpFiles)
        {
            foreach (var lFileName in aTmpFiles)
            {
                if (System.IO.File.Exists(lFileName))
                {
                    try
                    {
                        System.IO.File.SetAttributes(lFileName, System.IO.FileAttributes.Normal);
                        System.IO.File.Delete(lFileName);
                    }
                    catch (Exception ex)
                    {
                        Debug.WriteLine("cannot delete file: " + lFileName);
                    }
                }
            }
        }

        /// <summary>
        /// checks for existing folders in the given selectedPath
        /// </summary>
        /// <param name="aSelectedPath">the path to check; it is left to the caller to verify that this is correct path</param>
        /// <param name="aComparePath">folder name to check for</param>
        /// <returns>found folder's id or -1 if folder not found</returns>
        internal static long FolderExistsAlready(WebServiceManager aServiceManager, string aSelectedPath, string aComparePath, 
            Autodesk.DataManagement.Client.Framework.Services.IExceptionParserService aExceptionService, string aApplicationName)
        {
            // -1 is the "not found" value. It is also returned when the folder lookup throws,
            // after ErrorHandler has been given the exception.
            long lFoundId = -1;

            try
            {
                Folder lFolder = aServiceManager.DocumentService.GetFolderByPath(aSelectedPath);
                // Only a folder with a positive Id is searched. Otherwise the result stays -1.
                if (lFolder != null && lFolder.Id > 0)
                {
                    // The false argument asks for direct children only, so a match deeper in the
                    // tree is not found.
                    Folder[] lSubFolders = aServiceManager.DocumentService.GetFoldersByParentId(lFolder.Id, false);
                    if (lSubFolders != null)
                    {
                        foreach (Folder lSubFolder in lSubFolders)
                        {
                            // The name must match exactly, including letter case, under
                            // current-culture comparison. The first matching child's Id wins.
                            if (string.Compare(lSubFolder.Name, aComparePath, StringComparison.CurrentCulture) == 0)
                            {
                                lFoundId = lSubFolder.Id;
                                break;
                            }
                        }
                    }
                    lSubFolders = null;
                }
                lFolder = null;
            }
            catch (Exception ex)
            {
                ErrorHandler.HandleError(aApplicationName, aExceptionService, ex);
            }

            return lFoundId;
        }

        /// <summary>
        /// after doing a checkin, we need to set local file attributes to readonly.
        /// </summary>
        /// <param name="aFile">vault file</param>
        /// <param name="aFilePath">local path to file</param>
        internal static void UpdateLocalFileAttributesReadOnly(File aFile, String aFilePath)
        {
            // Runs only for a non-null Vault file and a non-empty path, and otherwise writes a
            // trace line. Exceptions are traced, not thrown.
            if (aFile != null && !String.IsNullOrEmpty(aFilePath))
            {
                try
                {
                    FileInfo lFileInfo = new FileInfo(aFilePath);
                    if (lFileInfo.Exists)
                    {
                        // Both steps apply only to a writable file: the creation time is set to
                        // the Vault CreateDate before the read-only bit is added. A file that is
                        // already read-only keeps its timestamp.
                        if (!lFileInfo.IsReadOnly)
                        {
                            lFileInfo.CreationTime = aFile.CreateDate;
                            lFileInfo.Attributes |= FileAttributes.ReadOnly;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Trace.WriteLine("UpdateLocalFileAttributesReadOnly() " + ex.Message);
                }
            }
            else
            {
                Trace.WriteLine("UpdateLocalFileAttributesReadOnly() null argument");
            }

        }

        /// <summary>
        /// when doing a checkout, the file's attribute becomes readonly and the user is not able to edit the file, so we need to do
        /// a small workaround here to set attributes to writable
        /// </summary>
        /// <param name="aFilePath">filename with full path</param>
        internal static void UpdateLocalFileAttributesWritable(String aFilePath)
        {
            // An empty or null path only produces a trace line, and an I/O exception is traced
            // rather than thrown.
            if (!String.IsNullOrEmpty(aFilePath))
            {
                try
                {
                    FileInfo lFileInfo = new FileInfo(aFilePath);
                    if (lFileInfo.Exists)
                    {
                        if (lFileInfo.IsReadOnly)
                        {
                            // Clears only the read-only bit; every other attribute on the file is
                            // kept.
                            lFileInfo.Attributes &= ~FileAttributes.ReadOnly;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Trace.WriteLine("UpdateLocalFileAttributesWritable()" + ex.Message);
                }
            }
            else
            {
                Trace.WriteLine("UpdateLocalFileAttributesWritable() null argument");
            }
        }

        /// <summary>
        /// aResourceId is used directly as the format string: {0} is the percentage, {1} the
        /// one-based position and {2} the total. Example: "{0}% - {1} of {2}" with 50, index 4 and
        /// count 10 gives "50% - 5 of 10". A malformed format string throws here.
        /// </summary>
        internal static string GetProgressBarInfo(string aResourceId, int aCount, int aPercentDone, int aIndex)
        {
            string lProgressText = string.Empty;
            if (!string.IsNullOrEmpty(aResourceId))
            {
                lProgressText = string.Format(aResourceId, aPercentDone, aIndex + 1, aCount);
            }

            return lProgressText;
        }

        internal static File GetRevision(WebServiceManager aServiceManager, long aId, string aRevision)
        {
            File lProjectFile = null;
            // All historical versions of the file are fetched. Unlike GetAllRevisions, this method
            // has no try block, so a server error reaches the caller.
            FileArray[] lMaster = aServiceManager.DocumentService.GetFilesByHistoryType(new long[] {aId}, FileHistoryTypeOptions.All);
            if (lMaster != null)
            {
                foreach (FileArray lMasterFileList in lMaster)
                {
                    if (lMasterFileList.Files != null)
                    {
                        foreach (File lFile in lMasterFileList.Files)
                        {
                            FileRevisionInfo lRevision = new FileRevisionInfo(lFile);
                            // Returns the first version whose revision label equals aRevision
                            // exactly (ordinal, case-sensitive). Versions with a null revision or
                            // an empty label are skipped. The result is null when nothing matches.
                            if (!lRevision.IsNullRevision && !string.IsNullOrEmpty(lRevision.RevisionLabel) &&
                                lRevision.RevisionLabel.Equals(aRevision))
                            {
                                lProjectFile = lFile;
                                break;
                            }
                        }
                    }
                    // The inner break leaves only the file loop, so this check also ends the scan
                    // of the outer arrays.
                    if (lProjectFile != null) //exit the loop as well
                        break;
                }
            }
            lMaster = null;

            return lProjectFile;
        }

        internal static IDictionary<String,String> GetAllRevisions(WebServiceManager aServiceManager, long aId)
        {
            // Maps each revision label to the lifecycle state name of the first version seen with
            // that label. Later versions that share the label are ignored.
            IDictionary<String, String> lRevList = new Dictionary<string, string>();
            try
            {
                FileArray[] lMaster = aServiceManager.DocumentService.GetFilesByHistoryType(new long[] { aId },
                                                                                            FileHistoryTypeOptions.All);
                if (lMaster != null)
                {
                    foreach (FileArray lMasterFileList in lMaster)
                    {
                        if (lMasterFileList.Files != null)
                        {
                            foreach (File lFile in lMasterFileList.Files)
                            {
                                FileRevisionInfo lRevision = new FileRevisionInfo(lFile);
                                if (!lRevision.IsNullRevision && !string.IsNullOrEmpty(lRevision.RevisionLabel) &&
                                    !lRevList.Keys.Contains(lRevision.RevisionLabel))
                                {
                                    lRevList.Add(lRevision.RevisionLabel, lFile.FileLfCyc.LfCycStateName);
                                }
                                lRevision = null;
                            }
                        }
                    }
                }
                lMaster = null;
            }
            catch (Exception ex)
            {
                // An exception stops the scan, and the labels collected so far are still returned.
                Trace.WriteLine(ex.Message);
            }

            return lRevList;
        }

        internal static string GetFileRevisionInfo(WebServiceManager aServiceManager, long aMasterId)
        {
            string lRevisionLabel = string.Empty;
            try
            {
                // When several files come back, the last one with a non-empty revision label
                // decides the result. The result is empty when none has a label or the call
                // throws.
                File[] lFiles = aServiceManager.DocumentService.GetLatestFilesByMasterIds(new long[] { aMasterId });
                foreach(File lFile in lFiles)
                {
                    FileRevisionInfo lRevision = new FileRevisionInfo(lFile);
                    if (!lRevision.IsNullRevision && !string.IsNullOrEmpty(lRevision.RevisionLabel))
                    {
                        lRevisionLabel = lRevision.RevisionLabel;
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
            }

            return lRevisionLabel;
        }

        internal static string GetFileLifeCycleInfo(WebServiceManager aServiceManager, long aMasterId)
        {
            string lStateInfo = string.Empty;

            // A master id of zero or below skips the server call and returns an empty string.
            if (aMasterId > 0)
            {
                try
                {
                    File[] lFiles = aServiceManager.DocumentService.GetLatestFilesByMasterIds(new long[] {aMasterId});
                    foreach (File lFile in lFiles)
                    {
                        if (lFile != null && lFile.Id > 0)
                        {
                            FileLifecycleInfo info = new FileLifecycleInfo(lFile);
                            // As with the revision label, the last file with a non-empty state
                            // name wins.
                            if (!String.IsNullOrEmpty(info.StateName))
                            {
                                lStateInfo = info.StateName;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex.Message);
                }
            }

            return lStateInfo;
        }

        /// <summary>
        /// adding a "\" at the end of the input path if none exists
        /// </summary>
        internal static String CheckEndingPath(String aPath)
        {
            // "C:\Work" becomes "C:\Work\", and a path that already ends in a backslash is
            // returned unchanged. A null path throws NullReferenceException.
            String lPath = aPath;

            if (!lPath.EndsWith("\\", StringComparison.CurrentCulture))
            {
                lPath += "\\";
            }

            return lPath;
        }

        /// <summary>
        /// remove the "\" at the end of aPath
        /// </summary>
        internal static String RemoveEndingPath(String aPath)
        {
            // Null or empty input gives an empty string. A path with no trailing backslash is
            // returned unchanged.
            if (!String.IsNullOrEmpty(aPath))
            {
                String lPath = aPath;

                if (lPath.EndsWith("\\", StringComparison.CurrentCulture))
                {
                    // GetDirectoryName on a path ending in a backslash returns the path without
                    // it, e.g. "C:\Work\" becomes "C:\Work"; for a drive root such as "C:\" it
                    // returns null, so the backslash is cut off instead, giving "C:".
                    lPath = Path.GetDirectoryName(aPath) ?? aPath.Substring(0, aPath.Length - 1);
                }

                return lPath;
            }

            return String.Empty;
        }


        /// <summary>
        /// performs check against an input path to see if it exists
        /// </summary>
        /// <param name="aPath">input path</param>
        /// <returns>true if path does not contain any illegal chars and exists, false if not</returns>
        internal static Boolean IsValidPath(String aPath)
        {
            // Treated as valid: an existing directory whose path has no invalid path characters,
            // or any existing file. Anything else is invalid, including input that throws, such as
            // null.
            Boolean lBoValidPath = true;

            try
            {
                // The trailing backslash is added for the directory test only. The character check
                // and the file test still use the path as given.
                if (Directory.Exists(CheckEndingPath(aPath)))
                {
                    foreach (Char ch in Path.GetInvalidPathChars())
                    {
                        if (aPath.Contains(ch))
                        {
                            lBoValidPath = false;
                            break;
                        }
                    }
                }
                else if (System.IO.File.Exists(aPath))
                {
                    // An existing file is accepted without the invalid-character check.
                    lBoValidPath = true;
                }
                else
                {
                    lBoValidPath = false;
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
                lBoValidPath = false;
            }

            return lBoValidPath;
        }

        /// <summary>
        /// Lists manifest file paths relative to aStartPath, without duplicates, in manifest order.
        /// By default only files still on disk are included; with aAddDeletedFiles set, every
        /// matching manifest file is kept.
        /// </summary>
        internal static IList<string> GetPathsAndFiles(string aStartPath, IFileManifest aManifest, bool aAddDeletedFiles = false)
        {
            IList<string> lPathList = new List<string>();
            if (!string.IsNullOrEmpty(aStartPath))
            {
                try
                {
                    //filter out only the folders and files within the root folder directory
                    foreach (InternalFile internalFile in aManifest.InternalFileList)
                    {
                        // The start of the path is cut off by length alone, without checking that
                        // it actually equals aStartPath.
                        if (internalFile.Type == FileType.FILE && internalFile.GetFilePath().Length >= aStartPath.Length)
                        {
                            //remove rootFolder path
                           string lFilePath = internalFile.GetFilePath().Substring(aStartPath.Length);

                            if (!lPathList.Contains(lFilePath))
                            {
                                if (!aAddDeletedFiles)
                                {
                                    if (((internalFile.Type == FileType.FOLDER) && System.IO.Directory.Exists(aStartPath + lFilePath))
                                        || (internalFile.Type == FileType.FILE) && System.IO.File.Exists(aStartPath + lFilePath))
                                    {
                                        lPathList.Add(lFilePath);
                                    }
                                }
                                else if ((internalFile.Type == FileType.FOLDER) && System.IO.Directory.Exists(aStartPath + lFilePath)
                                    || (internalFile.Type == FileType.FILE))
                                {
                                    lPathList.Add(lFilePath);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // An exception ends the scan, and the paths gathered so far are returned.
                    Debug.WriteLine("Utils.GetPathsAndFiles error:" + ex.Message);
                }
            }

            return lPathList;
        }

        /// <summary>
        /// Like GetPathsAndFiles, but only manifest files with a positive FileId that exist on disk
        /// are listed. aIgnoreIds must be true for anything to be added; when it is false, the list
        /// comes back empty.
        /// </summary>
        internal static IList<string> GetExistingPathsAndFiles(string aStartPath, IFileManifest aManifest, bool aIgnoreIds = true)
        {
            IList<string> lPathList = new List<string>();
            if (!string.IsNullOrEmpty(aStartPath))
            {
                try
                {
                    //filter out only the folders and files within the root folder directory
                    foreach (InternalFile internalFile in aManifest.InternalFileList)
                    {
                        if ((internalFile.Type == FileType.FILE) && (internalFile.FileId > 0 && internalFile.GetFilePath().Length >= aStartPath.Length))
                        {
                            //remove root folder path
                           String lFilePath = internalFile.GetFilePath().Substring(aStartPath.Length);

                            if (!lPathList.Contains(lFilePath))
                            {
                                if ((((internalFile.Type == FileType.FOLDER) && System.IO.Directory.Exists(aStartPath + lFilePath)) ||
                                    (internalFile.Type == FileType.FILE) && System.IO.File.Exists(aStartPath + lFilePath)) && aIgnoreIds)
                                {
                                    lPathList.Add(lFilePath);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Debug.WriteLine("Utils.GetExistingPathsAndFiles error:" + ex.Message);
                }
            }

            return lPathList;
        }

        /// <summary>
        /// Linear search returning the first file with a matching Id, or null. A null array or a
        /// null element throws.
        /// </summary>
        internal static File GetFileById(long aId, File[] aFiles)
        {
            File lFile = null;

            foreach (File lFiles in aFiles)
            {
                if (aId == lFiles.Id)
                {
                    lFile = lFiles;
                    break;
                }
            }

            return lFile;
        }

        /// <summary>
        /// Shortens a long path label from the left. It finds the last separator within the first
        /// Length - MaxChars + 1 characters, drops everything before it and prefixes "...". The
        /// kept part begins with that separator.
        /// </summary>
        internal static String ReduceLabel(String aInput)
        {
            string lOutput = aInput;
            if (!String.IsNullOrEmpty(aInput) && aInput.Length > MaxChars)
            {
                int i = 0;
                int j = 0;
                // Example: a 100-character input scans indexes 0 to 20. With separators at 2, 11
                // and 20, j is 20, and the output is "..." plus the last 80 characters, 83 in all.
                // With no separator in range, j stays 0 and the whole input gets the "..." prefix.
                do
                {
                    if (aInput[i].Equals('\\') || aInput[i].Equals('/'))
                    {
                        j = i;
                    }
                    i++;
                }while (i <= (aInput.Length - MaxChars));

                lOutput = aInput.Remove(0, j);
                lOutput = "..." + lOutput;
            }
            return lOutput;
        }

        
		[System.CLSCompliant(false)]
        public static Folder GetRootFolder(Connection aConnection, Autodesk.DataManagement.Client.Framework.Services.IExceptionParserService aExceptionService)
        {
            // The root folder is fetched only while nothing is cached and the connection is live.
            // After that the cached folder is returned even when the connection is null or
            // disconnected. The result is null when nothing has been cached yet and no fetch was
            // possible.
            if (aConnection != null && aConnection.IsConnected && gRootFolder == null)
            {
                try
                {
                    gRootFolder = aConnection.WebServiceManager.DocumentService.GetFolderRoot();
                }
                catch (Exception ex)
                {
                    // Errors are reported with an empty application name, and the cache stays null
                    // so a later call can try again.
                    ErrorHandler.HandleError(string.Empty, aExceptionService, ex);
                }
            }

            return gRootFolder;
        }

        //Vault Help strings
        internal struct SynergyHelpIds
        {
            /// <summary>
            /// Consecutive help IDs from 7000 to 7006, one for each Vault dialog named in the
            /// constants.
            /// </summary>
            public const int ID_VAULT_LOGIN_DLG = 7000;
            public const int ID_VAULT_CHECKIN_DLG = 7001;
            public const int ID_VAULT_CHECKOUT_DLG = 7002;
            public const int ID_VAULT_SELECT_FOLDER_DLG = 7003;
            public const int ID_VAULT_OPEN_DLG = 7004;
            public const int ID_VAULT_UNDOCHECKOUT_DLG = 7005;
            public const int ID_VAULT_LOGOUT_DLG = 7006;
        }
    }
}
