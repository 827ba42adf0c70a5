/*
 * Lists the services a host application gives plugins: adding a path to its upload list, its WPF
 * window, temp and assembly locations, program name and version, and passing exceptions back to
 * it.
 */
using System;
using System.Windows;

namespace FtpUploadClient.Interfaces.Plugins
{
    public interface IHost
    {
        void AddToUploadlist(string path);

        Window GetWindowHandle();

        string GetTempFileDir();

        String GetProgramName();

        string GetExecutingAssemblyLocation();

        string GetExecutingAssemblyDirectoryName();

        string GetProgramVersion();

        void ThrowException(Exception ex);
    }
}
