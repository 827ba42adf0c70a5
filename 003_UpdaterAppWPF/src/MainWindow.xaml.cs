/*
 * Runs the upgrade on a background thread when Updates.xml exists, and otherwise reports failure
 * and closes. The worker subscribes to the QueProcessor singleton's progress, task and completion
 * events, runs ProcessQue, unsubscribes, and then closes the window. Those events arrive on the
 * worker thread, so each handler changes controls through the dispatcher. The completion flag
 * decides whether closing the window shows the failure box.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;
using System.Threading;

using UpdaterComponents.Common;

namespace UpdaterAppWPF
{
  /// <summary>
  /// Interaction logic for MainWindow.xaml
  /// </summary>
  public partial class MainWindow : Window
  {
        List<Thread> threadList;
        /// <summary>
        /// Set only by que_OnUpgradeCompleted, so it stays false if completion is never reported,
        /// and closing then counts as a failure.
        /// </summary>
        bool bIsUpgradeCompleted = false;

        public MainWindow()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(MainWindow_Loaded);

            this.Closed += new EventHandler(MainWindow_Closed);

            threadList = new List<Thread>();
        }

        /// <summary>
        /// Closing the window while work is still running aborts the worker. The failure box shows
        /// whenever the worker was started and the completion flag is still false at close.
        /// </summary>
        void MainWindow_Closed ( object sender , EventArgs e )
        {
            foreach (Thread t in threadList)
            {
                if (t.Name == "UpdaterThread")
                    t.Abort();
            }

            if ( !bIsUpgradeCompleted && threadList.Count != 0 )
                MessageBox.Show( "Upgrade Failure : Refer \"UpgradeLog.txt\" for further details" , "FtpUploadClient Upgrade Failure" , MessageBoxButton.OK , MessageBoxImage.Hand );
        }

    void MainWindow_Loaded(object sender, RoutedEventArgs e) 
    {
        // Removes any log left by an earlier run before work starts.
        if (File.Exists("UpgradeLog.txt"))
            File.Delete("UpgradeLog.txt");

        if (File.Exists("Updates.xml"))
        {
            Thread oThread = new Thread ( new ThreadStart ( StartIt));
            // MainWindow_Closed finds the thread to abort by this exact name.
            oThread.Name = "UpdaterThread";
            threadList.Add(oThread);
            oThread.Start();
        }
        else
        {
            MessageBox.Show( "Upgrade Failure : \"Updates.xml\" is not available" , "FtpUploadClient Upgrade Failure" , MessageBoxButton.OK , MessageBoxImage.Hand );
            // No thread was added here, so threadList.Count is 0 and the Closed handler does not
            // show a second failure box.
            Close();
        }
    }

    public void StartIt()
    {
        UpdaterApp.QueProcessor oQue = UpdaterApp.QueProcessor.GetInstance();
        oQue.WorkProgress += new UpdaterApp.QueProcessor.WorkProgresshandler(que_WorkProgress);                
        oQue.OnUpgradeCompleted += new UpdaterApp.QueProcessor.UpgradeCompletedHandler(que_OnUpgradeCompleted);
        oQue.IndicateTask += new UpdaterApp.QueProcessor.IndicateTaskhandler(que_IndicateTask);
        // Blocks this worker thread until processing returns, and the handlers above receive the
        // events raised meanwhile.
        oQue.ProcessQue();
        oQue.WorkProgress -= new UpdaterApp.QueProcessor.WorkProgresshandler(que_WorkProgress);
        oQue.OnUpgradeCompleted -= new UpdaterApp.QueProcessor.UpgradeCompletedHandler(que_OnUpgradeCompleted);
        oQue.IndicateTask -= new UpdaterApp.QueProcessor.IndicateTaskhandler(que_IndicateTask);

        // Close must run on the UI thread, and it fires MainWindow_Closed, which then checks the
        // completion flag.
        this.Dispatcher.Invoke(new System.Action(() => { this.Close(); }));
    }

    void que_IndicateTask(string msg)
    {       
        this.Dispatcher.Invoke(new System.Action(() => { this.lblUpdating.Content = msg + "..."; }));
    }

    void que_OnUpgradeCompleted( bool bIsThereanyError)
    {
        // An argument of true leaves the flag false, so closing shows the failure box. An argument
        // of false sets it and runs cleanup and restart.
        bIsUpgradeCompleted = !bIsThereanyError;
        if (!bIsThereanyError)
        {
            CommonMethods.CleanUpIfAnyUndeletedData();
            CommonMethods.KillCurrentProcessAndRestartApp();
        }
    }

    void que_WorkProgress(float fVal )
    {        
        this.Dispatcher.Invoke(new System.Action(() => { this.pbUpdate.Value = fVal; }));
    }

    
  }
}
