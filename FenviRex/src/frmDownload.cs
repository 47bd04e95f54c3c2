using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;

namespace FenviRex {
    /// <summary>
    /// A small wait window shown while a DownloadTask runs in the background, with an optional
    /// progress bar and Cancel button.
    /// </summary>
    public partial class frmDownload : Form {
        private DownloadTask _task;
        private BackgroundWorker _worker;
        private volatile bool _done = true;

        public frmDownload() {
            InitializeComponent();
        }

        /// <summary>Shows or hides the Cancel button.</summary>
        public bool ShowCancel {
            get { return btnCancel.Visible; }
            set { btnCancel.Visible = value; }
        }

        /// <summary>Shows or hides the progress bar.</summary>
        public bool ShowProgress {
            get { return pbProgress.Visible; }
            set { pbProgress.Visible = value; }
        }

        /// <summary>
        /// Starts the task's work on a background worker with the given argument. Call it on the
        /// UI thread: the task's Complete handler runs there.
        /// </summary>
        public void Do( DownloadTask task, object argument ) {
            if ( task == null ) throw new ArgumentNullException( nameof( task ) );
            if ( ( _worker != null ) && _worker.IsBusy ) throw new InvalidOperationException( "A task is already running" );

            _task = task;
            if ( !string.IsNullOrEmpty( task.Title ) ) Text = task.Title;
            lblMessage.Text = task.Message ?? string.Empty;
            btnCancel.Enabled = task.CanCancel;
            pbProgress.Value = 0;

            _worker = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = task.CanCancel };
            if ( task.Work != null ) _worker.DoWork += task.Work;
            _worker.ProgressChanged += worker_ProgressChanged;
            _worker.RunWorkerCompleted += worker_RunWorkerCompleted;
            task.Worker = _worker;

            _done = false;
            _worker.RunWorkerAsync( argument );
        }

        /// <summary>
        /// Waits, while still handling window messages, until the task has completed or the
        /// timeout (in milliseconds) has passed. Returns true if the task completed.
        /// </summary>
        public bool Wait( int timeout ) {
            Stopwatch sw = Stopwatch.StartNew();
            while ( !_done && ( sw.ElapsedMilliseconds < timeout ) ) {
                Application.DoEvents();
                Thread.Sleep( 20 );
            }

            return _done;
        }

        private void worker_ProgressChanged( object sender, ProgressChangedEventArgs e ) {
            if ( IsDisposed ) return;
            pbProgress.Value = Math.Max( pbProgress.Minimum, Math.Min( pbProgress.Maximum, e.ProgressPercentage ) );
        }

        private void worker_RunWorkerCompleted( object sender, RunWorkerCompletedEventArgs e ) {
            try {
                _task?.Complete?.Invoke( sender, e );
            }
            finally {
                _done = true;
            }
        }

        private void btnCancel_Click( object sender, EventArgs e ) {
            if ( ( _worker != null ) && _worker.IsBusy && _worker.WorkerSupportsCancellation ) {
                lblMessage.Text = "Cancelling...";
                btnCancel.Enabled = false;
                _worker.CancelAsync();
            }
        }

        private void frmDownload_FormClosing( object sender, FormClosingEventArgs e ) {
            // Closing the window asks cancellable work to stop; other work runs on to its end
            if ( ( _worker != null ) && _worker.IsBusy && _worker.WorkerSupportsCancellation ) {
                _worker.CancelAsync();
            }
        }
    }
}
