using Microsoft.Win32;

namespace FtpUploadClient
{
    /// <summary>
    /// The Explorer context-menu entry for every file, in the current user's registry; its command
    /// starts the program with the clicked file as its start argument.
    /// </summary>
    public static class Contextmenue
    {
        private const string KeyPath = @"Software\Classes\*\shell\FtpUploadClient";

        public static bool IsRegistryKeySet()
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(KeyPath))
            {
                return key != null;
            }
        }

        /// <summary>
        /// path is the program's folder and name without ".exe".
        /// </summary>
        public static void AddToConextmenue(string name, string path)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(KeyPath))
            {
                key.SetValue("", name);
            }
            using (RegistryKey command = Registry.CurrentUser.CreateSubKey(KeyPath + @"\command"))
            {
                command.SetValue("", string.Format("\"{0}.exe\" \"%1\"", path));
            }
        }

        public static void RemoveFromContextmenue()
        {
            Registry.CurrentUser.DeleteSubKeyTree(KeyPath, false);
        }
    }
}
