/*
 * Unpacks NewRelease\<ApplicationName>.zip into NewRelease, then deletes the archive and the files
 * listed in the UpdaterFiles setting. Every entry name is vetted against the NewRelease folder
 * before anything is extracted. What remains in NewRelease is exactly what UpdateInstaller copies
 * over the working directory.
 */
using System;
using Ionic.Zip;
using System.Configuration;
using System.IO;

using UpdaterComponents.Common;

namespace UpdaterComponents.Tasks
{
   public class DecompressPackage : UpdaterComponents.Common.ITask
   {
        private string _Message;

        public string Message
        {
            get { return _Message; }
            set { _Message = value; }
        }


        public DecompressPackage()
        {
            _Message  = "Decompressing Package";
        }

        /// <summary>
        /// The zip must be extracted before it is deleted; the listed files are removed after
        /// extraction so they are not installed.
        /// </summary>
        public  void DoTask()
        {
            DeCompress();
            DeleteTheCompressedFile();
            DeleteTheUpdaterFiles();

        }

        private  bool DeleteTheUpdaterFiles()
        {
            string sUpdaterFiles = ConfigurationManager.AppSettings["UpdaterFiles"];
            char[] splitter = {','};
            // The setting is split on commas only, so "a.exe,b.dll" removes NewRelease\a.exe and
            // NewRelease\b.dll, and any spaces stay part of the names.
            string[] sFilesToBeRetained = sUpdaterFiles.Split(splitter);
            foreach(string sFile in sFilesToBeRetained)
            File.Delete(Path.Combine("NewRelease", sFile));
            return true;
        }

        private  bool DeleteTheCompressedFile()
        {
            string sAppName = ConfigurationManager.AppSettings["ApplicationName"];
            File.Delete(Path.Combine("NewRelease", sAppName + ".zip"));
            return true;
        }

        private  bool DeCompress()
        {
            string sAppName = ConfigurationManager.AppSettings["ApplicationName"];
            string zipToUnpack = Path.Combine("NewRelease", sAppName + ".zip");
            string unpackDirectory = "NewRelease";
            using (ZipFile zip = ZipFile.Read(zipToUnpack))
            {
                // The returned path is discarded; the call only throws if an entry name resolves
                // outside NewRelease, which aborts before extraction starts.
                foreach (ZipEntry entry in zip)
                    UpdateDownloader.GetDestinationPath(entry.FileName);
                // Entries replace any same-named files already in NewRelease without prompting.
                zip.ExtractAll(unpackDirectory, ExtractExistingFileAction.OverwriteSilently);
            }
            return true;
        }

        #region ITask Members

        /// <summary>
        /// Nothing in the working directory has changed yet, so rollback deletes NewRelease, the
        /// backup and the releases XML without restoring anything.
        /// </summary>
        public  void RollBack()
        {
            File.AppendAllText("UpgradeLog.txt","Failed during decompression \n");
            string sXmlFileName = ConfigurationManager.AppSettings["ReleasesXmlFile"];
            if (true == Directory.Exists("NewRelease"))
                Directory.Delete("NewRelease", true);

            if (true == Directory.Exists(UpdaterComponents.Tasks.BackUpCreator.BackUpFolderName))
                Directory.Delete(UpdaterComponents.Tasks.BackUpCreator.BackUpFolderName, true);

            if (true == File.Exists(sXmlFileName))
                File.Delete(sXmlFileName);
        }

        #endregion
    }
}
