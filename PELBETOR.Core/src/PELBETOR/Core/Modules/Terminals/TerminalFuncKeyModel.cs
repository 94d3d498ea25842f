namespace PELBETOR.Core.Modules.Terminals
{
    /// <summary>
    /// Function Key Model
    /// </summary>
    public class TerminalFuncKeyModel
    {
        /// <summary>
        /// Key number on the device, paired with the absence type it starts.
        /// </summary>
        public int FuncKey { get; set; }
        public LookupItem AbsenceType { get; set; }
    }
}
