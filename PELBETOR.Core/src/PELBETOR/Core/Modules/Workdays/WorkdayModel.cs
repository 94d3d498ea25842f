using System;
using System.Collections.Generic;
using System.Linq;

namespace PELBETOR.Core.Modules.Workdays
{
	/// <summary>
	/// Work day model
	/// </summary>
	public class WorkdayModel
	{
		/// <summary>
		/// Id. Unique automatically generated value.
		/// </summary>
		public Guid Id { get; set; }
		/// <summary>
		/// Employee details
		/// </summary>
		public EmployeeModel Employee { get; set; }
		/// <summary>
		/// Work Day Shift
		/// </summary>
		public WorkdayShiftModel WorkdayShift { get; set; }
		/// <summary>
		/// Work code lookup. Required.
		/// </summary>
		public LookupItem WorkCode { get; set; }
		/// <summary>
		/// Work start time
		/// </summary>
		public DateTime WorkStartTime { get; set; }
		/// <summary>
		/// Work end time
		/// </summary>
		public DateTime WorkEndTime { get; set; }
		/// <summary>
		/// Check-in time from terminal
		/// </summary>
		public DateTime CheckInTime { get; set; }
		/// <summary>
		/// Check-out time from terminal
		/// </summary>
		public DateTime CheckOutTime { get; set; }
		/// <summary>
		/// Indicates whether overtime should be calculated
		/// </summary>
		public bool CalculateOvertime { get; set; }
		/// <summary>
		/// Total night shift time in format hh:mm
		/// </summary>
		public TimeSpan NightShiftTotalTime { get; set; }
		/// <summary>
		/// Total Saturday shift time in format hh:mm
		/// </summary>
		public TimeSpan SaturdayShiftTotalTime { get; set; }
		/// <summary>
		/// Total Sunday shift time in format hh:mm
		/// </summary>
		public TimeSpan SundayShiftTotalTime { get; set; }
		/// <summary>
		/// Total holiday shift time in format hh:mm
		/// </summary>
		public TimeSpan HolidayShiftTotalTime { get; set; }
		/// <summary>
		/// Total holiday time in format hh:mm
		/// </summary>
		public TimeSpan HolidayTime { get; set; }
		/// <summary>
		/// Time between work start time and check-in time.
		/// </summary>
		public TimeSpan LateArrivalTime { get; set; }
		/// <summary>
		/// Late arrival subtraction time
		/// </summary>
		public TimeSpan LateArrivalSubtractionTime { get; set; }
		/// <summary>
		/// Early left work time
		/// </summary>
		public TimeSpan EarlyOutTime { get; set; }
		/// <summary>
		/// Early out subtraction time
		/// </summary>
		public TimeSpan EarlyOutSubtractionTime { get; set; }
		/// <summary>
		/// Under time
		/// </summary>
		public TimeSpan Undertime { get; set; }
		/// <summary>
		/// Over time
		/// </summary>
		public TimeSpan Overtime { get; set; }
		/// <summary>
		/// Indicates whether overtime is outside of shift.
		/// </summary>
		public bool IsOutsideOfShift { get; set; }
		/// <summary>
		/// Total subtraction time
		/// </summary>
		public TimeSpan TotalSubtractionTime { get; set; }
		/// <summary>
		/// Work total time
		/// </summary>
		public TimeSpan WorkTotalTime { get; set; }
		/// <summary>
		/// Absence total time
		/// </summary>
		public TimeSpan AbsenceTotalTime
		{
			get
			{
				// Fractional minutes are summed first and then truncated once, so 10.5 plus 20.7
				// minutes gives 31, not 30. Throws if WorkdayAbsences is null.
				int totalMinutes = (int)WorkdayAbsences.Select(x => x.TotalTime.TotalMinutes).Sum();
				// Rebuilt from whole minutes so seconds never reach the formatted text; 135
				// minutes gives 2 hours 15 minutes.
				int hours = totalMinutes / 60;
				int minutes = totalMinutes % 60;
				return new TimeSpan(hours, minutes, 0);
			}
		}
		/// <summary>
		/// Absences
		/// </summary>
		public IEnumerable<WorkdayAbsenceModel> WorkdayAbsences { get; set; }
		/// <summary>
		/// Indicates whether break-outs are irregular
		/// </summary>
		public bool IsBreakOutsIrregular { get; set; }
		/// <summary>
		/// Break-out total time in format hh:mm
		/// </summary>
		public TimeSpan BreakOutsTotalTime { get; set; }
		/// <summary>
		/// Break outs subtraction time
		/// </summary>
		public TimeSpan BreakOutSubtractionTime { get; set; }
		/// <summary>
		/// Break outs
		/// </summary>
		public IEnumerable<WorkdayAbsenceModel> BreakOuts { get; set; }
		/// <summary>
		/// Business out total time in format hh:mm
		/// </summary>
		public TimeSpan BusinessOutsTotalTime { get; set; }
		/// <summary>
		/// Business out
		/// </summary>
		public IEnumerable<WorkdayAbsenceModel> BusinessOuts { get; set; }
		/// <summary>
		/// Private out total time in format hh:mm
		/// </summary>
		public TimeSpan PrivateOutsTotalTime { get; set; }
		/// <summary>
		/// Private out
		/// </summary>
		public IEnumerable<WorkdayAbsenceModel> PrivateOuts { get; set; }
		/// <summary>
		/// Remarks
		/// </summary>
		public string Remarks { get; set; }
		/// <summary>
		/// Date and time when record is created. Filled automatically when record is saved to database.
		/// </summary>
		public DateTime CreatedDate { get; set; }
		/// <summary>
		/// Date and time when the record was changed. Filled automatically when record is saved to database.
		/// </summary>
		public DateTime? ModifiedDate { get; set; }
		/// <summary>
		/// Break outs formatted with start and end time. Calculated property.
		/// </summary>
		public string BreakOutsFormatted => GetAbsenceFormatted(BreakOuts);
		/// <summary>
		/// Business outs formatted with start and end time. Calculated property.
		/// </summary>
		public string BusinessOutsFormatted => GetAbsenceFormatted(BusinessOuts);
		/// <summary>
		/// Private outs formatted with start and end time. Calculated property.
		/// </summary>
		public string PrivateOutsFormatted => GetAbsenceFormatted(PrivateOuts);
		/// <summary>
		/// Late arrival time in format hh:mm. Calculated property.
		/// </summary>
		public string LateArrivalTimeFormatted => TimeSpanToString(LateArrivalTime);
		/// <summary>
		/// Early out time in format hh:mm. Calculated property.
		/// </summary>
		public string EarlyOutTimeFormatted => TimeSpanToString(EarlyOutTime);
		/// <summary>
		/// Total subtraction time in format hh:mm. Calculated property.
		/// </summary>
		public string TotalSubtractionTimeFormatted => TimeSpanToString(TotalSubtractionTime);
		/// <summary>
		/// Work total time in format hh:mm. Calculated property.
		/// </summary>
		public string WorkTotalTimeFormatted => TimeSpanToString(WorkTotalTime);
		/// <summary>
		/// Overtime in format hh:mm. Calculated property.
		/// </summary>
		public string OvertimeFormatted => TimeSpanToString(Overtime);
		/// <summary>
		/// Absence total time in format hh:mm. Calculated property.
		/// </summary>
		public string AbsenceTotalTimeFormatted => TimeSpanToString(AbsenceTotalTime);
		/// <summary>
		/// Shows only the Hours and Minutes components, so a span of a day or more loses its days:
		/// 25 hours 30 minutes prints as 01:30. Zero and negative spans print as an empty string.
		/// </summary>
		private string TimeSpanToString(TimeSpan timeSpan)
		{
			return timeSpan.TotalMinutes > 0 ? timeSpan.Hours.ToString("D2") + ":" + timeSpan.Minutes.ToString("D2") : "";
		}
		/// <summary>
		/// Builds "first start - last end  (total)" across all items, so gaps between separate
		/// absences are not shown in the range.
		/// </summary>
		private string GetAbsenceFormatted(IEnumerable<WorkdayAbsenceModel> absences)
		{
			// Null and empty both give an empty string, so the formatted properties never throw on
			// a missing list.
			if (absences == null || absences.Count() == 0)
			{
				return "";

			}
			// Start and end come from different items; with overlapping or unordered items they
			// need not belong to the same absence.
			DateTime start = absences.Min(q => q.StartDateTime);
			DateTime end = absences.Max(q => q.EndDateTime);
			// The total is the sum of each item's own duration, not end minus start, so it
			// excludes gaps and counts overlaps twice.
			Double totalMinutes = absences.Select(s => s.TotalTime.TotalMinutes).Sum();
			// Truncated to whole minutes like AbsenceTotalTime; 95.9 minutes gives 01:35.
			TimeSpan total = new TimeSpan((int)totalMinutes / 60, (int)totalMinutes % 60, 0);
			// A start at exactly midnight has a zero time of day and prints as an empty string,
			// leaving " - 08:00".
			return TimeSpanToString(start.TimeOfDay) + " - " + TimeSpanToString(end.TimeOfDay) + "  (" + TimeSpanToString(total) + ")";
		}
	}
}
