/*
 * Sets up a fresh in-memory vault with $/Designs and a temp working folder holding a Designs
 * folder, connected as user 1. A file added to the vault and a local copy written here therefore
 * meet at the same path. Dispose deletes the working folder with everything under it.
 */
using System;
using System.IO;
using System.Text;
using Autodesk.Connectivity.WebServices;
using Autodesk.Connectivity.WebServicesTools;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;
using File = Autodesk.Connectivity.WebServices.File;

namespace VaultProvider.Tests
{
    /// <summary>
    /// a stand-in vault with the folder "$/Designs", and a temp working folder holding "Designs"
    /// </summary>
    internal sealed class TestVault : IDisposable
    {
        internal const long UserId = 1;
        internal readonly WebServiceManager Manager = new WebServiceManager();
        /// <summary>
        /// A new GUID per instance keeps tests from sharing a working folder.
        /// </summary>
        internal readonly string WorkingFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        internal readonly Connection Connection;
        internal readonly Folder Designs;

        internal TestVault()
        {
            Directory.CreateDirectory(Path.Combine(WorkingFolder, "Designs"));
            Designs = Manager.DocumentService.AddFolder(Manager.DocumentService.GetFolderRoot().Id, "Designs");
            Connection = new Connection(Manager, UserId, WorkingFolder);
        }

        /// <summary>
        /// Files always go into $/Designs, whose local counterpart is where WriteLocal writes.
        /// </summary>
        internal File AddFile(string aName, string aContent, string aLabel = "A", string aState = "Work")
        {
            return Manager.DocumentService.AddFile(Designs.Id, aName, Encoding.UTF8.GetBytes(aContent), aLabel, aState);
        }

        /// <summary>
        /// writes a local copy below the working folder's "Designs" and gives its path
        /// </summary>
        internal string WriteLocal(string aName, string aContent)
        {
            string lPath = Path.Combine(WorkingFolder, "Designs", aName);
            // Overwrites any earlier copy, as tests do when they swap one local version for
            // another.
            System.IO.File.WriteAllText(lPath, aContent);
            return lPath;
        }

        public void Dispose()
        {
            Directory.Delete(WorkingFolder, true);
        }
    }
}
