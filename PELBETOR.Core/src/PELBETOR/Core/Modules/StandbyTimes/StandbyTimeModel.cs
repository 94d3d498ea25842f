/*
 * Carries one standby period between the services and their callers: start and end, description,
 * employee and total duration.
 */
using System;

namespace PELBETOR.Core.Modules.StandbyTimes
{
   public class StandbyTimeModel
    {
        public Guid Id { get; set; }

        public DateTime StartDateTime { get; set; }
        public DateTime EndDateTime { get; set; }

        public string Description { get; set; }

        public TimeSpan TotalStandbyTime { get; set; }

        public EmployeeModel Employee { get; set; }
    }
}
