/*
 * Holiday data returned to callers: key, name, date, an active flag, and creation and modification
 * times.
 */
using PELBETOR.Data;
using System;

namespace PELBETOR.Core.Modules.Holidays
{
    public class HolidayViewModel
    {
        public Guid Id { get; set; }
        public String Name { get; set; }
        public DateTime Date { get; set; }
        public Boolean IsActive { get; set; }
        public DateTime CreatedDate { get; set; }
        public DateTime ModifiedDate { get; set; }

    }
}
