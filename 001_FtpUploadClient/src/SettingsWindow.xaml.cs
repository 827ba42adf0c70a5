/*
 * Shows a dialog for FTP connection details and saves them with DataContractSerializer to
 * ConnectionSettings.osl next to the entry assembly. The constructor keeps the caller's settings
 * object, which carries the file list, and prefills the fields from saved data when that data is
 * complete. OkButton_Click writes the fields into that same object, saves it when complete and
 * closes the window. MainWindow's Closing handler then reads the result through FtpSettings.
 */
using System.IO;
using System.Windows;
using System.Reflection;
using System.Runtime.Serialization;

namespace FtpUploadClient
{
    /// <summary>
    /// Interaction logic for SettingsWindow.xaml
    /// </summary>
    public partial class SettingsWindow : Window
    {
        /// <summary>
        /// The constructor replaces this default, so FtpSettings returns the caller's own instance.
        /// </summary>
        private FtpConnectionSettings connectionSetting = new FtpConnectionSettings();
        public FtpConnectionSettings FtpSettings { get { return connectionSetting; } }

        public SettingsWindow(FtpConnectionSettings connectionSetting)
        {
            InitializeComponent();
            this.connectionSetting = connectionSetting;
            // Deserialize returns a fresh empty object on any failure, such as a missing or
            // unreadable file.
            var savedData = Deserialize();
            // Gives the loaded data the current file list before the completeness check.
            savedData.SourceFile = connectionSetting.SourceFile;

            if (savedData != null && savedData.isComplete())
            {
                AddressBox.Text = savedData.Host;
                UserBox.Text = savedData.Username;
                PasswordBox.Password = savedData.Password;
                PortBox.Text = savedData.Port.ToString();
                PassivCheckBox.IsChecked = savedData.Passive;
            }
        }

        private bool Serialize(FtpConnectionSettings ftpConnectionSettings)
        {
            try
            {
                string FilePath = new FileInfo(Assembly.GetEntryAssembly().Location).DirectoryName;
                // FileMode.Create overwrites any earlier saved file.
                using (Stream stream = File.Open(FilePath + "\\ConnectionSettings.osl", FileMode.Create))
                {
                    var serializer = new DataContractSerializer(typeof(FtpConnectionSettings));
                    serializer.WriteObject(stream, ftpConnectionSettings);
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        private FtpConnectionSettings Deserialize()
        {
            try
            {
                string FilePath = new FileInfo(Assembly.GetEntryAssembly().Location).DirectoryName;
                using (Stream stream = File.Open(FilePath + "\\ConnectionSettings.osl", FileMode.Open))
                {
                    var serializer = new DataContractSerializer(typeof(FtpConnectionSettings));
                    return (FtpConnectionSettings)serializer.ReadObject(stream);
                }
            }
            catch
            {
                return new FtpConnectionSettings();
            }
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            connectionSetting.Host = AddressBox.Text;
            connectionSetting.Username = UserBox.Text;
            connectionSetting.Password = PasswordBox.Password;
            int port = 0;
            // Text that is not an integer, such as "" or "abc", falls back to 21, while "0" parses
            // and is kept.
            if (!int.TryParse(PortBox.Text, out port))
            {
                port = 21;
            }
            connectionSetting.Port = port;
            // An unset (null) checkbox state counts as not passive.
            connectionSetting.Passive = PassivCheckBox.IsChecked.HasValue ? PassivCheckBox.IsChecked.Value : false;
            if (connectionSetting.isComplete())
            {
                // Only complete settings are saved, but incomplete ones stay on the shared object
                // for MainWindow to check.
                Serialize(connectionSetting);
            }
            Close();
        }

    }
}
