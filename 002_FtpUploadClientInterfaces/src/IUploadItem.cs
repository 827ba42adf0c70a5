/*
 * Describes one file to upload: its path, the server settings to send it to, and a GUID marking
 * the kind of upload.
 */
using System;

namespace FtpUploadClient.Interfaces
{
    public interface IUploadItem
    {
        Guid UploadType { get; set; }

        IServerSettings ServerSettings { get; set; }

        string Filename { get; }

        string Extension { get; }

        string Filepath { get; set; }
    }
}
