/*
 * Input carrying a holiday's name, date and active flag for adding or updating holidays.
 */
using System;

namespace PELBETOR.Core.Modules.Holidays
{
    public class HolidayBindingModel
    {
        public String Name { get; set; }
        public DateTime Date { get; set; }
        public Boolean IsActive { get; set; }
    }
}
