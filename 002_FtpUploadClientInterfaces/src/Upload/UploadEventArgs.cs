/*
 * Carries the outcome of an upload: a GUID, any error, a cancelled flag and a result string.
 */
using System;

namespace FtpUploadClient.Interfaces.Upload
{
    public class UploadEventArgs
    {
        public Guid Guid { get; private set; }
        public Exception Error { get; private set; }
        public bool Cancelled { get; private set; }
        public string Result { get; private set; }

        /// <summary>
        /// The setters are private, so these values are fixed once the constructor has run.
        /// </summary>
        public UploadEventArgs(Guid guid, Exception error, bool cancelled, string result)
        {
            Guid = guid;
            Error = error;
            Cancelled = cancelled;
            Result = result;
        }
    }
}
