/*
 * Adds the Explorer entry in the current user's registry, checks the key and the command it
 * stores, then removes it. Whatever was there beforehand is saved first and written back
 * afterwards, so running the test leaves a real installation's entry in place.
 */
using Microsoft.Win32;
using FtpUploadClient;
using Xunit;

namespace Tests
{
    public class ContextmenueTests
    {
        private const string KeyPath = @"Software\Classes\*\shell\FtpUploadClient";

        [Fact]
        public void AddThenRemoveTheExplorerEntry()
        {
            // Registry.GetValue returns the given default, null, when the key is missing, so a
            // null here means there was nothing to restore.
            object oldName = Registry.GetValue(@"HKEY_CURRENT_USER\" + KeyPath, "", null);
            object oldCommand = Registry.GetValue(@"HKEY_CURRENT_USER\" + KeyPath + @"\command", "", null);
            try
            {
                Contextmenue.AddToConextmenue("FtpUploadClient", @"C:\Programs\FtpUploadClient");
                Assert.True(Contextmenue.IsRegistryKeySet());
                // The path is given without ".exe"; the command adds the extension and quotes both
                // the program and the clicked file's %1.
                Assert.Equal("\"C:\\Programs\\FtpUploadClient.exe\" \"%1\"", Registry.GetValue(@"HKEY_CURRENT_USER\" + KeyPath + @"\command", "", null));

                Contextmenue.RemoveFromContextmenue();
                Assert.False(Contextmenue.IsRegistryKeySet());
            }
            finally
            {
                // Runs even when an assertion throws, so a failed run leaves no test entry behind.
                Contextmenue.RemoveFromContextmenue();
                if (oldName != null)
                    Registry.SetValue(@"HKEY_CURRENT_USER\" + KeyPath, "", oldName);
                if (oldCommand != null)
                    Registry.SetValue(@"HKEY_CURRENT_USER\" + KeyPath + @"\command", "", oldCommand);
            }
        }
    }
}
