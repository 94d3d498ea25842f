using System;

namespace PELBETOR.Core.Modules.Workdays
{
	/// <summary>
	/// Work day short model
	/// </summary>
	public class WorkdayShortModel
	{
		/// <summary>
		/// Id
		/// </summary>
		public Guid Id { get; set; }
		/// <summary>
		/// Employee id
		/// </summary>
		public Guid EmployeeId { get; set; }
		/// <summary>
		/// Date
		/// </summary>
		public DateTime WorkDate { get; set; }
		/// <summary>
		/// Shift
		/// </summary>
		public string ShiftDesignation { get; set; }
		/// <summary>
		/// Work code
		/// </summary>
		public string WorkCodeDesignation { get; set; }
	}
}
