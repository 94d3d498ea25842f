using System;

namespace PELBETOR.Core.Modules.Workdays
{
	/// <summary>
	/// Work day absence model
	/// </summary>
	public class WorkdayAbsenceModel
	{
		/// <summary>
		/// Id
		/// </summary>
		public Guid Id { get; set; }
		/// <summary>
		/// Work day id
		/// </summary>
		public Guid WorkdayId { get; set; }
		/// <summary>
		/// Department
		/// </summary>
		public string DepartmentDesignation { get; set; }
		/// <summary>
		/// Employee id
		/// </summary>
		public string EmployeeId { get; set; }
		/// <summary>
		/// Person id
		/// </summary>
		public string PersonId { get; set; }
		/// <summary>
		/// Employee first and last name
		/// </summary>
		public string EmployeeFullName { get; set; }
		/// <summary>
		/// Shift
		/// </summary>
		public LookupItem Shift { get; set; }
		/// <summary>
		/// Start time
		/// </summary>
		public DateTime StartDateTime { get; set; }
		/// <summary>
		/// End time
		/// </summary>
		public DateTime EndDateTime { get; set; }
		/// <summary>
		/// Total work time
		/// </summary>
		public TimeSpan TotalTime
		{
			// Not clamped: an end before the start gives a negative span, and default dates give
			// zero.
			get
			{
				// Spans midnight correctly only when both values carry their real dates.
				return EndDateTime - StartDateTime;
			}
		}
		/// <summary>
		/// Workday absence type
		/// </summary>
		public LookupItem WorkdayAbsenceType { get; set; }
		/// <summary>
		/// Indicates if absence is part of work day
		/// </summary>
		public bool IsPartOfWorkday { get; set; }
		/// <summary>
		/// Indicates remarks
		/// </summary>
		public string Remarks { get; set; }
	}
}
