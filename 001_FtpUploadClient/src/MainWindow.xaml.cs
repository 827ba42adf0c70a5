/*
 * Uploads one or more local files to an FTP server on a BackgroundWorker and shows progress in the
 * window. Files come from startup arguments or an open-file dialog, and connection details come
 * from a SettingsWindow. StartButton moves through modes kept in isFirstKlick and bw.IsBusy: pick
 * files, then open settings, and while an upload runs, cancel it. Closing the settings window
 * starts the worker when its settings are complete. The worker reports each 4 KB chunk back to the
 * UI thread, and its completion handler returns the window to file picking.
 */
using System;
using System.IO;
using System.Net;
using System.Linq;
using System.Windows;
using System.Reflection;
using System.ComponentModel;
using Microsoft.Win32;
using System.Collections.Generic;

namespace FtpUploadClient
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// True means the next StartButton click opens the file dialog. False means the click opens
        /// settings or cancels a running upload. bw_RunWorkerCompleted sets it back to true.
        /// </summary>
        private bool isFirstKlick = true;
        /// <summary>
        /// Kept so SettingsWindow_Closing can read its FtpSettings and Window_Closing can close it.
        /// </summary>
        private SettingsWindow settingsWindow;
        /// <summary>
        /// Files queued for upload; this same list object is handed to the settings as SourceFile.
        /// </summary>
        private List<string> filepath = new List<string>();
        /// <summary>
        /// One worker serves every upload; IsBusy checks stop a second run from starting while one
        /// is active.
        /// </summary>
        private BackgroundWorker bw = new BackgroundWorker();

        public MainWindow()
        {
            InitializeComponent();

            filepath.Clear();

            RegistryCheckBox.IsChecked = Contextmenue.IsRegistryKeySet();

            string AppName = Assembly.GetExecutingAssembly().GetName().Name;
            string Version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            this.Title = String.Format("{0} - Version: {1}   © Sam Sample", AppName, Version);

            // Files passed on the command line skip the browse step, so the first click goes
            // straight to the settings window.
            if (App.StartupArguments.Count() > 0)
            {

                // One file shows its full path; several show only a count, e.g. "3 files
                // selected.".
                if (App.StartupArguments.Count() == 1)
                {
                    ProgressLabel.Content = "File: " + App.StartupArguments[0];
                }
                else
                {
                    ProgressLabel.Content = App.StartupArguments.Count().ToString() + " files selected.";
                }
                filepath.AddRange(App.StartupArguments);
                isFirstKlick = false;
                StartButton.Content = "Upload";
            }

            bw.WorkerReportsProgress = true;
            bw.WorkerSupportsCancellation = true;
            bw.ProgressChanged += new ProgressChangedEventHandler(bw_ProgressChanged);
            bw.DoWork += new DoWorkEventHandler(FtpProgress_DoWork);
            bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bw_RunWorkerCompleted);
        }

        private void StartButton_Click(object sender, RoutedEventArgs e)
        {
            if (isFirstKlick)
            {
                if (!bw.IsBusy)
                {
                    OpenFileDialog openfile = new OpenFileDialog();
                    openfile.Multiselect = true;
                    if (openfile.ShowDialog() == true)
                    {
                        isFirstKlick = false;
                        StartButton.Content = "Upload";

                        if (openfile.FileNames.Count() == 1)
                        {
                            ProgressLabel.Content = "File: " + openfile.FileName;
                        }
                        else
                        {
                            ProgressLabel.Content = openfile.FileNames.Count() + " files selected.";
                        }

                        // A new selection replaces earlier files instead of adding to them.
                        filepath.Clear();
                        filepath.AddRange(openfile.FileNames);
                    }
                }
                else
                {
                    ErrorLabel.Content = "Error: Work in Progress!";
                    ErrorPopUp.IsOpen = true;
                }
            }
            else
            {
                if (bw.IsBusy)
                {
                    // CancelAsync only raises CancellationPending; the upload stops when
                    // FtpProgress_DoWork next checks it before writing a chunk.
                    bw.CancelAsync();
                }
                else
                {
                    FtpConnectionSettings settings = new FtpConnectionSettings();
                    settings.SourceFile = filepath;
                    this.settingsWindow = new SettingsWindow(settings);
                    this.settingsWindow.Closing += SettingsWindow_Closing;
                    // The main window stays disabled until SettingsWindow_Closing re-enables it.
                    this.IsEnabled = false;
                    this.settingsWindow.Show();
                }
            }
        }

        private void bw_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Clamps the reported percentage so it never exceeds the bar's Maximum.
            UploadProgressBar.Value = Math.Min(UploadProgressBar.Maximum, e.ProgressPercentage);
            ProgressLabel.Content = e.UserState.ToString();
        }

        /// <summary>
        /// Runs on the worker thread and uploads the files one after another, each with its own
        /// FtpWebRequest. Any exception thrown here reaches bw_RunWorkerCompleted as e.Error.
        /// </summary>
        private void FtpProgress_DoWork(object sender, DoWorkEventArgs e)
        {
            FtpConnectionSettings settings = e.Argument as FtpConnectionSettings;
            var filecount = settings.SourceFile.Count();
            int filecountProgress = 0;
            foreach (var item in settings.SourceFile)
            {
                filecountProgress++;
                var uri = string.Format("{0}:{1}/{2}{3}", settings.Host, settings.Port, (settings.Dir == "" ? "" : settings.Dir + "/"), Path.GetFileName(item));
                if (!uri.ToLower().StartsWith("ftp://"))
                {
                    uri = "ftp://" + uri;
                }

                var ftp = (FtpWebRequest)WebRequest.Create(uri);
                ftp.UseBinary = true;
                ftp.UsePassive = settings.Passive;
                ftp.Method = WebRequestMethods.Ftp.UploadFile;
                ftp.Credentials = new NetworkCredential(settings.Username, settings.Password);

                // upload file
                var info = new FileInfo(item);

                // Total size is formatted once per file and reused in every status line.
                var fileSize = GetFileSize(info.Length);

                // The failure count is per file and counts all failed chunks, not only consecutive
                // ones.
                int bufferSize = 4 * 1024;
                int failedtimes = 0;
                int maxfailedtimes = 50;
                long numBytes = 0;
                byte[] buffer = new byte[bufferSize];

                try
                {
                    using (Stream strm = ftp.GetRequestStream())
                    {
                        using (FileStream fs = File.Open(item, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                        {
                            // Read returns 0 at end of file, so an empty file writes nothing and
                            // reports no progress, but it is still sent.
                            int bytesRead = fs.Read(buffer, 0, bufferSize);
                            while (bytesRead > 0)
                            {
                                try
                                {
                                    // Returning with e.Cancel set makes RunWorkerCompleted report
                                    // the run as cancelled.
                                    if (bw.CancellationPending)
                                    {
                                        e.Cancel = true;
                                        return;
                                    }

                                    strm.Write(buffer, 0, bytesRead);
                                    numBytes += bytesRead;

                                    var status = String.Format("Transferred {0} / {1}", GetFileSize(numBytes), fileSize);

                                    if (filecount > 1)
                                    {
                                        status = String.Format("Transfering file {0} of {1} - Transferred {2} / {3}", filecountProgress, filecount, GetFileSize(numBytes), fileSize);
                                    }

                                    // Decimal division avoids integer truncation. For example,
                                    // 2048 of 8192 bytes gives 25.
                                    bw.ReportProgress((int)((decimal)numBytes / info.Length * 100), status);
                                }
                                catch (Exception ex)
                                {
                                    // Failures 1 to 50 rewind the file by the failed chunk so the
                                    // next Read sends it again; the 51st failure throws.
                                    if (failedtimes++ < maxfailedtimes)
                                    {
                                        fs.Position -= bytesRead;
                                    }
                                    else
                                    {
                                        throw new Exception(string.Format("Error occurred during upload, too many retries. \n{0}", ex.ToString()));
                                    }
                                }

                                bytesRead = fs.Read(buffer, 0, bufferSize);
                            }
                        }
                    }
                    // The using blocks close the request stream first, and only then does
                    // GetResponse finish the upload of this file.
                    ftp.GetResponse().Close();
                }
                catch (Exception ex)
                {
                    // Wraps every failure, including the too-many-retries exception, so that
                    // message ends up nested inside this one.
                    throw new Exception(string.Format("Error occurred during connection. \n{0}", ex.ToString()));
                }
            }
        }

        /// <summary>
        /// Runs on the UI thread after success, error or cancellation, and always returns the
        /// button to browse mode and resets the bar.
        /// </summary>
        private void bw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                ErrorLabel.Content = "FTP error:" + e.Error.ToString();
                ErrorPopUp.IsOpen = true;
            }
            else if (e.Cancelled)
            {
                ProgressLabel.Content = "Upload Cancelled";
            }
            else
            {
                ProgressLabel.Content = "Upload Complete";
            }
            StartButton.Content = "Browse";
            isFirstKlick = true;
            UploadProgressBar.Value = 0;
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (this.settingsWindow != null)
            {
                this.settingsWindow.Close();
            }

            // Cancellation only takes effect at the worker's next chunk check.
            if (bw.IsBusy)
            {
                bw.CancelAsync();
            }
        }

        /// <summary>
        /// Closing the settings window by any route lands here. If the settings are incomplete, the
        /// window stays in upload mode, and the next click reopens the settings.
        /// </summary>
        private void SettingsWindow_Closing(object sender, CancelEventArgs e)
        {
            this.IsEnabled = true;
            // FtpSettings is the object created in StartButton_Click, filled in by the settings
            // window's OK button.
            if (settingsWindow.FtpSettings.isComplete())
            {
                if (!bw.IsBusy)
                {
                    StartButton.Content = "Cancel";
                    bw.RunWorkerAsync(settingsWindow.FtpSettings);
                }
            }

        }

        private void RegistryCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            string AppName = Assembly.GetExecutingAssembly().GetName().Name;
            // The command passed on is the entry assembly's directory joined with the assembly
            // name.
            string FilePath = new FileInfo(Assembly.GetEntryAssembly().Location).DirectoryName;

            Contextmenue.AddToConextmenue(AppName, FilePath + "\\" + AppName);
        }

        private void RegistryCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            Contextmenue.RemoveFromContextmenue();
        }

        /// <summary>
        /// Returns the human-readable file size for an arbitrary, 64-bit file size 
        /// </summary>
        public static string GetFileSize(Int64 numBytes)
        {
            // Thresholds are strict. For example, exactly 1048576 bytes gives "1024 Kb", 1.5 GiB
            // gives "1.50 Gb", and 1536 bytes rounds to "2 Kb".
            string Result = "";

            if (numBytes > (1024 * 1024 * 1024))
                Result = string.Format("{0:0.00} Gb", numBytes / (double)1073741824);
            else if (numBytes > (1024 * 1024))
                Result = string.Format("{0:0.00} Mb", numBytes / (double)1048576);
            else
                Result = string.Format("{0:0} Kb", numBytes / (double)1024);

            // Sizes under 512 bytes, zero included, round to "0 Kb" and are shown as "1 Kb".
            if (Result == "0 Kb")
                Result = "1 Kb";

            return Result;
        }
    }
}
