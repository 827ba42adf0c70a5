/*
 * The last step copies NewRelease over the working directory through CopyData. On failure it
 * copies the backup folder back over the working directory, then deletes the backup, NewRelease
 * and the releases XML.
 */
using Ionic.Zip;
using System.Configuration;
using System.IO;

using UpdaterComponents.Common;

namespace UpdaterComponents.Tasks
{
    public class UpdateInstaller : UpdaterComponents.Common.ITask
    {

        private string _Message;

        public string Message
        {
            get { return _Message;}
            set { _Message = value; }
        }

        public UpdateInstaller()
        {
            _Message = "Updating the package";
        }

        public void DoTask()
        {

            ApplyUpdates();
        }

        private bool ApplyUpdates()
        {
            string sCurrentDir = Directory.GetCurrentDirectory();
            // Resolves the same relative NewRelease folder that the download and decompress steps
            // filled.
            string sSourceDir = Path.Combine(Directory.GetCurrentDirectory(), "NewRelease");
            return CommonMethods.CopyData(sSourceDir,sCurrentDir);
        }

        public void RollBack()
        {
            string sXmlFileName = ConfigurationManager.AppSettings["ReleasesXmlFile"];
            File.AppendAllText("UpgradeLog.txt", "Failed during Applying updates \n");
            string sCurrentDir = Directory.GetCurrentDirectory();
            string sDest = sCurrentDir;
            string sSrc = BackUpCreator.BackUpFolderName;
            // If this restore copy throws, the log line and deletions after it do not run, so
            // "Backup restored" is written only after a successful copy.
            CommonMethods.CopyData(sSrc, sDest);
            File.AppendAllText("UpgradeLog.txt", "Backup restored \n");

            // The backup is deleted only after it has been copied back.
            if (true == Directory.Exists(BackUpCreator.BackUpFolderName))
                Directory.Delete(BackUpCreator.BackUpFolderName, true);

            if (true == Directory.Exists("NewRelease"))
                Directory.Delete("NewRelease", true);

            if (true == File.Exists(sXmlFileName))
                File.Delete(sXmlFileName);
        }
    }
}
