/*
 * Confirms and runs the removal of administrators from one terminal. Accept starts two background
 * threads: one calls TerminalJobsService.DeleteAdmins and stores the result in deleted, and the
 * other animates lblProgress until deleting turns false. When the loop ends, that thread
 * re-enables the buttons and shows success or failure. After a success, Accept closes the dialog
 * with DialogResult true, and Cancel closes it with the current outcome. Closing is refused while
 * a deletion runs.
 */
using PELBETOR.Core.Modules;
using PELBETOR.Core.Modules.Terminals;
using PELBETOR.WPF.Properties;

using System;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.InteropServices;

namespace PELBETOR.WPF.Controls.Terminals
{
    public partial class TerminalDeleteAdminsDialog : Window
    {
        private Guid terminalId;
        private String terminalName;
        /// <summary>
        /// Set by btnAccept_Click before either thread starts and cleared only by DeleteThread.
        /// ProgressThread loops, and OnClosing refuses to close, while it is true.
        /// </summary>
        private bool deleting = false;
        /// <summary>
        /// Result of the last DeleteAdmins call. Once true, Accept closes instead of deleting
        /// again; after a failure it is false, so Accept retries.
        /// </summary>
        private bool deleted = false;

        ITerminalServices terminalServices;

        public TerminalDeleteAdminsDialog(Guid terminalId, String terminalName)
        {
            InitializeComponent();

            this.terminalName = terminalName;
            this.terminalId = terminalId;

            lblProgress.Content = "Da li želite da izbrišete administratore sa terminala " + terminalName + "?";
            String OLAP_QL = Settings.Default.OLAP_QL;
            String RANX_LKP = Settings.Default.RANX_LKP;

            terminalServices = new TerminalServices(OLAP_QL, RANX_LKP, false);
        }

        private void ProgressThread()
        {
            int sleepDelay = 500;

            // The flag is checked only after each four-frame cycle, so the outcome can appear up
            // to two seconds (4 × 500 ms) after deletion ends.
            while (deleting)
            {
                lblProgress.Dispatcher.Invoke(() => lblProgress.Content = "Brisanje administratora (" + terminalName + ")");
                System.Threading.Thread.Sleep(sleepDelay);
                lblProgress.Dispatcher.Invoke(() => lblProgress.Content = "Brisanje administratora (" + terminalName + ") . ");
                System.Threading.Thread.Sleep(sleepDelay);
                lblProgress.Dispatcher.Invoke(() => lblProgress.Content = "Brisanje administratora (" + terminalName + ") . . ");
                System.Threading.Thread.Sleep(sleepDelay);
                lblProgress.Dispatcher.Invoke(() => lblProgress.Content = "Brisanje administratora (" + terminalName + ") . . .");
                System.Threading.Thread.Sleep(sleepDelay);

            }

            // Controls belong to the UI thread, so this worker reaches them only through their
            // dispatchers.
            this.btnAccept.Dispatcher.Invoke(() => this.btnAccept.IsEnabled = true);
            this.btnCancel.Dispatcher.Invoke(() => this.btnCancel.IsEnabled = true);

            if (deleted)
                lblProgress.Dispatcher.Invoke(() => lblProgress.Content = "Administratori uspješno izbrisani!");
            else
                lblProgress.Dispatcher.Invoke(() => lblProgress.Content = "Došlo je do greške! Provjerite da li je moguća komunikacija sa terminalom, pa pokušajte ponovo.");
        }

        /// <summary>
        /// Sets deleted before clearing deleting so that ProgressThread, on seeing deleting false,
        /// reads the outcome already in place.
        /// </summary>
        private void DeleteThread()
        {
            deleted = new TerminalJobsService().DeleteAdmins(terminalId);
            deleting = false;
        }

        private void btnAccept_Click(object sender, RoutedEventArgs e)
        {
            if (deleted)
            {
                DialogResult = true;
                return;
            }

            // Must be true before ProgressThread starts, or its loop would exit at once and report
            // the old outcome.
            deleting = true;

            this.btnAccept.IsEnabled = false;
            this.btnCancel.IsEnabled = false;

            System.Threading.Thread progressThread = new System.Threading.Thread(ProgressThread);
            progressThread.IsBackground = true;
            progressThread.Start();


            System.Threading.Thread deleteThread = new System.Threading.Thread(DeleteThread);
            deleteThread.IsBackground = true;
            deleteThread.Start();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Assigning DialogResult closes the window and tells the caller whether administrators
            // were deleted.
            DialogResult = deleted;
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            if (deleting)
                e.Cancel = true;
            else
                base.OnClosing(e);

        }



    }
}
