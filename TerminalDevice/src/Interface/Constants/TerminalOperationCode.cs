/*
 * Operation codes as camelCase string constants, the values that TerminalException.OperationCode
 * is documented to hold.
 */
namespace TerminalDevice.Interface.Constants
{
    public sealed class TerminalOperationCode
    {
        public const string SyncSuccess = "syncSuccess";

        /// <summary>
        /// Every code from here on names a failed operation, and each value ends in "Error";
        /// SyncSuccess above is the only success code.
        /// </summary>
        public const string Sdk = "sdkError";
        public const string Connection = "connectionError";
        public const string TimeSync = "timeSyncError";
        public const string LogsLoad = "logsLoadError";
        public const string LogsClear = "logsClearError";
        public const string PhotosLoad = "photosLoadError";

        public const string UpdateUserCard = "updateUserCardError";
        public const string UpdateUser = "updateUserError";
        public const string DeleteUser = "deleteUserError";

        public const string InputCodeConfig = "inputCodeConfigError";
        public const string InputCodeParse = "inputCodeParseError";
    }
}
