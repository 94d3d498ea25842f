/*
 * Defines fixed string codes for sync errors. The class is sealed and has only static read-only
 * fields, and some of these codes are added to the error lists and device exceptions that
 * TerminalJobsService builds.
 */
namespace PELBETOR.Core.Modules.Terminals
{
    /// <summary>
    /// Internal terminal error codes. Used on synchronization.
    /// </summary>
    public sealed class TerminalSyncErrorCode
    {
        public static readonly string SdkNotInstalled = "sdk_not_installed";
        /// <summary>
        /// A sync that cannot connect returns this code followed by ": " and the terminal name.
        /// </summary>
        public static readonly string ConnectionError = "connection_error";
        public static readonly string TerminalNotFound = "terminal_not_found";
        public static readonly string ReadingLogsFailed = "reading_logs_failed";
        public static readonly string ReadingPhotosFailed = "reading_photos_failed";
        public static readonly string UserSyncFailed = "user_sync_failed";
        public static readonly string DeletingUserFailed = "deleting_user_failed";
        public static readonly string SettingFunctionKey = "setting_function_key_failed";
        public static readonly string SyncTimeFailed = "sync_time_failed";
    }
}
