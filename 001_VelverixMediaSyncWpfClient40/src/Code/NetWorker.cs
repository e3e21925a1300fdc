/*
 * Sync runs inside thread-pool tasks, and updateLock ensures that only one call to
 * UpdateManager.DoWork is active at a time. DoUpdate drops a timed run when the lock is already
 * taken, while TestConnection waits for the lock and then reports its result through
 * TestUpdateCompleted. Update turns each outcome into a status string, writes that string to the
 * player view and, for two failure codes, stops playback on the UI thread.
 */
using log4net;
using System;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Velverix.MediaSync.WpfClient40.Properties;

namespace Velverix.MediaSync.WpfClient40.Code
{
    /// <summary>
    /// Runs UpdateManager's sync off the UI thread, one run at a time, and shows how it ended in
    /// the status bar.
    /// </summary>
    public class NetWorker
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly MainWindow mainWindow;
        /// <summary>
        /// A single UpdateManager is shared by both entry points, so every call into it goes
        /// through updateLock.
        /// </summary>
        private readonly UpdateManager updateManager;
        private readonly object updateLock = new object();

        public event NetWorkerEventHandler TestUpdateCompleted;

        public NetWorker(MainWindow mainWindow)
        {
            this.mainWindow = mainWindow;
            updateManager = new UpdateManager(mainWindow);
        }

        /// <summary>
        /// A timed update is skipped while another run is in progress.
        /// </summary>
        public void DoUpdate()
        {
            Task.Run(() =>
            {
                // TryEnter with no timeout returns at once; when it returns false this run is
                // dropped, not queued.
                if (Monitor.TryEnter(updateLock))
                {
                    try
                    {
                        Update(true);
                    }
                    finally
                    {
                        // Exit runs inside the same lambda that entered, so the owning thread
                        // releases the monitor, as Monitor requires.
                        Monitor.Exit(updateLock);
                    }
                }
            });
        }

        /// <summary>
        /// Waits for a running update, then runs one without downloading files.
        /// </summary>
        public void TestConnection()
        {
            Task.Run(() =>
            {
                string status;
                // Blocks until any running DoUpdate finishes, so a test never overlaps a sync.
                lock (updateLock)
                {
                    status = Update(false);
                }
                // The event is raised on the pool thread after the lock is released, so handlers
                // must marshal any UI work themselves.
                TestUpdateCompleted?.Invoke(this, new NetWorkerEventArgs(status));
            });
        }

        private string Update(bool downloadFiles)
        {
            try
            {
                updateManager.DoWork(downloadFiles);
                return Localization.Update;
            }
            catch (UpdateException e)
            {
                Log.Warn("Update failed: " + e.Message);
                mainWindow.playerView.Message = e.Message;
                if (e.Code == UpdateExceptionCode.NOT_ACTIVE || e.Code == UpdateExceptionCode.TIME_BACKWARDS)
                {
                    // Dispatcher.Invoke is synchronous, so Update returns only after the media
                    // service has stopped on the UI thread.
                    mainWindow.Dispatcher.Invoke(new Action(() => mainWindow.playerView.StopMediaService()));
                }
                return e.Message;
            }
            catch (Exception e)
            {
                // Any other failure is reported as no connection; the exception text reaches only
                // the log.
                Log.Error("Update failed", e);
                mainWindow.playerView.Message = Localization.NoConnection;
                return Localization.NoConnection;
            }
        }
    }
}
