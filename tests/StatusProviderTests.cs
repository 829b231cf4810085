/*
 * Checks the icon index StatusProvider picks for a vault file from who has it checked out and how
 * the local copy compares with the vault's versions. It also checks the flag telling whether the
 * given file is the latest version, the -1 result for files the vault can't resolve, and the two
 * checks on whether the local copy matches no version or an older one. Each test builds its own
 * TestVault, where a file in $/Designs has its local copy in the working folder's Designs
 * subfolder.
 */
using System;
using System.Text;
using Xunit;
using File = Autodesk.Connectivity.WebServices.File;

namespace VaultProvider.Tests
{
    public class StatusProviderTests
    {
        /// <summary>
        /// a file with two versions, "one" and "two", and a local copy of aLocal (none when null)
        /// </summary>
        private static File AddTwoVersions(TestVault aVault, string aLocal)
        {
            File lFirst = aVault.AddFile("part.prj", "one");
            if (aLocal != null)
            {
                // The copy goes to WorkingFolder\Designs\part.prj; "one" matches the first
                // version, "two" the second, "three" neither.
                aVault.WriteLocal("part.prj", aLocal);
            }
            // The second version is returned, so the tests hold the latest version.
            return aVault.Manager.DocumentService.AddFileVersion(lFirst.MasterId, Encoding.UTF8.GetBytes("two"), "A", "Work");
        }

        /// <summary>
        /// A checkout user of 2 differs from TestVault.UserId (1) and stands for someone else; a
        /// null local copy means no file on disk.
        /// </summary>
        [Theory]
        [InlineData(false, 0, null, (int)StatusProvider.ViewIcons.Available_FileNotOnDisk)]
        [InlineData(false, 0, "two", (int)StatusProvider.ViewIcons.Available_LocalIsLatest)]
        [InlineData(false, 0, "three", (int)StatusProvider.ViewIcons.Available_LocalIsNewer)]
        [InlineData(false, 0, "one", (int)StatusProvider.ViewIcons.Available_LocalIsOlder)]
        [InlineData(true, TestVault.UserId, null, (int)StatusProvider.ViewIcons.CheckedOutToMe_NoLocalCopy)]
        [InlineData(true, TestVault.UserId, "two", (int)StatusProvider.ViewIcons.CheckedOutToMe_LocalIsLatest)]
        [InlineData(true, TestVault.UserId, "three", (int)StatusProvider.ViewIcons.CheckedOutToMe_LocalIsNewer)]
        [InlineData(true, TestVault.UserId, "one", (int)StatusProvider.ViewIcons.CheckedOutToMe_LocalIsOlder)]
        [InlineData(true, 2, null, (int)StatusProvider.ViewIcons.CheckedOutBySomeone_NoLocalCopy)]
        [InlineData(true, 2, "two", (int)StatusProvider.ViewIcons.CheckedOutBySomeone_LocalIsLatest)]
        [InlineData(true, 2, "three", (int)StatusProvider.ViewIcons.CheckedOutBySomeone_LocalIsNewer)]
        [InlineData(true, 2, "one", (int)StatusProvider.ViewIcons.CheckedOutBySomeone_LocalIsOlder)]
        public void GetProjectIcon_ByCheckoutAndLocalCopy(bool aCheckedOut, long aUserId, string aLocal, int aExpected)
        {
            using (TestVault lVault = new TestVault())
            {
                File lFile = AddTwoVersions(lVault, aLocal);
                lFile.CheckedOut = aCheckedOut;
                lFile.CkOutUserId = aUserId;
                // The machine is this one's name in upper case, and the expected icons count it as
                // this machine, so only the user id separates mine from someone else's.
                lFile.CkOutMach = Environment.MachineName.ToUpperInvariant();
                // Starts false so the assertion below shows that the call set it for the latest
                // version.
                bool lIsLatest = false;

                Assert.Equal(aExpected, StatusProvider.GetProjectIcon(lVault.Connection, lFile, ref lIsLatest));
                Assert.True(lIsLatest);
            }
        }

        [Fact]
        public void GetProjectIcon_SameUserOnAnotherMachineIsSomeoneElse()
        {
            using (TestVault lVault = new TestVault())
            {
                File lFile = AddTwoVersions(lVault, "two");
                lFile.CheckedOut = true;
                lFile.CkOutUserId = TestVault.UserId;
                // Same user id but a different machine name, so the checkout is expected to count
                // as someone else's.
                lFile.CkOutMach = "another-" + Environment.MachineName;
                bool lIsLatest = false;

                Assert.Equal((int)StatusProvider.ViewIcons.CheckedOutBySomeone_LocalIsLatest, StatusProvider.GetProjectIcon(lVault.Connection, lFile, ref lIsLatest));
            }
        }

        [Fact]
        public void GetProjectIcon_EarlierVersionAndFailures()
        {
            using (TestVault lVault = new TestVault())
            {
                File lFirst = lVault.AddFile("part.prj", "one");
                lVault.Manager.DocumentService.AddFileVersion(lFirst.MasterId, Encoding.UTF8.GetBytes("two"), "A", "Work");
                lVault.WriteLocal("part.prj", "one");
                // Starts true; lFirst is the older version, so the call is expected to clear it.
                bool lIsLatest = true;

                Assert.Equal((int)StatusProvider.ViewIcons.Available_LocalIsOlder, StatusProvider.GetProjectIcon(lVault.Connection, lFirst, ref lIsLatest));
                Assert.False(lIsLatest);
                // A file with id 0, and one whose id and master id the vault doesn't hold, each
                // give -1.
                Assert.Equal(-1, StatusProvider.GetProjectIcon(lVault.Connection, new File { Id = 0 }, ref lIsLatest));
                Assert.Equal(-1, StatusProvider.GetProjectIcon(lVault.Connection, new File { Id = 999, MasterId = 999 }, ref lIsLatest));
                Assert.Equal(14, StatusProvider.MaxIconIndex());
            }
        }

        [Fact]
        public void MatchesVaultVersion_NewerAndOlderLocalCopy()
        {
            using (TestVault lVault = new TestVault())
            {
                File lFile = AddTwoVersions(lVault, "three");
                Assert.True(StatusProvider.MatchesNoVaultVersion(lVault.Connection, lFile));
                Assert.False(StatusProvider.MatchesOlderVaultVersion(lVault.Connection, lFile));

                // Rewriting the copy with the first version's content moves it from matching no
                // version to matching an older one.
                lVault.WriteLocal("part.prj", "one");
                Assert.False(StatusProvider.MatchesNoVaultVersion(lVault.Connection, lFile));
                Assert.True(StatusProvider.MatchesOlderVaultVersion(lVault.Connection, lFile));
            }
        }
    }
}
