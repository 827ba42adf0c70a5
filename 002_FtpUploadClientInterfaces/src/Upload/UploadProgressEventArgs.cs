/*
 * Carries a progress report for an upload: a GUID, a percentage and a message, all fixed at
 * construction.
 */
using System;

namespace FtpUploadClient.Interfaces.Upload
{
    public class UploadProgressEventArgs
    {
        public Guid Guid { get; private set; }
        public int ProgressPercentage { get; private set; }
        public string Message { get; private set; }

        /// <summary>
        /// The percentage is stored exactly as passed, with no range check.
        /// </summary>
        public UploadProgressEventArgs(Guid guid, int progressPercentage, string message)
        {
            Guid = guid;
            ProgressPercentage = progressPercentage;
            Message = message;
        }
    }
}
