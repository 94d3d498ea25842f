/*
 * Holiday contract that takes a HolidayBindingModel on add and update and returns a
 * HolidayViewModel. GetHoliday has overloads by Guid id, date or name, chosen by the argument's
 * type.
 */
using System;
using System.Collections.Generic;

namespace PELBETOR.Core.Modules.Holidays
{
    public interface IHolidayServices
    {
        HolidayViewModel AddHoliday(HolidayBindingModel model);
        HolidayViewModel UpdateHoliday(Guid holidayId, HolidayBindingModel model);
        void DeleteHoliday(Guid holidayId);
        HolidayViewModel GetHoliday(Guid holidayId);
        HolidayViewModel GetHoliday(DateTime Date);
        HolidayViewModel GetHoliday(string holidayName);
        IEnumerable<HolidayViewModel> GetAllHolidays();
    }
}
