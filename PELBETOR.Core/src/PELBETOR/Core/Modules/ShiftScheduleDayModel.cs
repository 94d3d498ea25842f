/*
 * One slot in a shift schedule cycle, placed by Index, naming the shift and work code for that
 * day.
 */
using System;

namespace PELBETOR.Core.Modules
{
    public class ShiftScheduleDayModel
    {
        public Guid Id { get; set; }
        public int Index { get; set; }
        public LookupItem Shift { get; set; }
        public LookupItem WorkCode { get; set; }
    }
}
