/*
 * Holds a start and an end timestamp as one settable pair.
 */
using System;

namespace PELBETOR.Core.Modules.Workdays
{
	internal class DateTimePeriod
	{
		public DateTime StartDateTime { get; set; }
		public DateTime EndDateTime { get; set; }
	}
}
