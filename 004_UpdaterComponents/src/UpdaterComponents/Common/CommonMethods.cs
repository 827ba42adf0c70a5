/*
 * Static helpers shared by the update tasks. They clear leftovers from an earlier run, relaunch
 * the configured application, and copy a folder tree through an external batch script. Cleanup
 * removes the same three artifacts that the task rollbacks delete.
 */
using System;
using System.IO;
using System.Configuration;
using System.Diagnostics;
using System.Security.Permissions;


using UpdaterComponents.Tasks;

namespace UpdaterComponents.Common
{
    public class CommonMethods
    {
       public static void CleanUpIfAnyUndeletedData()
        {
            string sXmlFileName = ConfigurationManager.AppSettings["ReleasesXmlFile"];
            if (true == Directory.Exists("NewRelease"))
                Directory.Delete("NewRelease", true);

            // BackUpFolderName is set only when BackUpCreator takes a backup, so before that it is
            // null and Directory.Exists returns false.
            if (true == Directory.Exists(UpdaterComponents.Tasks.BackUpCreator.BackUpFolderName))
                Directory.Delete(UpdaterComponents.Tasks.BackUpCreator.BackUpFolderName, true);
            if (true == File.Exists(sXmlFileName))
                File.Delete(sXmlFileName);
        }

        public static void KillCurrentProcessAndRestartApp()
        {
          string sAppName = ConfigurationManager.AppSettings["ApplicationName"];
            Process objProcess = new Process();
            // ApplicationName comes from configuration, and the executable name is formed by
            // appending ".exe".
            objProcess.StartInfo.FileName = sAppName + ".exe";
            objProcess.Start();
            Process objThisProcess = Process.GetCurrentProcess();
            // Kill ends this process at once after the new one starts, so nothing after this call
            // runs.
            objThisProcess.Kill();
        }

        public static bool CopyData(string sSource, string sDest)
        {
            // A root such as "C:\" becomes "C: ", which is passed unquoted as the script's third
            // argument.
            string sDrive = Path.GetPathRoot(sSource);
            sDrive = sDrive.Replace(@"\", " ");

            if (!Directory.Exists(sDest))
            {
                Directory.CreateDirectory(sDest);
            }
            using (Process myprocess = new Process())
            {
                myprocess.StartInfo.FileName = "BackUp.bat";
                // Source and destination are quoted so paths with spaces arrive as single
                // arguments.
                myprocess.StartInfo.Arguments = "\"" + sSource + "\" \"" + sDest + "\" " + sDrive;
                myprocess.StartInfo.UseShellExecute = false;
                myprocess.StartInfo.CreateNoWindow = true;
                myprocess.Start();
                myprocess.WaitForExit();
                // A non-zero exit becomes an IOException, which makes QueProcessor roll back;
                // otherwise the method returns true.
                if (myprocess.ExitCode != 0)
                    throw new IOException("BackUp.bat failed with exit code " + myprocess.ExitCode);
            }
         return true;
        }
    }
}
