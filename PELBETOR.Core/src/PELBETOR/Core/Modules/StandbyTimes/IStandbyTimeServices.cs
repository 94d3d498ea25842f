using System;
using System.Collections.Generic;

namespace PELBETOR.Core.Modules.StandbyTimes
{
    public interface IStandbyTimeServices
    {
        StandbyTimeModel AddStandbyTime(StandbyTimeModel model);
        void DeleteStandbyTime(Guid standbyTimeId);
        StandbyTimeModel UpdateStandbyTime(StandbyTimeModel model);

        /// <summary>
        /// Text filters, a date range and a department are applied together in this overload; an
        /// empty department filters nothing.
        /// </summary>
        IEnumerable<StandbyTimeModel> GetStandbyTimesByQuery(
            string employeeId,
            string firstName,
            string lastName,
            DateTime startDate,
            DateTime endDate,
            Guid departmentId = default(Guid));
        /// <summary>
        /// This overload narrows to one employee by id within a date range.
        /// </summary>
        IEnumerable<StandbyTimeModel> GetStandbyTimesByQuery(
            Guid employeeId,
            DateTime startDate,
            DateTime endDate);
    }
}
