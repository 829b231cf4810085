/*
 * Maps a Vault file's checkout state and local-copy version state to an icon index for a file
 * view. GetProjectIcon fills a FileDetailsMap through GetFileStatusDetails. That method copies the
 * checkout fields from the web-service File and gets the VaultStatus system property through
 * GetFileStatus. FileStatusIconChooser then picks a ViewIcons value. MatchesNoVaultVersion and
 * MatchesOlderVaultVersion reuse GetFileStatus to test one version state. The class keeps no
 * state, and its private constructor means only its static members are used.
 */
using System;
using System.Diagnostics;
using Connection = Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections.Connection;
using File = Autodesk.Connectivity.WebServices.File;
using FileStatus = Autodesk.Connectivity.WebServices.FileStatus;
using EntityStatus = Autodesk.DataManagement.Client.Framework.Vault.Currency.Properties.EntityStatus;
using EntityStatusImageInfo = Autodesk.DataManagement.Client.Framework.Vault.Currency.Properties.EntityStatusImageInfo;
using PropertyDefinition = Autodesk.DataManagement.Client.Framework.Vault.Currency.Properties.PropertyDefinition;
using IEntity = Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.IEntity;
using FileIteration = Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.FileIteration;
using System.Globalization;

internal sealed class StatusProvider
{
    /// <summary>
    /// The numeric values are the icon indices handed back to callers, so reordering the members
    /// changes every returned index; MaxIconIndex is a count sentinel (14), not an icon.
    /// </summary>
    internal enum ViewIcons
    {
        Available_LocalIsLatest,  //0 - latest version is used
        Available_LocalIsNewer, //1
        Available_LocalIsOlder, //2
        CheckedOutToMe_NoLocalCopy, //3
        CheckedOutToMe_LocalIsLatest, //4
        CheckedOutToMe_LocalIsNewer, //5
        CheckedOutToMe_LocalIsOlder, //6
        CheckedOutBySomeone_NoLocalCopy, //7
        CheckedOutBySomeone_LocalIsLatest, //8
        CheckedOutBySomeone_LocalIsNewer, //9
        CheckedOutBySomeone_LocalIsOlder, //10
        FileNotInVault, //11
        Available_FileNotOnDisk, //12
        Error, //13
        MaxIconIndex //14
    };

    /// <summary>
    /// A snapshot of one file's checkout and status data, written by GetFileStatusDetails and read
    /// by FileStatusIconChooser.
    /// </summary>
    internal struct FileDetailsMap
    {
        public Int64 SessionUserId;
        public Int64 FileCheckedOutUserId;
        public bool IsCheckedOut;
        public FileStatus Status;
        public EntityStatus.RevisionStateEnum RevisionState;
        public EntityStatus.VersionStateEnum VersionState;
        public string CheckedOutMachine;
        public bool IsOutOfDate;
    };

    private StatusProvider()
    {
    }

    /// <summary>
    /// Returns 14, the number of real icons, which suits sizing an image list indexed by
    /// GetProjectIcon results.
    /// </summary>
    internal static int MaxIconIndex()
    {
        return (int)ViewIcons.MaxIconIndex;
    }

    /// <summary>
    /// Returns false only when an exception is caught. It also returns true when the work is
    /// skipped (disconnected, null file or Id &lt;= 0), and then aIconInfo stays null and
    /// aOutOfDate stays true, so callers must test aIconInfo rather than the return value.
    /// </summary>
    private static bool GetFileStatus(Connection aConnection, File aFile, out bool aOutOfDate, ref EntityStatusImageInfo aIconInfo)
    {
        // The defaults are set before the try so that every exit path leaves both outputs
        // assigned.
        aIconInfo = null;
        aOutOfDate = true;
        try
        {
            if (aConnection != null && aConnection.IsConnected && aFile != null && aFile.Id > 0)
            {
                FileIteration fileIteration = new FileIteration(aConnection, aFile);
                aOutOfDate = fileIteration.IsOutOfDate;
                // If the property definition is missing, aIconInfo stays null while aOutOfDate has
                // already been taken from the iteration.
                PropertyDefinition vaultStatusDefinition = aConnection.PropertyManager.GetPropertyDefinitionBySystemName("File!VaultStatus");
                if (vaultStatusDefinition != null)
                {
                    // GetPropertyValue returns object; if the value is not an
                    // EntityStatusImageInfo the cast throws, aIconInfo stays null, and the catch
                    // returns false.
                    aIconInfo = (EntityStatusImageInfo)aConnection.PropertyManager.GetPropertyValue(fileIteration, vaultStatusDefinition, null);
                }
                fileIteration = null;
            }
        }
        catch (Exception e)
        {
            Trace.WriteLine(e.Message);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Returns false only when GetFileStatus reports an exception. An exception from this method's
    /// own reads, such as a null connection, is caught instead: the map gets Created/Error states
    /// and true is returned, so the chooser yields an error-style icon rather than the caller
    /// getting -1.
    /// </summary>
    private static bool GetFileStatusDetails(Connection aConnection, File aFile, ref FileDetailsMap aMap)
    {
        try
        {
            aMap.Status = aFile.FileStatus;
            aMap.IsCheckedOut = aFile.CheckedOut;
            aMap.FileCheckedOutUserId = aFile.CkOutUserId;
            aMap.SessionUserId = aConnection.UserID;
            aMap.CheckedOutMachine = aFile.CkOutMach;
            // IsOutOfDate is reset here and stays false when no status info comes back; in that
            // case RevisionState and VersionState keep whatever the map already held.
            aMap.IsOutOfDate = false;

            lock (new object())
            {
                bool outOfDate;
                EntityStatusImageInfo iconInfo = null;
                if (GetFileStatus(aConnection, aFile, out outOfDate, ref iconInfo))
                {
                    if (iconInfo != null)
                    {
                        aMap.RevisionState = iconInfo.Status.RevisionState;
                        aMap.VersionState = iconInfo.Status.VersionState;
                        aMap.IsOutOfDate = outOfDate;

                        iconInfo = null;
                    }
                }
                else
                {
                    return false;
                }
            }
        }
        catch (Exception ex)
        {
            //Do not fail on unavailable file, status may return an error
            Trace.WriteLine(ex.Message);
            // Example: with a null aConnection, reading UserID throws after the checkout fields
            // are copied, and a released file then maps to ViewIcons.Error (13).
            aMap.RevisionState = EntityStatus.RevisionStateEnum.Created;
            aMap.VersionState = EntityStatus.VersionStateEnum.Error;
        }

        return true;
    }

    /// <summary>
    /// The method branches on IsCheckedOut first, then on ownership. "Checked out to me" needs both
    /// the same user ID and the same machine name, compared case-insensitively with the invariant
    /// culture. So the same user on another machine falls into the "someone else" branch.
    /// </summary>
    private static int FileStatusIconChooser(FileDetailsMap aMap)
    {
        ViewIcons icon = ViewIcons.Error;

        {
            if (aMap.IsCheckedOut)
            {
                if (aMap.SessionUserId == aMap.FileCheckedOutUserId && 
                    aMap.CheckedOutMachine.ToLower(CultureInfo.InvariantCulture).Equals(
                    Environment.MachineName.ToLower(CultureInfo.InvariantCulture)))
                {
                    //file is checked out to me
                    switch (aMap.VersionState)
                    {
                        case EntityStatus.VersionStateEnum.NonexistentLocalVersion:
                            icon = ViewIcons.CheckedOutToMe_NoLocalCopy;
                            break;
                        case EntityStatus.VersionStateEnum.Latest:
                            icon = ViewIcons.CheckedOutToMe_LocalIsLatest;
                            break;
                        case EntityStatus.VersionStateEnum.OlderVersion:
                            icon = ViewIcons.CheckedOutToMe_LocalIsOlder;
                            break;
                        case EntityStatus.VersionStateEnum.NewerVersion:
                            icon = ViewIcons.CheckedOutToMe_LocalIsNewer;
                            break;
                        // Here Unknown and Error both give FileNotInVault, unlike the released
                        // branch, where Error gives ViewIcons.Error.
                        default:
                            icon = ViewIcons.FileNotInVault;
                            break;
                    }
                }
                else
                {
                    //file is checked out by someone else
                    switch (aMap.VersionState)
                    {
                        case EntityStatus.VersionStateEnum.NonexistentLocalVersion:
                            icon = ViewIcons.CheckedOutBySomeone_NoLocalCopy;
                            break;
                        case EntityStatus.VersionStateEnum.Latest:
                            icon = ViewIcons.CheckedOutBySomeone_LocalIsLatest;
                            break;
                        case EntityStatus.VersionStateEnum.OlderVersion:
                            icon = ViewIcons.CheckedOutBySomeone_LocalIsOlder;
                            break;
                        case EntityStatus.VersionStateEnum.Unknown:
                            icon = ViewIcons.FileNotInVault;
                            break;
                        case EntityStatus.VersionStateEnum.NewerVersion:
                            icon = ViewIcons.CheckedOutBySomeone_LocalIsNewer;
                            break;
                    }
                }
            }
            else
            {
                //file is released
                switch (aMap.VersionState)
                {
                    case EntityStatus.VersionStateEnum.NonexistentLocalVersion:
                        icon = ViewIcons.Available_FileNotOnDisk;
                        break;
                    case EntityStatus.VersionStateEnum.Latest:
                        icon = ViewIcons.Available_LocalIsLatest;
                        break;
                    case EntityStatus.VersionStateEnum.NewerVersion:
                        icon = ViewIcons.Available_LocalIsNewer;
                        break;
                    case EntityStatus.VersionStateEnum.OlderVersion:
                        icon = ViewIcons.Available_LocalIsOlder;
                        break;
                    case EntityStatus.VersionStateEnum.Unknown:
                        icon = ViewIcons.FileNotInVault;
                        break;
                    case EntityStatus.VersionStateEnum.Error:
                    default:
                        icon = ViewIcons.Error;
                        break;
                }
            }
        }

        return (int)icon;
    }

    /// <summary>
    /// Returns true when the local copy is newer than the Vault version. A failure or missing
    /// status leaves iconInfo null and gives false, which is why the bool from GetFileStatus can be
    /// ignored.
    /// </summary>
    internal static bool MatchesNoVaultVersion(Connection aConnection, File aFile)
    {
        bool outOfDate;
        EntityStatusImageInfo iconInfo = null;
        GetFileStatus(aConnection, aFile, out outOfDate, ref iconInfo);

        if (iconInfo == null)
        {
            return false;
        }

        return (iconInfo.Status.VersionState == EntityStatus.VersionStateEnum.NewerVersion);
    }

    /// <summary>
    /// Same pattern as MatchesNoVaultVersion, but returns true only when the local copy is older
    /// than the latest Vault version.
    /// </summary>
    internal static bool MatchesOlderVaultVersion(Connection aConnection, File aFile)
    {
        bool outOfDate;
        EntityStatusImageInfo iconInfo = null;
        GetFileStatus(aConnection, aFile, out outOfDate, ref iconInfo);

        if (iconInfo == null)
        {
            return false;
        }

        return (iconInfo.Status.VersionState == EntityStatus.VersionStateEnum.OlderVersion);
    }

    /// <summary>
    /// Returns -1 when the file Id is not positive or when the details could not be read, leaving
    /// aIsLatest untouched; otherwise it returns an index from 0 to 13. aFile must not be null
    /// because Id is read directly. Example: a released file whose local copy is the latest returns
    /// 0.
    /// </summary>
    internal static int GetProjectIcon(Connection aConnection, File aFile, ref bool aIsLatest)
    {
        if (aFile.Id > 0)
        {
            FileDetailsMap fileDetailsMap = new FileDetailsMap();
            if (GetFileStatusDetails(aConnection, aFile, ref fileDetailsMap))
            {
                // This is also true when no status info was returned, because IsOutOfDate then
                // stays false.
                aIsLatest = !fileDetailsMap.IsOutOfDate;
                return FileStatusIconChooser(fileDetailsMap);
            }
            else
            {
                return -1;
            }
        }
        else
        {
            return -1;
        }
    }
}
