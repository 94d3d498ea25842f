/*
 * Startup window that prepares the machine and starts the background work. The constructor first
 * hooks logging for unhandled errors, then checks the licence and stops the app if it is not valid
 * and not accepted. If the licence passes, it builds the window and copies two device SDKs into
 * the Windows system folders when they are missing. It then makes sure the local SQL Express
 * service is running and sets the session user and flags. Last, it starts one thread that saves
 * two licence-derived parameters and another that syncs terminals in an endless loop. Closing this
 * window shuts down the whole application.
 */
using PELBETOR.Core.Modules;
using PELBETOR.Core.Modules.Terminals;
using PELBETOR.Core.Modules.Workdays;
using PELBETOR.Core.Properties;
using PELBETOR.WPF.Properties;
using PELBETOR.WPF.Views;
using System;
using System.Diagnostics;
using System.IO;
using System.ServiceProcess;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace PELBETOR.WPF
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// The error handlers are attached before anything else, so a failure in the licence check,
        /// the SDK copies or the service check is logged through them. InitializeComponent runs
        /// only on the licence-accepted path, so the window has no content when the app is shut
        /// down early.
        /// </summary>
        public MainWindow()
        {
            // Зареждане на обработчиците на грешки
            Dispatcher.UnhandledException += OnDispatcherUnhandledException;
            // This handler sees unhandled exceptions from any thread, including the two worker
            // threads started below. It can only log them, because it cannot stop the process from
            // ending.
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
            Application.Current.DispatcherUnhandledException += Current_DispatcherUnhandledException;
            // Faulted tasks whose exceptions were never read are reported here when they are
            // collected. This handler only logs them.
            TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;

            // Проверка на лиценза
            try
            {
                LicenceDialog licenceDialog = new LicenceDialog();
                // Because && short-circuits, the dialog is shown only when the stored licence is
                // not valid. ShowDialog returns a nullable bool, so both false and null, such as a
                // window closed without a result, count as refusal.
                if ((!licenceDialog.IsLicenceValid()) && (licenceDialog.ShowDialog() != true))
                {
                    // Shutdown is requested and the constructor then returns normally. No
                    // components are loaded and no threads are started.
                    Application.Current.Shutdown();
                }
                else
                {
                    // Зареждане на компонентите
                    InitializeComponent();

                    // Инсталиране на SDK ако е необхотимо
                    CheckZkTecoSdk();
                    // The two SDK checks catch their own errors and only show a message, so
                    // startup goes on without the SDK. The SQL check can request a shutdown.
                    CheckDahuaSdk();
                    CheckSqlServer();

                    // Попълване на факт.ИД на потребителя
                    AppData.User = new UserModel() { UserName = "Administrator", UserType = UserType.Admin };
                    // This reads the flag once at startup into shared app state. A later change to
                    // the parameter is not seen until the next start.
                    AppData.IncludePersonId = AppParameter.GetBitValue(AppParameterCode.IncludePersonId);

                    // Стартиране на нишка за запазване в базата данни на начина за времево обозначение и SYNC DATE и TIME
                    Thread thread = new Thread(() => SaveAppParametersThread(licenceDialog.TimeDesignation, licenceDialog.TimeSyncDateTime));
                    // This thread keeps its default foreground setting, so the process waits for
                    // the two saves to finish even after Shutdown. The lambda reads the licence
                    // dialog's properties on the new thread, after the constructor has moved on.
                    thread.Start();

                    // The terminals are synced by this background thread alone; the Terminals
                    // screen only marks a terminal for the next sync.
                    Thread terminalSyncThread = new Thread(TerminalSyncThread);
                    // Marked as a background thread, so its endless loop does not keep the process
                    // alive once the application shuts down.
                    terminalSyncThread.IsBackground = true;
                    terminalSyncThread.Start();
                }
            }
            catch (Exception ex)
            {
                // Any exception from the steps above ends up here, including one from
                // InitializeComponent or a parameter read. The inner exception is joined as text,
                // and a null inner exception adds nothing after the newline.
                MessageBox.Show(ex.Message + "\n" + ex.InnerException, PELBETOR.Core.Properties.Resources.ErrorInInitalization,
                    MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.ServiceNotification);
                Application.Current.Shutdown();
                return;
            }
        }

        /// <summary>
        /// Запис на факт.начин на времево обозначение и синхр.дата и час
        /// </summary>
        /// <param name="timeDesignation"></param>
        /// <param name="syncDateTime"></param>
        private void SaveAppParametersThread(string timeDesignation, string syncDateTime)
        {
            // Only StringValue carries data in both records. The bit and decimal fields are set to
            // false and 0.
            AppParameterModel appParameter1 = new AppParameterModel()
            {
                Code = AppParameterCode.TimeDesignation,
                BitValue = false,
                DecimalValue = 0,
                StringValue = timeDesignation
            };

            AppParameterModel appParameter2 = new AppParameterModel()
            {
                Code = AppParameterCode.TimeSyncDateTime,
                BitValue = false,
                DecimalValue = 0,
                StringValue = syncDateTime
            };

            // The two saves run in order. If the first one throws, the second is skipped. Nothing
            // here catches the exception, so it reaches the AppDomain handler registered in the
            // constructor.
            AppParameter.SetAppParameter(appParameter1);
            AppParameter.SetAppParameter(appParameter2);
        }

        /// <summary>
        /// Syncs every active terminal and then turns the new logs into workdays, then waits
        /// download_interval minutes (read again each time, so a changed setting applies to the
        /// next wait) and starts over. A failed round is logged and the next one runs as usual.
        /// </summary>
        private void TerminalSyncThread()
        {
            // This loop has no exit. The thread ends only when the process ends, which its
            // background flag allows.
            while (true)
            {
                try
                {
                    TerminalJobsService terminalJobsService = new TerminalJobsService();
                    // The terminal list is fetched again each round, so terminals added or removed
                    // between rounds are picked up. A new jobs service is also created for each
                    // round.
                    foreach (TerminalModel terminal in new TerminalServices(Settings.Default.OLAP_QL, Settings.Default.RANX_LKP).GetAllTerminals())
                    {
                        // All terminals share one try block. If any terminal throws, the terminals
                        // after it and the workday calculation are skipped until the next round.
                        terminalJobsService.SyncTerminal(terminal.Id);
                    }
                    // This runs only after every terminal in the round has synced, so it works on
                    // the logs that were just downloaded.
                    new WorkdayServices().CalculateWorkdaysFromNewLogs();
                }
                catch (Exception ex)
                {
                    // Errors are logged under the terminal category, not the app category used by
                    // the global handlers.
                    SolvatorLogger.LogError(LogErrorType.Terminal, ex);
                }
                // The wait sits outside the try block and is at least one minute. A stored
                // interval of 0 or 0.5 waits 1 minute, a negative one also waits 1, and 30 waits
                // 30.
                Thread.Sleep(TimeSpan.FromMinutes(Math.Max(1, (double)AppParameter.GetDecimalValue(AppParameterCode.DownloadInterval))));
            }
        }

        /// <summary>
        /// При затваряне на прозореца тогава спира ЕВРО365
        /// </summary>
        /// <param name="e"></param>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);
            // This ends the whole application, not just this window, whatever other windows are
            // open. Because the sync thread is a background thread, it does not delay the exit.
            Application.Current.Shutdown();
        }

        private void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            SolvatorLogger.LogError(LogErrorType.App, e.Exception);
        }

        private void Current_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // This handler only logs. It leaves Handled as it is, so whether the app keeps running
            // is decided by the handler below.
            SolvatorLogger.LogError(LogErrorType.App, e.Exception);
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject is typed as object. A thrown value that is not an Exception arrives
            // here as null and is logged as null.
            Exception exception = e.ExceptionObject as Exception;
            SolvatorLogger.LogError(LogErrorType.App, exception);
        }

        private void OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            SolvatorLogger.LogError(LogErrorType.App, e.Exception);
            // Setting Handled lets the dispatcher keep running after an exception on the UI
            // thread, instead of ending the app.
            e.Handled = true;
        }

        /// <summary>
        /// Инсталиране ZKTeco SDK if Necessary
        /// </summary>
        private void CheckZkTecoSdk()
        {
            // The decision rests on a single marker file in system32. If it exists, nothing is
            // copied or registered, even when other files of the set are missing.
            string windowsFolderFullName = Environment.GetFolderPath(Environment.SpecialFolder.Windows);
            string file1 = windowsFolderFullName + "\\system32\\usbstd.dll";

            try
            {
                //  Инсталиране на ZKTeco SDK
                if (!File.Exists(file1))
                {
                    var filePath1 = "zkteco_sdk\\commpro.dll";
                    var filePath2 = windowsFolderFullName + "\\system32\\commpro.dll";
                    // The source paths are relative, so they resolve against the process's current
                    // directory, not the application folder. Existing targets are overwritten.
                    File.Copy(filePath1, filePath2, true);

                    var filePath3 = "zkteco_sdk\\comms.dll";
                    var filePath4 = windowsFolderFullName + "\\system32\\comms.dll";
                    File.Copy(filePath3, filePath4, true);

                    var filePath5 = "zkteco_sdk\\plcommpro.dll";
                    var filePath6 = windowsFolderFullName + "\\system32\\plcommpro.dll";
                    File.Copy(filePath5, filePath6, true);

                    var filePath7 = "zkteco_sdk\\plcomms.dll";
                    var filePath8 = windowsFolderFullName + "\\system32\\plcomms.dll";
                    File.Copy(filePath7, filePath8, true);

                    var filePath9 = "zkteco_sdk\\plrscagent.dll";
                    var filePath10 = windowsFolderFullName + "\\system32\\plrscagent.dll";
                    File.Copy(filePath9, filePath10, true);

                    var filePath11 = "zkteco_sdk\\plrscomm.dll";
                    var filePath12 = windowsFolderFullName + "\\system32\\plrscomm.dll";
                    File.Copy(filePath11, filePath12, true);

                    var filePath13 = "zkteco_sdk\\pltcpcomm.dll";
                    var filePath14 = windowsFolderFullName + "\\system32\\pltcpcomm.dll";
                    File.Copy(filePath13, filePath14, true);

                    var filePath15 = "zkteco_sdk\\plusbcomm.dll";
                    var filePath16 = windowsFolderFullName + "\\system32\\plusbcomm.dll";
                    File.Copy(filePath15, filePath16, true);

                    var filePath17 = "zkteco_sdk\\rscagent.dll";
                    var filePath18 = windowsFolderFullName + "\\system32\\rscagent.dll";
                    File.Copy(filePath17, filePath18, true);

                    var filePath19 = "zkteco_sdk\\rscomm.dll";
                    var filePath20 = windowsFolderFullName + "\\system32\\rscomm.dll";
                    File.Copy(filePath19, filePath20, true);

                    var filePath21 = "zkteco_sdk\\tcpcomm.dll";
                    var filePath22 = windowsFolderFullName + "\\system32\\tcpcomm.dll";
                    File.Copy(filePath21, filePath22, true);

                    var filePath23 = "zkteco_sdk\\usbcomm.dll";
                    var filePath24 = windowsFolderFullName + "\\system32\\usbcomm.dll";
                    File.Copy(filePath23, filePath24, true);

                    var filePath25 = "zkteco_sdk\\usbstd.dll";
                    var filePath26 = windowsFolderFullName + "\\system32\\usbstd.dll";
                    // The marker file is copied near the end of the set. If an earlier copy fails,
                    // the marker stays absent and the next start tries the whole set again.
                    File.Copy(filePath25, filePath26, true);

                    var filePath27 = "zkteco_sdk\\zkemkeeper.dll";
                    var filePath28 = windowsFolderFullName + "\\system32\\zkemkeeper.dll";
                    File.Copy(filePath27, filePath28, true);

                    var filePath29 = "zkteco_sdk\\zkemsdk.dll";
                    var filePath30 = windowsFolderFullName + "\\system32\\zkemsdk.dll";
                    File.Copy(filePath29, filePath30, true);

                    // regsvr32 with /s registers the COM component silently, so a failure shows no
                    // dialog and raises no exception here.
                    string args = @"/s """ + windowsFolderFullName + @"\system32\zkemkeeper.dll";
                    Process process = new Process();
                    process.StartInfo.FileName = @"regsvr32.exe";
                    process.StartInfo.Arguments = args;
                    process.StartInfo.UseShellExecute = false;
                    process.StartInfo.CreateNoWindow = true;
                    process.StartInfo.RedirectStandardOutput = true;
                    process.Start();

                    // This blocks the constructor, and with it the UI thread, until the
                    // registration process exits. Its exit code is not checked.
                    process.WaitForExit();
                    process.Close();
                }
            }
            catch
            {
                // Any failure lands here, such as writing into the Windows folder without enough
                // rights. The message adds the full path of the batch file in the application
                // folder.
                string baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
                string autoInstallSdkBatPath = Path.Combine(baseDirectory, "zkteco_sdk", "Auto-install_sdk.bat");
                MessageBox.Show(PELBETOR.Core.Properties.Resources.RunInAdminMode + ":" + Environment.NewLine + autoInstallSdkBatPath, PELBETOR.Core.Properties.Resources.ZkTecoCannotBeInstalled,
                    MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.ServiceNotification);
            }
        }

        /// <summary>
        /// Инсталиране DAHUA SDK if Necessary
        /// </summary>
        private void CheckDahuaSdk()
        {
            // The marker is dhnetsdk.dll in system32 only. When it is present, neither the
            // system32 copies nor the SysWOW64 copies are made.
            string windowsFolderFullName = Environment.GetFolderPath(Environment.SpecialFolder.Windows);
            string file1 = windowsFolderFullName + "\\system32\\dhnetsdk.dll";

            try
            {
                // Инсталиране на DAHUA SDK
                if (!File.Exists(file1))
                {
                    // Copy64 System
                    var filePath1 = "dahua_sdk\\dhnetsdk.dll";
                    var filePath2 = windowsFolderFullName + "\\system32\\dhnetsdk.dll";
                    // The same eleven files are copied to system32 here and to SysWOW64 below.
                    // Existing files are overwritten.
                    File.Copy(filePath1, filePath2, true);

                    var filePath3 = "dahua_sdk\\avnetsdk.dll";
                    var filePath4 = windowsFolderFullName + "\\system32\\avnetsdk.dll";
                    File.Copy(filePath3, filePath4, true);

                    var filePath5 = "dahua_sdk\\dhconfigsdk.dll";
                    var filePath6 = windowsFolderFullName + "\\system32\\dhconfigsdk.dll";
                    File.Copy(filePath5, filePath6, true);

                    var filePath7 = "dahua_sdk\\dhplay.dll";
                    var filePath8 = windowsFolderFullName + "\\system32\\dhplay.dll";
                    File.Copy(filePath7, filePath8, true);

                    var filePath9 = "dahua_sdk\\fisheye.dll";
                    var filePath10 = windowsFolderFullName + "\\system32\\fisheye.dll";
                    File.Copy(filePath9, filePath10, true);

                    var filePath11 = "dahua_sdk\\Infra.dll";
                    var filePath12 = windowsFolderFullName + "\\system32\\Infra.dll";
                    File.Copy(filePath11, filePath12, true);

                    var filePath13 = "dahua_sdk\\IvsDrawer.dll";
                    var filePath14 = windowsFolderFullName + "\\system32\\IvsDrawer.dll";
                    File.Copy(filePath13, filePath14, true);

                    var filePath15 = "dahua_sdk\\Json.dll";
                    var filePath16 = windowsFolderFullName + "\\system32\\Json.dll";
                    File.Copy(filePath15, filePath16, true);

                    var filePath17 = "dahua_sdk\\NetFramework.dll";
                    var filePath18 = windowsFolderFullName + "\\system32\\NetFramework.dll";
                    File.Copy(filePath17, filePath18, true);

                    var filePath19 = "dahua_sdk\\Stream.dll";
                    var filePath20 = windowsFolderFullName + "\\system32\\Stream.dll";
                    File.Copy(filePath19, filePath20, true);

                    var filePath21 = "dahua_sdk\\StreamSvr.dll";
                    var filePath22 = windowsFolderFullName + "\\system32\\StreamSvr.dll";
                    File.Copy(filePath21, filePath22, true);

                    // Copy32 System
                    var filePath127 = "dahua_sdk\\dhnetsdk.dll";
                    // A failure in any copy jumps to the catch, and the remaining copies in both
                    // folders are skipped.
                    var filePath128 = windowsFolderFullName + "\\SysWOW64\\dhnetsdk.dll";
                    File.Copy(filePath127, filePath128, true);

                    var filePath129 = "dahua_sdk\\avnetsdk.dll";
                    var filePath130 = windowsFolderFullName + "\\SysWOW64\\avnetsdk.dll";
                    File.Copy(filePath129, filePath130, true);

                    var filePath131 = "dahua_sdk\\dhconfigsdk.dll";
                    var filePath132 = windowsFolderFullName + "\\SysWOW64\\dhconfigsdk.dll";
                    File.Copy(filePath131, filePath132, true);

                    var filePath133 = "dahua_sdk\\dhplay.dll";
                    var filePath134 = windowsFolderFullName + "\\SysWOW64\\dhplay.dll";
                    File.Copy(filePath133, filePath134, true);

                    var filePath135 = "dahua_sdk\\fisheye.dll";
                    var filePath136 = windowsFolderFullName + "\\SysWOW64\\fisheye.dll";
                    File.Copy(filePath135, filePath136, true);

                    var filePath137 = "dahua_sdk\\Infra.dll";
                    var filePath138 = windowsFolderFullName + "\\SysWOW64\\Infra.dll";
                    File.Copy(filePath137, filePath138, true);

                    var filePath139 = "dahua_sdk\\IvsDrawer.dll";
                    var filePath140 = windowsFolderFullName + "\\SysWOW64\\IvsDrawer.dll";
                    File.Copy(filePath139, filePath140, true);

                    var filePath141 = "dahua_sdk\\Json.dll";
                    var filePath142 = windowsFolderFullName + "\\SysWOW64\\Json.dll";
                    File.Copy(filePath141, filePath142, true);

                    var filePath143 = "dahua_sdk\\NetFramework.dll";
                    var filePath144 = windowsFolderFullName + "\\SysWOW64\\NetFramework.dll";
                    File.Copy(filePath143, filePath144, true);

                    var filePath145 = "dahua_sdk\\Stream.dll";
                    var filePath146 = windowsFolderFullName + "\\SysWOW64\\Stream.dll";
                    File.Copy(filePath145, filePath146, true);

                    var filePath147 = "dahua_sdk\\StreamSvr.dll";
                    var filePath148 = windowsFolderFullName + "\\SysWOW64\\StreamSvr.dll";
                    File.Copy(filePath147, filePath148, true);
                }
            }
            catch
            {
                // Failure only shows a message. Startup continues without this SDK.
                MessageBox.Show(PELBETOR.Core.Properties.Resources.TryInstallSDKManually, PELBETOR.Core.Properties.Resources.DahuaCannotBeInstalled,
                    MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.ServiceNotification);
            }
        }

        /// <summary>
        /// Проверка дали инсталиран, и работи SQL Server
        /// </summary>
        private void CheckSqlServer()
        {
            // The service name is the default named instance of SQL Express. Creating the
            // controller does not check that the service exists.
            string serviceName = "MSSQL$SQLEXPRESS";
            string serviceStatus;
            ServiceController service = new ServiceController(serviceName);
            try
            {
                // Reading Status is where a missing service throws. That exception goes to the
                // outer catch and shows the not-recognized message.
                serviceStatus = service.Status.ToString();
                if (!service.Status.Equals(ServiceControllerStatus.Running))
                {
                    try
                    {
                        service.Start();
                        // WaitForStatus has no timeout here, so startup blocks until the service
                        // reports Running.
                        service.WaitForStatus(ServiceControllerStatus.Running);
                    }
                    catch
                    {
                        // Start failures are caught by this inner block, so the outer catch
                        // handles only failures to read the status.
                        MessageBox.Show(PELBETOR.Core.Properties.Resources.SqlServerRun + Environment.NewLine + Environment.NewLine + PELBETOR.Core.Properties.Resources.SqlServerRunningManual,
                            PELBETOR.Core.Properties.Resources.SqlServerNotRunning, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.ServiceNotification);

                        Application.Current.Shutdown();
                        return;
                    }
                }
            }
            catch
            {
                // Shutdown is requested, and return ends only this check. The constructor's
                // remaining steps still run while the shutdown is pending.
                MessageBox.Show(PELBETOR.Core.Properties.Resources.SqlServerInstallManual,
                    PELBETOR.Core.Properties.Resources.SqlServerNotRecognized, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.ServiceNotification);

                Application.Current.Shutdown();
                return;
            }
        }
    }
}
