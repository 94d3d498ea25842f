/*
 * A named shift schedule made of day slots, with the cycle length derived from the highest slot
 * index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
namespace PELBETOR.Core.Modules
{
    public class ShiftScheduleModel
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public IEnumerable<ShiftScheduleDayModel> ShiftScheduleDays { get; set; }
        public int CycleDays
        {
            get
            {
                // The cycle length is the highest Index, not the count, so indexes 1 to 7 give 7.
                // Max throws on an empty collection, and this also throws when ShiftScheduleDays
                // is null.
                return ShiftScheduleDays.Max((q) => q.Index);
            }
        }
        public DateTime CreatedDate { get; set; }
        public DateTime ModifiedDate { get; set; }
    }
}
