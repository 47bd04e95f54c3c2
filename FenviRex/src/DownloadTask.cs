using System.ComponentModel;

namespace FenviRex {
    /// <summary>
    /// A piece of background work shown by frmDownload: Work runs on a worker thread with the
    /// argument given to frmDownload.Do, Complete runs on the UI thread when it ends.
    /// </summary>
    public class DownloadTask {
        /// <summary>True if the user may cancel the work; Work then checks CancellationPending on its worker.</summary>
        public bool CanCancel { get; set; }

        /// <summary>The window title while the work runs.</summary>
        public string Title { get; set; }

        /// <summary>The text shown while the work runs.</summary>
        public string Message { get; set; }

        /// <summary>The work itself, run on the worker thread. Its sender is the BackgroundWorker.</summary>
        public DoWorkEventHandler Work { get; set; }

        /// <summary>Run on the UI thread when the work has ended (done, failed or cancelled).</summary>
        public RunWorkerCompletedEventHandler Complete { get; set; }

        /// <summary>The worker running this task, set by frmDownload.Do.</summary>
        internal BackgroundWorker Worker { get; set; }

        /// <summary>
        /// Reports the percentage done, from the worker thread; the dialog's progress bar follows.
        /// </summary>
        public void ReportProgress( int percent ) {
            BackgroundWorker bw = Worker;
            if ( ( bw != null ) && bw.IsBusy && bw.WorkerReportsProgress ) {
                bw.ReportProgress( System.Math.Max( 0, System.Math.Min( 100, percent ) ) );
            }
        }
    }
}
