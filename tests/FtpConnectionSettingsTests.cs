/*
 * Checks three parts of FtpConnectionSettings: when an upload counts as complete, equality and
 * hashing over the six server values, and that a DataContractSerializer round trip gives back
 * equal settings.
 */
using System.IO;
using System.Runtime.Serialization;
using FtpUploadClient;
using FtpUploadClient.Interfaces;
using Xunit;

namespace Tests
{
    public class FtpConnectionSettingsTests
    {
        private static FtpConnectionSettings Complete()
        {
            // Every compared value is set and non-empty, with a port other than 21, so changing
            // any one of them must break equality.
            return new FtpConnectionSettings { Host = "ftp.example.org", Username = "user", Password = "secret", Dir = "in", Passive = true, Port = 2121 };
        }

        [Fact]
        public void IsCompleteNeedsAHost()
        {
            FtpConnectionSettings settings = Complete();
            Assert.True(settings.isComplete());
            // Only the host is cleared; user name and port stay valid, so the false result comes
            // from the host alone.
            settings.Host = "";
            Assert.False(settings.isComplete());
        }

        [Fact]
        public void EqualityAndHashFollowTheSixServerValues()
        {
            FtpConnectionSettings settings = Complete();
            // Typing it as IServerSettings makes the call below pick the Equals(IServerSettings)
            // overload, while the cast to object uses the override that forwards to it.
            IServerSettings same = Complete();
            Assert.True(settings.Equals(same));
            Assert.True(settings.Equals((object)same));
            Assert.Equal(settings.GetHashCode(), same.GetHashCode());

            // The port is changed through the interface, and both overloads must then report a
            // difference.
            same.Port = 21;
            Assert.False(settings.Equals(same));
            Assert.False(settings.Equals((object)same));
        }

        [Fact]
        public void SavedSettingsReadBackEqual()
        {
            FtpConnectionSettings settings = Complete();
            var serializer = new DataContractSerializer(typeof(FtpConnectionSettings));
            using (var stream = new MemoryStream())
            {
                serializer.WriteObject(stream, settings);
                stream.Position = 0;
                var read = (FtpConnectionSettings)serializer.ReadObject(stream);
                // Assert.Equal compares through the overridden Equals, so SourceFile, which is
                // left null and not compared, does not affect the result.
                Assert.Equal(settings, read);
                Assert.True(read.isComplete());
            }
        }
    }
}
