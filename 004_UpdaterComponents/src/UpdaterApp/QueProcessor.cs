/*
 * Runs a fixed update pipeline of backup, download, decompress and install, and reports progress
 * through three events: each step's message, a running percentage and a final outcome. One shared
 * instance builds the task queue once, in its private constructor. ProcessQue walks a copy of the
 * static queue and dequeues from the real one as each step succeeds. On the first exception, only
 * the failing task's RollBack runs, completion is raised with true, and the loop stops. If every
 * step succeeds, completion is raised with false.
 */
using System;
using System.Collections.Generic;
using UpdaterComponents.Common;
using UpdaterComponents;
using UpdaterComponents.Tasks;

namespace UpdaterApp
{
    public class QueProcessor
    {
        #region Singleton
        /// <summary>
        /// Created lazily by GetInstance; creating it also fills the static task queue.
        /// </summary>
        private static QueProcessor m_QueProcessor=null;
        #endregion

        #region EventHandler
        public delegate void WorkProgresshandler(float fVal);
        public event WorkProgresshandler WorkProgress;
        #endregion

        #region IndicatorEventHandler
        public delegate void IndicateTaskhandler(string msg);
        public event IndicateTaskhandler IndicateTask;
        #endregion

        #region UpgradeCompletedEventHandler
        public delegate void UpgradeCompletedHandler(bool bStatus);
        public event UpgradeCompletedHandler OnUpgradeCompleted;
        #endregion

        #region Data Members
        /// <summary>
        /// Static, so the queue built by the singleton's constructor is what TasksList exposes and
        /// what ProcessQue drains.
        /// </summary>
        private static Queue<ITask> m_lstTasks;
        public static Queue<ITask> TasksList
        {
            get { return QueProcessor.m_lstTasks; }
            set { QueProcessor.m_lstTasks = value; }
       }
        #endregion

        #region Public Methods
        public static QueProcessor GetInstance()
        {
            if(null==m_QueProcessor)
            {
                m_QueProcessor = new QueProcessor();
            }
            return m_QueProcessor;
        }
        #endregion
        #region Constructors
        private QueProcessor()
        { 
            m_lstTasks = new Queue<ITask>();
            AddTasks();
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Order matters: the backup must exist before install, because UpdateInstaller.RollBack
        /// restores from BackUpCreator.BackUpFolderName, and download fills NewRelease before
        /// decompression reads the zip from it.
        /// </summary>
        private void AddTasks()
        {
            BackUpCreator backupCreator = new BackUpCreator();
            m_lstTasks.Enqueue(backupCreator);

            UpdateDownloader downloader = new UpdateDownloader();
            m_lstTasks.Enqueue(downloader);

            DecompressPackage decompressor = new DecompressPackage();
            m_lstTasks.Enqueue(decompressor);

            UpdateInstaller updater = new UpdateInstaller();
            m_lstTasks.Enqueue(updater);
        }

        public void ProcessQue()
        {
            // Enumerating a copy lets the loop dequeue from m_lstTasks without invalidating its
            // own enumerator.
            Queue<ITask> tempQue = new Queue<ITask>(m_lstTasks);
            // Integer division: 4 tasks give 25 per step, but 3 would give 33, so the last step
            // reports 100 explicitly below.
            float fPercentage = 100 / tempQue.Count;
            float fProgressValue = 0;
            bool bStatus = false;
            foreach (ITask objTask in tempQue)
            {
                try
                {
                    IndicateTask(objTask.Message);
                    objTask.DoTask();
                    // The head of m_lstTasks is objTask, because the copy keeps the same order.
                    m_lstTasks.Dequeue();
                    fProgressValue += fPercentage;
                    if (m_lstTasks.Count != 0)
                        WorkProgress(fProgressValue);
                    else
                        WorkProgress(100);
                }
                catch (Exception)
                {
                    // Here true means the upgrade failed.
                    bStatus = true;
                    // Earlier, successful tasks are not rolled back here, so each task's RollBack
                    // removes what the earlier steps left behind.
                    objTask.RollBack();
                    OnUpgradeCompleted(bStatus);
                    break;
                }
            }
            if (false == bStatus)
            {
                OnUpgradeCompleted(bStatus);
            }
        }
        #endregion
    }
}
