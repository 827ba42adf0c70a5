/*
 * Reads the releases XML named in configuration and selects every File element under elements
 * named after the application. Each file's Path URL is downloaded into NewRelease under its Name
 * attribute. Destination paths go through GetDestinationPath, which DecompressPackage also uses to
 * vet zip entries.
 */
using System;
using System.Xml;
using System.Configuration;
using System.Net;
using System.IO;

namespace UpdaterComponents.Tasks
{
    public class UpdateDownloader :UpdaterComponents.Common.ITask
    {
        private string _Message;

        public string Message
        {
            get { return _Message; }
            set { _Message = value; }
        }

        public UpdateDownloader()
        {
            _Message = "Downloading";
        }

        public  void DoTask()
        {
            string sAppName = ConfigurationManager.AppSettings["ApplicationName"];
            DownloadUpdate(sAppName);
        }

        private void DownloadUpdate(string sAppName)
        {
           string sXmlFileName = ConfigurationManager.AppSettings["ReleasesXmlFile"];
            XmlDocument doc = new XmlDocument();
            // A null resolver keeps Load from fetching external DTDs or entities.
            doc.XmlResolver = null;
            doc.Load(sXmlFileName);
            // With ApplicationName "Tool" this is "//Tool//File", which selects File elements at
            // any depth below any Tool element. The name is inserted as is, so it must be a valid
            // XML name.
            XmlNodeList lstFilePath = doc.SelectNodes("//" + sAppName + "//File");
            bool bDirExsits = Directory.Exists("NewRelease");
            if (false == bDirExsits)
            {
                Directory.CreateDirectory("NewRelease");
            }
            foreach (XmlNode filePathNode in lstFilePath)
            {
                // If a File element lacks Path or Name, the attribute is null, and reading Value
                // throws, which triggers this task's RollBack.
                XmlAttribute FilePathAttribute = filePathNode.Attributes["Path"];
                XmlAttribute FileNameAttribute = filePathNode.Attributes["Name"];
                string sFilePath = FilePathAttribute.Value;
                string sFileName = FileNameAttribute.Value;
                string sDestFilePath = GetDestinationPath(sFileName);
                // Files download one after another; if one fails, the files already written stay
                // in NewRelease until RollBack deletes the folder.
                using (WebClient webClient = new WebClient())
                {
                    webClient.DownloadFile(sFilePath, sDestFilePath);
                }
            }
        }

        /// <summary>
        /// With base C:\Work\NewRelease\, "lib\a.dll" resolves to C:\Work\NewRelease\lib\a.dll and
        /// passes. "..\a.dll" resolves to C:\Work\a.dll and throws. A rooted name such as D:\x also
        /// fails, because Path.Combine returns it unchanged. The trailing separator keeps a sibling
        /// such as NewReleaseX from matching the prefix.
        /// </summary>
        internal static string GetDestinationPath(string sFileName)
        {
            string sBaseDir = Path.GetFullPath("NewRelease") + Path.DirectorySeparatorChar;
            string sDestFilePath = Path.GetFullPath(Path.Combine(sBaseDir, sFileName));
            if (!sDestFilePath.StartsWith(sBaseDir, StringComparison.OrdinalIgnoreCase))
                throw new InvalidDataException("Release file name points outside the NewRelease folder: " + sFileName);
            return sDestFilePath;
        }

        #region ITask Members


        /// <summary>
        /// Removes NewRelease, the backup folder and the releases XML; the working directory has
        /// not been touched yet.
        /// </summary>
        public void RollBack()
        {
            File.AppendAllText("UpgradeLog.txt","Failed during download \n");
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
