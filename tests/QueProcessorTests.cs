using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ionic.Zip;
using UpdaterApp;
using UpdaterComponents.Common;
using UpdaterComponents.Tasks;
using Xunit;

// The update queue works in the process's working directory, so no two tests run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Runs the updater's queue with its own settings in a fresh client folder, beside a folder
    /// that serves the release files by file:// URLs.
    /// </summary>
    public class QueProcessorTests : IDisposable
    {
        /// <summary>
        /// Restored in Dispose, because the constructor moves the process into the client folder.
        /// </summary>
        private readonly string sOldDir = Directory.GetCurrentDirectory();
        /// <summary>
        /// xUnit builds a new instance for each test case, so each case gets its own random root.
        /// </summary>
        private readonly string sRoot = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        private readonly string sServerDir;
        private readonly List<string> lstMessages = new List<string>();
        private float fLastProgress;
        private bool? bIsThereanyError;

        public QueProcessorTests()
        {
            // The folder name holds a space, so every run works on a path that contains one.
            string sAppDir = Path.Combine(sRoot, "client app");
            sServerDir = Path.Combine(sRoot, "server");
            Directory.CreateDirectory(sAppDir);
            Directory.CreateDirectory(sServerDir);
            // The backup step works with this copy; the failing-backup case replaces it to make
            // that step fail.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BackUp.bat"), Path.Combine(sAppDir, "BackUp.bat"));
            // The content "old" lets the tests tell an installed file from the backed-up one.
            File.WriteAllText(Path.Combine(sAppDir, "FtpUploadClient.exe"), "old");
            // A file that is not a zip; it makes decompression fail, or download fail when paired
            // with a bad name.
            File.WriteAllText(Path.Combine(sServerDir, "release.txt"), "no zip");
            using (ZipFile zip = new ZipFile())
            {
                // The entry name climbs out of the extraction folder with "..", and the test
                // expects decompression to fail on it.
                zip.AddEntry("../FtpUploadClient.exe", "new");
                zip.Save(Path.Combine(sServerDir, "climbing.zip"));
            }
            Directory.SetCurrentDirectory(sAppDir);
        }

        public void Dispose()
        {
            Directory.SetCurrentDirectory(sOldDir);
            Directory.Delete(sRoot, true);
            // BackUpFolderName is static and may be null when no backup ran; removing a leftover
            // keeps it from leaking into the next test.
            if (BackUpCreator.BackUpFolderName != null && Directory.Exists(BackUpCreator.BackUpFolderName))
                Directory.Delete(BackUpCreator.BackUpFolderName, true);
        }

        private void RunUpdate(string sSourceFile, string sName)
        {
            string sUrl = new Uri(Path.Combine(sServerDir, sSourceFile)).AbsoluteUri;
            File.WriteAllText("Updates.xml", "<Updates><FtpUploadClient><File Path=\"" + sUrl + "\" Name=\"" + sName + "\" /></FtpUploadClient></Updates>");

            QueProcessor oQue = QueProcessor.GetInstance();
            // TasksList is static, so each run sets a fresh queue; its order matches the four
            // expected messages.
            QueProcessor.TasksList = new Queue<ITask>(new ITask[] { new BackUpCreator(), new UpdateDownloader(), new DecompressPackage(), new UpdateInstaller() });
            oQue.IndicateTask += que_IndicateTask;
            oQue.WorkProgress += que_WorkProgress;
            oQue.OnUpgradeCompleted += que_OnUpgradeCompleted;
            try
            {
                oQue.ProcessQue();
            }
            finally
            {
                // Unsubscribing in finally, even after a throw, keeps a shared queue instance from
                // calling this object's handlers during later runs.
                oQue.IndicateTask -= que_IndicateTask;
                oQue.WorkProgress -= que_WorkProgress;
                oQue.OnUpgradeCompleted -= que_OnUpgradeCompleted;
            }
        }

        private void que_IndicateTask(string msg) { lstMessages.Add(msg); }
        private void que_WorkProgress(float fVal) { fLastProgress = fVal; }
        /// <summary>
        /// The flag stays null until the event fires, and Assert.True and Assert.False both fail on
        /// null, so a missing event fails the test.
        /// </summary>
        private void que_OnUpgradeCompleted(bool bError) { bIsThereanyError = bError; }

        [Fact]
        public void UpdateInstallsTheReleaseThenCleansUp()
        {
            using (ZipFile zip = new ZipFile())
            {
                zip.AddEntry("FtpUploadClient.exe", "new");
                zip.AddEntry("UpdaterAppWPF.exe", "updater");
                zip.Save(Path.Combine(sServerDir, "release.zip"));
            }

            RunUpdate("release.zip", "FtpUploadClient.zip");

            Assert.False(bIsThereanyError);
            Assert.Equal(100, fLastProgress);
            Assert.Equal(new[] { "Creating back up", "Downloading", "Decompressing Package", "Updating the package" }, lstMessages);
            Assert.Equal("new", File.ReadAllText("FtpUploadClient.exe"));
            Assert.False(File.Exists("FtpUploadClient.zip"));
            Assert.False(File.Exists("UpdaterAppWPF.exe"));
            // The backup still holds the pre-update executable.
            Assert.Equal("old", File.ReadAllText(Path.Combine(BackUpCreator.BackUpFolderName, "FtpUploadClient.exe")));

            CommonMethods.CleanUpIfAnyUndeletedData();
            Assert.False(Directory.Exists("NewRelease"));
            Assert.False(Directory.Exists(BackUpCreator.BackUpFolderName));
            Assert.False(File.Exists("Updates.xml"));
        }

        [Theory]
        [InlineData("missing.zip", "FtpUploadClient.zip", "Failed during download", false)]
        [InlineData("release.txt", "FtpUploadClient.zip", "Failed during decompression", false)]
        [InlineData("release.txt", "../x", "Failed during download", false)]
        [InlineData("climbing.zip", "FtpUploadClient.zip", "Failed during decompression", false)]
        [InlineData("release.txt", "FtpUploadClient.zip", "Failed during backup", true)]
        public void FailedTaskRollsBackAndLogs(string sSourceFile, string sName, string sLogLine, bool bBackUpFails)
        {
            if (bBackUpFails)
                File.WriteAllText("BackUp.bat", "#!/bin/sh\nexit 1\n");
            RunUpdate(sSourceFile, sName);

            Assert.True(bIsThereanyError);
            Assert.Contains(sLogLine, File.ReadAllText("UpgradeLog.txt"));
            Assert.False(Directory.Exists(BackUpCreator.BackUpFolderName));
            // Ordinal sorting fixes the order: B, F, U. No download, Updates.xml, extracted folder
            // or backup may remain.
            Assert.Equal(new[] { "BackUp.bat", "FtpUploadClient.exe", "UpgradeLog.txt" }, Directory.GetFileSystemEntries(".").Select(Path.GetFileName).OrderBy(s => s, StringComparer.Ordinal));
            Assert.Equal("old", File.ReadAllText("FtpUploadClient.exe"));
        }
    }
}
