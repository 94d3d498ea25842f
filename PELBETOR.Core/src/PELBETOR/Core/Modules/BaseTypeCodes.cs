/*
 * Holds fixed string codes for permission kinds and terminal device kinds as static readonly
 * fields on two sealed classes, so callers compare against one shared value.
 */
namespace PELBETOR.Core.Modules
{
    public sealed class PermissionTypeCode
    {
        public static readonly string Records = "records";
        public static readonly string Administration = "administration";
    }
    public sealed class TerminalTypeCode
    {
        public static readonly string Dahua = "dahua";
        public static readonly string ZKTecoTFT = "zkteco_tft";
        public static readonly string ZKTecoBW = "zkteco_bw";
    }
}
