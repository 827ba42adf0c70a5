/*
 * Stores the command-line arguments given at startup in a static field, which MainWindow's
 * constructor reads to preselect files.
 */
using System.Windows;

namespace FtpUploadClient
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        public static string[] StartupArguments;

        private void StartupEvent(object sender, StartupEventArgs e)
        {
            StartupArguments = e.Args;
        }
    }
}
