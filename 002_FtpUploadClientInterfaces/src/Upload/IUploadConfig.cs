/*
 * Identifies an upload method by name, version and GUID, and carries its untyped key-value
 * settings in a Hashtable.
 */
using System;
using System.Collections;

namespace FtpUploadClient.Interfaces.Upload
{
    public interface IUploadConfig
    {
        string UploadMethodName { get; }

        string Version { get; }

        Guid Guid { get; }

        Hashtable Settings { get; }
    }
}
