/*
 * Runs a function test against one terminal using a card number, which is kept in application
 * settings between runs. Accept starts a progress thread that animates lblProgress while testing
 * is true. It also starts a test thread that calls TerminalJobsService.TestTerminal, which reports
 * results through the AddMessage callback into messages. When TestTerminal returns, testing is
 * cleared and the collected messages are bound to dtGrid.
 */
using PELBETOR.Core.Modules.Employees;
using PELBETOR.Core.Modules.Terminals;
using PELBETOR.WPF.Properties;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace PELBETOR.WPF.Controls.Terminals
{
    public partial class TerminalTestDialog : Window
    {
        /// <summary>
        /// Blocks a second run while one is active. It is set on the UI thread and cleared by the
        /// test thread.
        /// </summary>
        private Boolean testing = false;
        TerminalModel terminal;
        ITerminalServices terminalServices;
        List<TerminalTestModel> messages;
        string cardNumber;
        public TerminalTestDialog(TerminalModel terminal)
        {
            InitializeComponent();

            String OLAP_QL = Settings.Default.OLAP_QL;
            String RANX_LKP = Settings.Default.RANX_LKP;

            this.terminal = terminal;
            terminalServices = new TerminalServices(OLAP_QL, RANX_LKP, false);
            Title = "Testiranje funkcionalnosti terminala";
            txtCardNumber.Text = PELBETOR.WPF.Properties.Settings.Default.TestCardNumber;
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);

        }

        private void ProgressThread()
        {
            int sleepDelay = 500;

            while (testing)
            {
                lblProgress.Dispatcher.Invoke(() => lblProgress.Content = "Testiranje      ");
                System.Threading.Thread.Sleep(sleepDelay);
                lblProgress.Dispatcher.Invoke(() => lblProgress.Content = "Testiranje .    ");
                System.Threading.Thread.Sleep(sleepDelay);
                lblProgress.Dispatcher.Invoke(() => lblProgress.Content = "Testiranje . .  ");
                System.Threading.Thread.Sleep(sleepDelay);
                lblProgress.Dispatcher.Invoke(() => lblProgress.Content = "Testiranje . . .");
                System.Threading.Thread.Sleep(sleepDelay);

            }

            // Blanks the animation once the test thread has cleared testing.
            lblProgress.Dispatcher.Invoke(() => lblProgress.Content = "");

        }

        /// <summary>
        /// Callback passed to TestTerminal. It maps the flag to the status word "success" or
        /// "error" and appends to the current run's list.
        /// </summary>
        private void AddMessage(Boolean statusCodeIsSuccess, String message)
        {
            messages.Add(new TerminalTestModel
            {
                StatusCode = statusCodeIsSuccess ? "success" : "error",
                Description = message
            });
        }
        /// <summary>
        /// Runs the device test on a worker thread; the grid shows its messages when it ends, and
        /// the card number is kept for the next test.
        /// </summary>
        private void btnAccept_Click(object sender, RoutedEventArgs e)
        {
            // No buttons are disabled, so this flag is the only guard against overlapping runs.
            if (testing)
                return;

            testing = true;
            messages = new List<TerminalTestModel>();
            // Clears the previous run's rows before a new list is filled.
            dtGrid.ItemsSource = null;
            cardNumber = txtCardNumber.Text.Trim();
            // Saved at once, so the next dialog opens with this number.
            Settings.Default.TestCardNumber = cardNumber;
            Settings.Default.Save();

            System.Threading.Thread progressThread = new System.Threading.Thread(ProgressThread);
            progressThread.IsBackground = true;
            progressThread.Start();

            System.Threading.Thread testThread = new System.Threading.Thread(() =>
            {
                new TerminalJobsService().TestTerminal(terminal.Id, cardNumber, AddMessage);
                // Cleared before binding so the progress loop stops; the grid is set through its
                // dispatcher because this code runs off the UI thread.
                testing = false;
                dtGrid.Dispatcher.Invoke(() => dtGrid.ItemsSource = messages);
            });
            testThread.IsBackground = true;
            testThread.Start();
        }
    }
}
