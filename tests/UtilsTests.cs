/*
 * Exercises the Utils helpers against a TestVault and its working folder. Each test pins one
 * worked case, covering file counts and shell icons from a manifest, manifest paths, mapping
 * between disk and vault paths, label shortening, path checks, and revisions and lifecycle states
 * of a file's versions. Further cases cover folder lookup, preview images, read-only attributes,
 * progress text and lookup by id.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Autodesk.DataManagement.Client.Framework.Services;
using Autodesk.Mflo;
using Xunit;
using File = Autodesk.Connectivity.WebServices.File;

namespace VaultProvider.Tests
{
    public class UtilsTests
    {
        private static readonly IExceptionParserService ExceptionService = new ExceptionParserService();

        /// <summary>
        /// Builds a manifest entry for a file under the working folder's Designs with the given
        /// vault id.
        /// </summary>
        private static InternalFile Entry(TestVault aVault, string aName, long aFileId)
        {
            return new InternalFile(Path.Combine(aVault.WorkingFolder, "Designs", aName), FileType.FILE, aFileId);
        }

        [Fact]
        public void FileCountAndShellIcons_ManifestFilesWithoutLockFiles()
        {
            using (TestVault lVault = new TestVault())
            {
                lVault.WriteLocal("a.txt", new string('a', 10));
                lVault.WriteLocal("b.txt", new string('b', 20));
                lVault.WriteLocal("c.dat", new string('c', 5));
                lVault.WriteLocal("d.lck", new string('d', 7));
                lVault.WriteLocal("e.txt", new string('e', 40));
                IFileManifest lManifest = new FileManifest(new List<InternalFile> {
                    Entry(lVault, "a.txt", 1), Entry(lVault, "b.txt", 2), Entry(lVault, "c.dat", 3), Entry(lVault, "d.lck", 4) });
                ImageList lMerge = new ImageList();
                lMerge.Images.AddRange(new Image[] { new Bitmap(16, 16), new Bitmap(16, 16) });
                ImageList lSmall = new ImageList();

                // Sizes of manifest files a, b and c give 10 + 20 + 5 = 35; d.lck, a lock file,
                // and e.txt, which is outside the manifest, add nothing.
                Assert.Equal(35UL, Utils.GetExistingFileCountAndShellIcons(ref lSmall, lMerge, lVault.WorkingFolder, "*.*", lManifest));
                Assert.Equal(4, lSmall.Images.Count);
                // The second helper, called with the same list, returns the same size and leaves
                // the image count at 4.
                Assert.Equal(35UL, Utils.GetFileCountAndShellIcons(ref lSmall, lMerge, lVault.WorkingFolder, "*.*", lManifest));
                Assert.Equal(4, lSmall.Images.Count);
            }
        }

        [Fact]
        public void PathsAndFiles_DeletedAndUnversionedFiles()
        {
            using (TestVault lVault = new TestVault())
            {
                lVault.WriteLocal("a.txt", "a");
                lVault.WriteLocal("new.txt", "n");
                // a.txt is on disk with id 5, gone.txt is listed but never written, and new.txt is
                // on disk with id 0.
                IFileManifest lManifest = new FileManifest(new List<InternalFile> {
                    Entry(lVault, "a.txt", 5), Entry(lVault, "gone.txt", 6), Entry(lVault, "new.txt", 0) });
                string lDesigns = Path.Combine(lVault.WorkingFolder, "Designs");
                string lSeparator = Path.DirectorySeparatorChar.ToString();

                // Paths come back relative to Designs with a leading separator; gone.txt shows
                // only when true is passed, and the existing variant also drops new.txt.
                Assert.Equal(new[] { lSeparator + "a.txt", lSeparator + "new.txt" }, Utils.GetPathsAndFiles(lDesigns, lManifest));
                Assert.Equal(new[] { lSeparator + "a.txt", lSeparator + "gone.txt", lSeparator + "new.txt" }, Utils.GetPathsAndFiles(lDesigns, lManifest, true));
                Assert.Equal(new[] { lSeparator + "a.txt" }, Utils.GetExistingPathsAndFiles(lDesigns, lManifest));
            }
        }

        [Fact]
        public void VaultAndDiskPath_BothWaysAndOutside()
        {
            using (TestVault lVault = new TestVault())
            {
                // Backslashes are written out, so this test assumes Windows paths; the vault has
                // no folder A, yet the mapping is still expected.
                string lSubFolder = lVault.WorkingFolder + "\\Designs\\A";

                Assert.Equal("$/Designs/A", Utils.ExtractVaultPath(lVault.Manager, lSubFolder, lVault.WorkingFolder, ExceptionService, "Test"));
                Assert.Equal(lSubFolder, Utils.ExtractDiskPath(lVault.Manager, "$/Designs/A", lVault.WorkingFolder, ExceptionService, "Test"));
                // The working folder itself maps to "$/"; a sibling whose name merely starts with
                // the working folder's name gives an empty string.
                Assert.Equal("$/", Utils.ExtractVaultPath(lVault.Manager, lVault.WorkingFolder, lVault.WorkingFolder, ExceptionService, "Test"));
                Assert.Equal(string.Empty, Utils.ExtractVaultPath(lVault.Manager, lVault.WorkingFolder + "2\\Designs", lVault.WorkingFolder, ExceptionService, "Test"));
            }
        }

        [Fact]
        public void ReduceLabel_CutsLongPathsAtSeparator()
        {
            // 1 + 15 + 1 + 83 = 100 characters; the expected label is "..." followed by the text
            // from the second backslash at index 16, 87 characters in all, while a short path
            // comes back unchanged.
            string lLong = "\\" + new string('a', 15) + "\\" + new string('b', 83);

            Assert.Equal("..." + lLong.Substring(16), Utils.ReduceLabel(lLong));
            Assert.Equal("\\short\\path", Utils.ReduceLabel("\\short\\path"));
        }

        [Fact]
        public void IsValidPath_FolderFileAndMissing()
        {
            using (TestVault lVault = new TestVault())
            {
                // A folder and a file both count as valid; a path with nothing on disk does not.
                Assert.True(Utils.IsValidPath(lVault.WorkingFolder));
                Assert.True(Utils.IsValidPath(lVault.WriteLocal("a.txt", "a")));
                Assert.False(Utils.IsValidPath(Path.Combine(lVault.WorkingFolder, "missing")));
            }
        }

        [Fact]
        public void Revisions_FirstVersionPerLabelAndLatestState()
        {
            using (TestVault lVault = new TestVault())
            {
                // Versions 1 to 4 carry labels A, A, none and B, with states Work, Released, Work
                // and Review.
                File lFirst = lVault.AddFile("part.prj", "1", "A", "Work");
                lVault.Manager.DocumentService.AddFileVersion(lFirst.MasterId, Encoding.UTF8.GetBytes("2"), "A", "Released");
                lVault.Manager.DocumentService.AddFileVersion(lFirst.MasterId, Encoding.UTF8.GetBytes("3"), null, "Work");
                lVault.Manager.DocumentService.AddFileVersion(lFirst.MasterId, Encoding.UTF8.GetBytes("4"), "B", "Review");

                // The first version labelled A is expected; the label map keeps, per label, the
                // state of its first version and skips the unlabelled one.
                Assert.Same(lFirst, Utils.GetRevision(lVault.Manager, lFirst.MasterId, "A"));
                Assert.Equal(new Dictionary<string, string> { { "A", "Work" }, { "B", "Review" } }, Utils.GetAllRevisions(lVault.Manager, lFirst.MasterId));
                // Label and state come from the newest version; master id 0 gives an empty state.
                Assert.Equal("B", Utils.GetFileRevisionInfo(lVault.Manager, lFirst.MasterId));
                Assert.Equal("Review", Utils.GetFileLifeCycleInfo(lVault.Manager, lFirst.MasterId));
                Assert.Equal(string.Empty, Utils.GetFileLifeCycleInfo(lVault.Manager, 0));
            }
        }

        [Fact]
        public void FolderLookup_SubfolderAndRoot()
        {
            using (TestVault lVault = new TestVault())
            {
                Assert.Equal(lVault.Designs.Id, Utils.FolderExistsAlready(lVault.Manager, "$", "Designs", ExceptionService, "Test"));
                // The name match is case-sensitive, so "designs" finds nothing and gives -1.
                Assert.Equal(-1, Utils.FolderExistsAlready(lVault.Manager, "$", "designs", ExceptionService, "Test"));
                Assert.Equal("$", Utils.GetRootFolder(lVault.Connection, ExceptionService).Name);
            }
        }

        [Fact]
        public void GetPreviewImage_ImageOfBoxSizeAndTempCopiesRemoved()
        {
            using (TestVault lVault = new TestVault())
            {
                // A unique name keeps the temp-copy check free of files left by other runs.
                string lName = Guid.NewGuid().ToString("N") + ".prj";
                File[] lFiles = new[] { lVault.AddFile(lName, "project") };
                PictureBox lImage = new PictureBox { Width = 40, Height = 30 };

                // A name that no file in the list has leaves the picture empty.
                Utils.GetPreviewImage(lVault.Connection, lFiles, "other.prj", ref lImage);
                Assert.Null(lImage.Image);

                Utils.GetPreviewImage(lVault.Connection, lFiles, lName, ref lImage);
                // The image takes the box's 40 by 30 size, and no copy named after the file is
                // left in the temp folder.
                Assert.Equal(new Size(40, 30), lImage.Image.Size);
                Assert.False(System.IO.File.Exists(Path.GetTempPath() + lName));
            }
        }

        [Fact]
        public void LocalFileAttributes_ReadOnlyThenWritable()
        {
            using (TestVault lVault = new TestVault())
            {
                string lPath = lVault.WriteLocal("a.txt", "a");

                // Given a vault file version, the local file is made read-only, then writable
                // again.
                Utils.UpdateLocalFileAttributesReadOnly(lVault.AddFile("a.txt", "a"), lPath);
                Assert.True(new FileInfo(lPath).IsReadOnly);
                Utils.UpdateLocalFileAttributesWritable(lPath);
                Assert.False(new FileInfo(lPath).IsReadOnly);
            }
        }

        [Fact]
        public void GetProgressBarInfo_FillsPercentPositionAndTotal()
        {
            // {0} gets 50, {1} gets 5 and {2} gets the total, 10.
            Assert.Equal("50% 5/10", Utils.GetProgressBarInfo("{0}% {1}/{2}", 10, 50, 4));
        }

        [Fact]
        public void GetFileById_MatchOrNull()
        {
            File[] lFiles = new[] { new File { Id = 3 }, new File { Id = 7 } };

            // Lookup is by Id: 7 finds the second file, while 5 finds none and gives null.
            Assert.Same(lFiles[1], Utils.GetFileById(7, lFiles));
            Assert.Null(Utils.GetFileById(5, lFiles));
        }
    }
}
