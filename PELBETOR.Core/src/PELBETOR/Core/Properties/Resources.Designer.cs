namespace PELBETOR.Core.Properties {
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("PELBETOR.Core.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string Absences {
            get {
                return ResourceManager.GetString("Absences", resourceCulture);
            }
        }
        
        public static string AbsencesDescription {
            get {
                return ResourceManager.GetString("AbsencesDescription", resourceCulture);
            }
        }
        
        public static string AbsenceTypes {
            get {
                return ResourceManager.GetString("AbsenceTypes", resourceCulture);
            }
        }
        
        public static string Accept {
            get {
                return ResourceManager.GetString("Accept", resourceCulture);
            }
        }
        
        public static string AcceptUppercase {
            get {
                return ResourceManager.GetString("AcceptUppercase", resourceCulture);
            }
        }
        
        public static string BackupRestoreDataNotExported {
            get {
                return ResourceManager.GetString("BackupRestoreDataNotExported", resourceCulture);
            }
        }
        
        public static string BackupRestoreDataNotImported {
            get {
                return ResourceManager.GetString("BackupRestoreDataNotImported", resourceCulture);
            }
        }
        
        public static string BackupRestoreIncompatible {
            get {
                return ResourceManager.GetString("BackupRestoreIncompatible", resourceCulture);
            }
        }
        
        public static string BackupRestoreSuccessfuly {
            get {
                return ResourceManager.GetString("BackupRestoreSuccessfuly", resourceCulture);
            }
        }
        
        public static string BackupRestoreSuccessfulyTitle {
            get {
                return ResourceManager.GetString("BackupRestoreSuccessfulyTitle", resourceCulture);
            }
        }
        
        public static string BackupRestoreValidatePath {
            get {
                return ResourceManager.GetString("BackupRestoreValidatePath", resourceCulture);
            }
        }
        
        public static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }
        
        public static string CardReader {
            get {
                return ResourceManager.GetString("CardReader", resourceCulture);
            }
        }
        
        public static string CheckInCheckOut {
            get {
                return ResourceManager.GetString("CheckInCheckOut", resourceCulture);
            }
        }
        
        public static string DahuaCannotBeInstalled {
            get {
                return ResourceManager.GetString("DahuaCannotBeInstalled", resourceCulture);
            }
        }
        
        public static string Departments {
            get {
                return ResourceManager.GetString("Departments", resourceCulture);
            }
        }
        
        public static string Employees {
            get {
                return ResourceManager.GetString("Employees", resourceCulture);
            }
        }
        
        public static string EmployeesAdd {
            get {
                return ResourceManager.GetString("EmployeesAdd", resourceCulture);
            }
        }
        
        public static string EmployeesDeactivate {
            get {
                return ResourceManager.GetString("EmployeesDeactivate", resourceCulture);
            }
        }
        
        public static string EmployeesDesignation {
            get {
                return ResourceManager.GetString("EmployeesDesignation", resourceCulture);
            }
        }
        
        public static string EmployeesEdit {
            get {
                return ResourceManager.GetString("EmployeesEdit", resourceCulture);
            }
        }
        
        public static string EmployeesUppercase {
            get {
                return ResourceManager.GetString("EmployeesUppercase", resourceCulture);
            }
        }
        
        public static string ErrorInInitalization {
            get {
                return ResourceManager.GetString("ErrorInInitalization", resourceCulture);
            }
        }
        
        public static string ErrorUppercaseBracket {
            get {
                return ResourceManager.GetString("ErrorUppercaseBracket", resourceCulture);
            }
        }
        
        public static string Holidays {
            get {
                return ResourceManager.GetString("Holidays", resourceCulture);
            }
        }
        
        public static string HomePage {
            get {
                return ResourceManager.GetString("HomePage", resourceCulture);
            }
        }
        
        public static string LicenceClientId {
            get {
                return ResourceManager.GetString("LicenceClientId", resourceCulture);
            }
        }
        
        public static string LicenceEnterLicence {
            get {
                return ResourceManager.GetString("LicenceEnterLicence", resourceCulture);
            }
        }
        
        public static string LicenceEnterMasterKey {
            get {
                return ResourceManager.GetString("LicenceEnterMasterKey", resourceCulture);
            }
        }
        
        public static string LicenceLicenceKey {
            get {
                return ResourceManager.GetString("LicenceLicenceKey", resourceCulture);
            }
        }
        
        public static string LicenceMasterKey {
            get {
                return ResourceManager.GetString("LicenceMasterKey", resourceCulture);
            }
        }
        
        public static string LicenceMasterKeyNotValid {
            get {
                return ResourceManager.GetString("LicenceMasterKeyNotValid", resourceCulture);
            }
        }
        
        public static string LicenceMasterKeyRules {
            get {
                return ResourceManager.GetString("LicenceMasterKeyRules", resourceCulture);
            }
        }
        
        public static string LicenceNotCorrect {
            get {
                return ResourceManager.GetString("LicenceNotCorrect", resourceCulture);
            }
        }
        
        public static string LicenceSendClientIdToEmail {
            get {
                return ResourceManager.GetString("LicenceSendClientIdToEmail", resourceCulture);
            }
        }
        
        public static string LoginEnterPassword {
            get {
                return ResourceManager.GetString("LoginEnterPassword", resourceCulture);
            }
        }
        
        public static string LoginPassword {
            get {
                return ResourceManager.GetString("LoginPassword", resourceCulture);
            }
        }
        
        public static string LoginWrongPassword {
            get {
                return ResourceManager.GetString("LoginWrongPassword", resourceCulture);
            }
        }
        
        public static string PleaseWait {
            get {
                return ResourceManager.GetString("PleaseWait", resourceCulture);
            }
        }
        
        public static string Ready {
            get {
                return ResourceManager.GetString("Ready", resourceCulture);
            }
        }
        
        public static string RunInAdminMode {
            get {
                return ResourceManager.GetString("RunInAdminMode", resourceCulture);
            }
        }
        
        public static string Shifts {
            get {
                return ResourceManager.GetString("Shifts", resourceCulture);
            }
        }
        
        public static string ShiftSchedules {
            get {
                return ResourceManager.GetString("ShiftSchedules", resourceCulture);
            }
        }
        
        public static string ShiftsDesignation {
            get {
                return ResourceManager.GetString("ShiftsDesignation", resourceCulture);
            }
        }
        
        public static string ShiftsName {
            get {
                return ResourceManager.GetString("ShiftsName", resourceCulture);
            }
        }
        
        public static string SqlServerInstallManual {
            get {
                return ResourceManager.GetString("SqlServerInstallManual", resourceCulture);
            }
        }
        
        public static string SqlServerNotRecognized {
            get {
                return ResourceManager.GetString("SqlServerNotRecognized", resourceCulture);
            }
        }
        
        public static string SqlServerNotRunning {
            get {
                return ResourceManager.GetString("SqlServerNotRunning", resourceCulture);
            }
        }
        
        public static string SqlServerRun {
            get {
                return ResourceManager.GetString("SqlServerRun", resourceCulture);
            }
        }
        
        public static string SqlServerRunningManual {
            get {
                return ResourceManager.GetString("SqlServerRunningManual", resourceCulture);
            }
        }
        
        public static string StandbyTimes {
            get {
                return ResourceManager.GetString("StandbyTimes", resourceCulture);
            }
        }
        
        public static string StandbyTimesDescription {
            get {
                return ResourceManager.GetString("StandbyTimesDescription", resourceCulture);
            }
        }
        
        public static string StatusProcessing {
            get {
                return ResourceManager.GetString("StatusProcessing", resourceCulture);
            }
        }
        
        public static string StatusReady {
            get {
                return ResourceManager.GetString("StatusReady", resourceCulture);
            }
        }
        
        public static string Terminal {
            get {
                return ResourceManager.GetString("Terminal", resourceCulture);
            }
        }
        
        public static string TerminalCheckInCheckOuts {
            get {
                return ResourceManager.GetString("TerminalCheckInCheckOuts", resourceCulture);
            }
        }
        
        public static string TerminalCheckInCheckOutsDescription {
            get {
                return ResourceManager.GetString("TerminalCheckInCheckOutsDescription", resourceCulture);
            }
        }
        
        public static string TerminalDownloadData {
            get {
                return ResourceManager.GetString("TerminalDownloadData", resourceCulture);
            }
        }
        
        public static string TerminalLoadingData {
            get {
                return ResourceManager.GetString("TerminalLoadingData", resourceCulture);
            }
        }
        
        public static string TerminalLogs {
            get {
                return ResourceManager.GetString("TerminalLogs", resourceCulture);
            }
        }
        
        public static string Terminals {
            get {
                return ResourceManager.GetString("Terminals", resourceCulture);
            }
        }
        
        public static string TerminalSyncData {
            get {
                return ResourceManager.GetString("TerminalSyncData", resourceCulture);
            }
        }
        
        public static string TryInstallSDKManually {
            get {
                return ResourceManager.GetString("TryInstallSDKManually", resourceCulture);
            }
        }
        
        public static string UserActivites {
            get {
                return ResourceManager.GetString("UserActivites", resourceCulture);
            }
        }
        
        public static string Users {
            get {
                return ResourceManager.GetString("Users", resourceCulture);
            }
        }
        
        public static string VerificationCard {
            get {
                return ResourceManager.GetString("VerificationCard", resourceCulture);
            }
        }
        
        public static string VerificationExternalReader {
            get {
                return ResourceManager.GetString("VerificationExternalReader", resourceCulture);
            }
        }
        
        public static string VerificationFP {
            get {
                return ResourceManager.GetString("VerificationFP", resourceCulture);
            }
        }
        
        public static string VerificationPass {
            get {
                return ResourceManager.GetString("VerificationPass", resourceCulture);
            }
        }
        
        public static string VerificationPIN {
            get {
                return ResourceManager.GetString("VerificationPIN", resourceCulture);
            }
        }
        
        public static string VerificationTerminal {
            get {
                return ResourceManager.GetString("VerificationTerminal", resourceCulture);
            }
        }
        
        public static string WorkCodes {
            get {
                return ResourceManager.GetString("WorkCodes", resourceCulture);
            }
        }
        
        public static string WorkdayCalculating {
            get {
                return ResourceManager.GetString("WorkdayCalculating", resourceCulture);
            }
        }
        
        public static string Workdays {
            get {
                return ResourceManager.GetString("Workdays", resourceCulture);
            }
        }
        
        public static string WorkdaysDescription {
            get {
                return ResourceManager.GetString("WorkdaysDescription", resourceCulture);
            }
        }
        
        public static string ZkTecoCannotBeInstalled {
            get {
                return ResourceManager.GetString("ZkTecoCannotBeInstalled", resourceCulture);
            }
        }
    }
}
