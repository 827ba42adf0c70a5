/*
 * Copies the working directory into a new, uniquely named folder at the root of the same drive. It
 * publishes that folder through a static property, which other tasks' rollbacks and cleanup read.
 */
using System;
using System.IO;
using System.Configuration;

using UpdaterComponents.Common;

namespace UpdaterComponents.Tasks
{
    public class BackUpCreator : UpdaterComponents.Common.ITask
    {
        private string _Message;

       public string Message
        {
            get { return _Message; }
            set { _Message = value; }
        }

        public BackUpCreator()
        {
            _Message = "Creating back up";
        }

        public void DoTask()
        {
            TakeBackUp();
        }

        /// <summary>
        /// Static so that other task instances can find the backup; it stays null until TakeBackUp
        /// runs.
        /// </summary>
        private static string _BackUpFolderName;
        public static string BackUpFolderName
        {
            get { return _BackUpFolderName; }
            set { _BackUpFolderName = value; }
        }

        private bool TakeBackUp()
        {
            string sCurrentDir = Directory.GetCurrentDirectory();
            string sRootPath = Path.GetPathRoot(sCurrentDir);
            // A working directory of D:\Apps\Tool gives "D:\BackUp" followed by a new GUID, so
            // each run gets a fresh folder.
            string sBackUpFolderName = sRootPath + "BackUp"+Guid.NewGuid().ToString();
            // Recorded before copying, so RollBack can delete a partially written backup if
            // CopyData throws.
            _BackUpFolderName = sBackUpFolderName;
            return  CommonMethods.CopyData(sCurrentDir, sBackUpFolderName);

        }

        #region ITask Members
                
        /// <summary>
        /// The working directory is unchanged at this stage, so rollback only deletes the backup
        /// folder and the releases XML.
        /// </summary>
        public void RollBack()
        {
            string sXmlFileName = ConfigurationManager.AppSettings["ReleasesXmlFile"];
            File.AppendAllText("UpgradeLog.txt","Failed during backup \n");
            if (true == Directory.Exists(BackUpFolderName))
                Directory.Delete(BackUpFolderName, true);

            if (true == File.Exists(sXmlFileName))
                File.Delete(sXmlFileName);
        }

        #endregion
    }
}
