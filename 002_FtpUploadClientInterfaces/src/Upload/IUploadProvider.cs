/*
 * Sets out a disposable upload backend: it is initialized with or without an upload configuration,
 * takes items to upload, can be cancelled, exposes busy state and queue counts, and reports
 * progress and completion through events.
 */
using System;
using System.Collections.Generic;

namespace FtpUploadClient.Interfaces.Upload
{
    public interface IUploadProvider : IDisposable
    {
        void Init();

        void Init(IUploadConfig settings);

        IEnumerable<IUploadConfig> GetConfiguration();

        /// <summary>
        /// Because of params, callers can pass a single item, several items, or an existing array.
        /// </summary>
        void UploadFiles(params IUploadItem[] items);

        void CancelUpload();


        bool IsBusy { get; }

        int GetRemainingQueCount();

        int GetFinishedFilesCount();

        event UploadCompleteEventHandler UploadComplete;

        event UploadProgressEventHandler UploadProgress;
    }

    public delegate void UploadProgressEventHandler(UploadProgressEventArgs args);

    public delegate void UploadCompleteEventHandler(UploadEventArgs args);
}
