/*
 * Manages stored holidays. Each public method takes a unit of work from UnitOfWorkFactory, reads
 * or writes Holiday entities through its generic repository, and maps results to HolidayViewModel
 * through GetHolidayViewModel. Adding and updating both cut the incoming date to midnight and
 * refuse a date already used by another holiday, then copy fields through ChangeHoliday before
 * saving. The lookups return null when nothing matches, whether searched by id, by month and day,
 * or by case-insensitive name.
 */
using PELBETOR.Core.Modules._Shared;
using PELBETOR.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PELBETOR.Core.Modules.Holidays
{
    public class HolidayServices : IHolidayServices
    {

        public HolidayViewModel AddHoliday(HolidayBindingModel model)
        {
            IUnitOfWork unitOfWork = UnitOfWorkFactory.UnitOfWork;

            // The time of day is dropped so the duplicate check compares calendar dates only, the
            // same form ChangeHoliday stores.
            DateTime holidayDate = model.Date.Date;
            Holiday checkExisting = unitOfWork.GenericRepository<Holiday>().Get(q => q.DATE == holidayDate).FirstOrDefault();

            if (checkExisting != null)
            {
                // Thrown before anything is inserted, so a duplicate date leaves the store
                // unchanged.
                throw new Exception(ErrorMessages.HolidayAlreadyExists);
            }

            Holiday holiday = new Holiday();
            // Key and creation time are set only when adding; ChangeHoliday touches neither, so
            // updates keep the original key and CreatedDate.
            holiday.Holiday_PK = Guid.NewGuid();
            holiday.CreatedDate = DateTime.Now;
            
            this.ChangeHoliday(holiday, model);

            unitOfWork.GenericRepository<Holiday>().Insert(holiday);
            unitOfWork.Save();

            return this.GetHolidayViewModel(holiday);
        }

        public HolidayViewModel UpdateHoliday(Guid holidayId, HolidayBindingModel model)
        {
            IUnitOfWork unitOfWork = UnitOfWorkFactory.UnitOfWork;

            Holiday holiday = unitOfWork.GenericRepository<Holiday>().FindById(holidayId);

            DateTime holidayDate = model.Date.Date;

            // The holiday being edited is excluded, so saving it again with its own date passes;
            // only a different holiday on that date causes rejection.
            Holiday checkExisting = unitOfWork.GenericRepository<Holiday>()
                .Get(q => q.DATE==holidayDate && q.Holiday_PK!=holiday.Holiday_PK)
                .FirstOrDefault();

            if (checkExisting != null)
            {
                throw new Exception(ErrorMessages.HolidayAlreadyExists);
            }

            this.ChangeHoliday(holiday, model);
            unitOfWork.GenericRepository<Holiday>().Update(holiday);
            unitOfWork.Save();

            return this.GetHolidayViewModel(holiday);
        }

        public void DeleteHoliday(Guid holidayId)
        {
            IUnitOfWork unitOfWork = UnitOfWorkFactory.UnitOfWork;

            Holiday holiday = unitOfWork.GenericRepository<Holiday>().FindById(holidayId);

            unitOfWork.GenericRepository<Holiday>().Delete(holiday);
            unitOfWork.Save();
        }

        public IEnumerable<HolidayViewModel> GetAllHolidays()
        {
            IUnitOfWork unitOfWork = UnitOfWorkFactory.UnitOfWork;

            Console.WriteLine("PELBETOR");

            // Rows are mapped before sorting, so the order is by the view model's date, earliest
            // first.
            return unitOfWork.GenericRepository<Holiday>().Get().Select(x => this.GetHolidayViewModel(x)).OrderBy(o=>o.Date);
        }

        public HolidayViewModel GetHoliday(Guid holidayId)
        {
            IUnitOfWork unitOfWork = UnitOfWorkFactory.UnitOfWork;

            Holiday holiday = unitOfWork.GenericRepository<Holiday>().FindById(holidayId);

            if(holiday == null)
            {
                return null;
            }

            return this.GetHolidayViewModel(holiday);
        }

        public HolidayViewModel GetHoliday(DateTime Date)
        {
            Date = Date.Date;

            IUnitOfWork unitOfWork = UnitOfWorkFactory.UnitOfWork;

            // Only month and day are compared, ignoring the year: a holiday stored for 1 May 2020
            // is returned when asked for 1 May 2025. If several match, the first the repository
            // yields is used.
            Holiday holiday = unitOfWork.GenericRepository<Holiday>().Get()
                .Where(x=>x.DATE.Month==Date.Month && x.DATE.Day==Date.Day)
                .FirstOrDefault();

            if (holiday == null)
            {
                return null;
            }

            return this.GetHolidayViewModel(holiday);
        }

        public HolidayViewModel GetHoliday(string holidayName)
        {
            IUnitOfWork unitOfWork = UnitOfWorkFactory.UnitOfWork;

            // The argument is trimmed and both sides lowercased, so " New Year " finds a stored
            // "new year"; the stored name itself is compared untrimmed.
            Holiday holiday = unitOfWork.GenericRepository<Holiday>().Get(q => q.Name.ToLower() == holidayName.Trim().ToLower()).FirstOrDefault();

            if (holiday == null)
            {
                return null;
            }

            return this.GetHolidayViewModel(holiday);
        }

        private HolidayViewModel GetHolidayViewModel(Holiday holiday)
        {
            HolidayViewModel holidayViewModel = new HolidayViewModel();
            holidayViewModel.Id = holiday.Holiday_PK;
            holidayViewModel.Date = holiday.DATE;
            holidayViewModel.Name = holiday.Name;
            holidayViewModel.CreatedDate = holiday.CreatedDate;
            holidayViewModel.ModifiedDate = holiday.ModifiedDate;

            return holidayViewModel;
        }

        /// <summary>
        /// Shared by add and update; it stamps ModifiedDate on every call, so a new holiday gets a
        /// ModifiedDate as well as a CreatedDate.
        /// </summary>
        private void ChangeHoliday(Holiday holiday, HolidayBindingModel model)
        {
            holiday.Name = model.Name;
            holiday.DATE = model.Date.Date;
            holiday.ModifiedDate = DateTime.Now;
        }

    }
}
