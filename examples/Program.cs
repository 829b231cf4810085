/*
 * Fills the in-memory vault with $/Designs/A holding one released file, makes a matching Designs\A
 * folder under a temp working folder, and connects to the vault as user 1 with that folder. It
 * then prints the root folder's name, turns the working subfolder into a vault path and that path
 * back into a disk path, and runs a window that holds the banner.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Autodesk.Connectivity.WebServices;
using Autodesk.Connectivity.WebServicesTools;
using Autodesk.DataManagement.Client.Framework.Services;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;
using VaultProvider;

/// <summary>
/// the caller's part: fills the stand-in vault, maps a working subfolder to the vault and back,
/// and shows a window with the banner
/// </summary>
internal static class Program
{
    private const string ApplicationName = "VaultExample";

    /// <summary>
    /// Windows Forms needs the single-threaded apartment for the window shown at the end.
    /// </summary>
    [STAThread]
    private static void Main()
    {
        WebServiceManager lManager = new WebServiceManager();
        Folder lDesigns = lManager.DocumentService.AddFolder(lManager.DocumentService.GetFolderRoot().Id, "Designs");
        Folder lFolderA = lManager.DocumentService.AddFolder(lDesigns.Id, "A");
        lManager.DocumentService.AddFile(lFolderA.Id, "part.prj", new byte[] { 1, 2, 3 }, "A", "Released");

        string lWorkingFolder = Path.Combine(Path.GetTempPath(), ApplicationName);
        // CreateDirectory also makes the working folder itself as a parent of Designs\A.
        Directory.CreateDirectory(lWorkingFolder + "\\Designs\\A");
        Connection lConnection = new Connection(lManager, 1, lWorkingFolder);
        IExceptionParserService lExceptionService = new ExceptionParserService();

        Console.WriteLine("Root folder: " + Utils.GetRootFolder(lConnection, lExceptionService).Name);
        string lVaultPath = Utils.ExtractVaultPath(lManager, lWorkingFolder + "\\Designs\\A", lWorkingFolder, lExceptionService, ApplicationName);
        Console.WriteLine("Vault path: " + lVaultPath);
        Console.WriteLine("Disk path: " + Utils.ExtractDiskPath(lManager, lVaultPath, lWorkingFolder, lExceptionService, ApplicationName));

        Form lForm = new Form { Text = ApplicationName };
        lForm.Controls.Add(new BannerPanel { Dock = DockStyle.Top, Height = 60 });
        // Blocks until the window is closed.
        Application.Run(lForm);
    }
}
