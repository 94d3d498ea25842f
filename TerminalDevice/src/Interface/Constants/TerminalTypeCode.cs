/*
 * String codes, one per terminal vendor or model variant; Dahua and DahuaAutoReg are distinct
 * values.
 */
namespace TerminalDevice.Interface.Constants
{
    public sealed class TerminalTypeCode
    {
        public const string ZKTecoBW = "zktecoBw";
        public const string ZKTecoTFT = "zktecoTft";
        public const string GeoVision = "geoVision";
        public const string Dahua = "dahua";
        public const string DahuaAutoReg = "dahuaAutoReg";
    }
}
