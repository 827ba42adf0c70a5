/*
 * Holds the connection details for an upload server as settable properties, plus a completeness
 * check and value equality so two settings objects can be compared or hashed.
 */
using System;

namespace FtpUploadClient.Interfaces
{
    public interface IServerSettings : IEquatable<IServerSettings>
    {
        string Host { get; set; }
        string Username { get; set; }
        string Password { get; set; }
        string Dir { get; set; }
        bool Passive { get; set; }
        int Port { get; set; }

        bool isComplete();
        int GetHashCode();
        bool Equals(object obj);
        bool Equals(IServerSettings settings);
    }
}
