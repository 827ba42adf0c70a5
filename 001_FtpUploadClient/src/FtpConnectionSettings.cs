using System.Collections.Generic;
using FtpUploadClient.Interfaces;

namespace FtpUploadClient
{
    /// <summary>
    /// The settings of one upload and the files it sends; the settings window saves it as
    /// ConnectionSettings.osl with the DataContractSerializer.
    /// </summary>
    public class FtpConnectionSettings : IServerSettings
    {
        public string Host { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }

        /// <summary>
        /// The folder on the server; empty uploads to the server's root.
        /// </summary>
        public string Dir { get; set; } = "";
        public bool Passive { get; set; }
        public int Port { get; set; }

        public List<string> SourceFile { get; set; }

        /// <summary>
        /// An upload needs a host, a user name and a port from 1 to 65535; the password may be empty.
        /// </summary>
        public bool isComplete()
        {
            return !string.IsNullOrEmpty(Host) && !string.IsNullOrEmpty(Username) && Port > 0 && Port <= 65535;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as IServerSettings);
        }

        public bool Equals(IServerSettings settings)
        {
            return settings != null && Host == settings.Host && Username == settings.Username && Password == settings.Password
                && Dir == settings.Dir && Passive == settings.Passive && Port == settings.Port;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int hash = 17;
                foreach (object value in new object[] { Host, Username, Password, Dir, Passive, Port })
                {
                    hash = hash * 31 + (value == null ? 0 : value.GetHashCode());
                }
                return hash;
            }
        }
    }
}
