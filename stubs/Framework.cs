// Stand-in for the vault server's client framework: a connection to the in-memory vault of
// WebServices.cs with a local working folder, file iterations, revision and lifecycle info, the
// vault status property, file downloads and the exception parser service.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Connectivity.WebServices;
using Autodesk.Connectivity.WebServicesTools;
using Autodesk.DataManagement.Client.Framework.Currency;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Properties;
using Autodesk.DataManagement.Client.Framework.Vault.Results;
using Autodesk.DataManagement.Client.Framework.Vault.Settings;
using File = Autodesk.Connectivity.WebServices.File;

namespace Autodesk.DataManagement.Client.Framework.Services
{
    public interface IExceptionParserService
    {
        string GetMessage(Exception aException);
    }

    /// <summary>
    /// the text for an exception: its message and those of its inner exceptions
    /// </summary>
    public class ExceptionParserService : IExceptionParserService
    {
        public string GetMessage(Exception aException)
        {
            List<string> lMessages = new List<string>();
            for (Exception lException = aException; lException != null; lException = lException.InnerException)
            {
                lMessages.Add(lException.Message);
            }

            return string.Join(Environment.NewLine, lMessages);
        }
    }
}

namespace Autodesk.DataManagement.Client.Framework.Currency
{
    public class FilePathAbsolute
    {
        public FilePathAbsolute(string aPath)
        {
            FullPath = aPath;
        }

        public string FullPath { get; private set; }
    }
}

namespace Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections
{
    using Autodesk.DataManagement.Client.Framework.Vault.Services;

    public class Connection
    {
        public Connection(WebServiceManager aWebServiceManager, long aUserId, string aWorkingFolder)
        {
            WebServiceManager = aWebServiceManager;
            UserID = aUserId;
            WorkingFolder = aWorkingFolder;
            PropertyManager = new PropertyManager(this);
            FileManager = new FileManager(this);
        }

        public bool IsConnected { get { return WebServiceManager != null; } }
        public long UserID { get; private set; }
        public WebServiceManager WebServiceManager { get; private set; }
        public PropertyManager PropertyManager { get; private set; }
        public FileManager FileManager { get; private set; }
        internal string WorkingFolder { get; private set; }

        /// <summary>
        /// the local copy of a vault file: its folder path below "$" in the working folder
        /// </summary>
        internal string GetLocalPath(File aFile)
        {
            string lFolder = WebServiceManager.DocumentService.GetRelativePath(aFile.FolderId).Replace('/', Path.DirectorySeparatorChar);
            return Path.Combine(WorkingFolder, lFolder, aFile.Name);
        }
    }
}

namespace Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities
{
    public interface IEntity
    {
    }

    public class FileIteration : IEntity
    {
        public FileIteration(Connection aConnection, File aFile)
        {
            Connection = aConnection;
            File = aFile;
        }

        internal Connection Connection { get; private set; }
        internal File File { get; private set; }

        /// <summary>
        /// true when the file has a later version
        /// </summary>
        public bool IsOutOfDate
        {
            get { return Connection.WebServiceManager.DocumentService.GetLatestFilesByMasterIds(new long[] { File.MasterId })[0].Id != File.Id; }
        }
    }

    public class FileRevisionInfo
    {
        public FileRevisionInfo(File aFile)
        {
            RevisionLabel = aFile.RevisionLabel;
        }

        public string RevisionLabel { get; private set; }
        public bool IsNullRevision { get { return string.IsNullOrEmpty(RevisionLabel); } }
    }

    public class FileLifecycleInfo
    {
        public FileLifecycleInfo(File aFile)
        {
            StateName = aFile.FileLfCyc == null ? null : aFile.FileLfCyc.LfCycStateName;
        }

        public string StateName { get; private set; }
    }
}

namespace Autodesk.DataManagement.Client.Framework.Vault.Currency.Properties
{
    public class PropertyDefinition
    {
    }

    public class EntityStatus
    {
        public enum RevisionStateEnum
        {
            Created
        }

        public enum VersionStateEnum
        {
            Unknown,
            NonexistentLocalVersion,
            Latest,
            OlderVersion,
            NewerVersion,
            Error
        }

        public RevisionStateEnum RevisionState { get; set; }
        public VersionStateEnum VersionState { get; set; }
    }

    public class EntityStatusImageInfo
    {
        public EntityStatus Status { get; set; }
    }
}

namespace Autodesk.DataManagement.Client.Framework.Vault.Services
{
    public class PropertyManager
    {
        private const string VaultStatus = "File!VaultStatus";
        private readonly Connection mConnection;

        internal PropertyManager(Connection aConnection)
        {
            mConnection = aConnection;
        }

        /// <summary>
        /// a definition for "File!VaultStatus"; null for a name it does not know
        /// </summary>
        public PropertyDefinition GetPropertyDefinitionBySystemName(string aSystemName)
        {
            // Only the vault status name is known here, whereas the real property manager also
            // resolves the definitions of the vault's other system properties.
            return aSystemName == VaultStatus ? new PropertyDefinition() : null;
        }

        /// <summary>
        /// the vault status of a file: its local copy compared with the versions the vault holds
        /// </summary>
        public object GetPropertyValue(IEntity aEntity, PropertyDefinition aDefinition, object aContext)
        {
            // The definition and the context are both ignored, so any definition gives the vault
            // status. That status is worked out by comparing the local copy's bytes with each
            // stored version, taking the newest match.
            File lFile = ((FileIteration)aEntity).File;
            DocumentService lService = mConnection.WebServiceManager.DocumentService;
            string lLocalPath = mConnection.GetLocalPath(lFile);
            File[] lVersions = lService.GetFilesByHistoryType(new long[] { lFile.MasterId }, FileHistoryTypeOptions.All)[0].Files;

            EntityStatus.VersionStateEnum lState;
            if (lService.GetContent(lFile.Id) == null)
            {
                lState = EntityStatus.VersionStateEnum.Unknown;
            }
            else if (!System.IO.File.Exists(lLocalPath))
            {
                lState = EntityStatus.VersionStateEnum.NonexistentLocalVersion;
            }
            else
            {
                byte[] lLocal = System.IO.File.ReadAllBytes(lLocalPath);
                int lIndex = Array.FindLastIndex(lVersions, v => lService.GetContent(v.Id).SequenceEqual(lLocal));
                lState = lIndex < 0 ? EntityStatus.VersionStateEnum.NewerVersion
                    : lIndex == lVersions.Length - 1 ? EntityStatus.VersionStateEnum.Latest
                    : EntityStatus.VersionStateEnum.OlderVersion;
            }

            return new EntityStatusImageInfo { Status = new EntityStatus { VersionState = lState } };
        }
    }

    public class FileManager
    {
        private readonly Connection mConnection;

        internal FileManager(Connection aConnection)
        {
            mConnection = aConnection;
        }

        /// <summary>
        /// writes each file added (all are downloads) to its path, overwriting as the settings say
        /// </summary>
        public AcquireFilesResults AcquireFiles(AcquireFilesSettings aSettings)
        {
            List<FileAcquisitionResult> lResults = new List<FileAcquisitionResult>();
            foreach (AcquireFilesSettings.FileToAcquire lEntry in aSettings.Files)
            {
                string lPath = lEntry.Path.FullPath;
                bool lWrite = !System.IO.File.Exists(lPath) ||
                    aSettings.OptionsResolution.OverwriteOption == AcquireFilesSettings.AcquireFileResolutionOptions.OverwriteOptions.ForceOverwriteAll;
                if (lWrite)
                {
                    System.IO.File.WriteAllBytes(lPath, mConnection.WebServiceManager.DocumentService.GetContent(lEntry.File.File.Id));
                }
                lResults.Add(new FileAcquisitionResult { Status = lWrite ? FileAcquisitionResult.AcquisitionStatus.Success : FileAcquisitionResult.AcquisitionStatus.Skipped });
            }

            return new AcquireFilesResults { FileResults = lResults };
        }
    }
}

namespace Autodesk.DataManagement.Client.Framework.Vault.Settings
{
    public class AcquireFilesSettings
    {
        public enum AcquisitionOption
        {
            Download
        }

        public class AcquireFileResolutionOptions
        {
            public enum OverwriteOptions
            {
                NoOverwrite,
                ForceOverwriteAll
            }

            public OverwriteOptions OverwriteOption { get; set; }
        }

        internal class FileToAcquire
        {
            public FileIteration File;
            public FilePathAbsolute Path;
        }

        public AcquireFilesSettings(Connection aConnection, bool aDefaults)
        {
            OptionsResolution = new AcquireFileResolutionOptions();
            Files = new List<FileToAcquire>();
        }

        public AcquireFileResolutionOptions OptionsResolution { get; private set; }
        internal List<FileToAcquire> Files { get; private set; }

        /// <summary>
        /// The acquisition option is ignored and each entry is later written as a plain download,
        /// whereas the real framework also acts on other options such as checkout.
        /// </summary>
        public void AddFileToAcquire(FileIteration aFile, AcquisitionOption aOption, FilePathAbsolute aPath)
        {
            Files.Add(new FileToAcquire { File = aFile, Path = aPath });
        }
    }
}

namespace Autodesk.DataManagement.Client.Framework.Vault.Results
{
    public class FileAcquisitionResult
    {
        public enum AcquisitionStatus
        {
            Success,
            Skipped
        }

        public AcquisitionStatus Status { get; set; }
    }

    public class AcquireFilesResults
    {
        public IEnumerable<FileAcquisitionResult> FileResults { get; set; }
    }
}
