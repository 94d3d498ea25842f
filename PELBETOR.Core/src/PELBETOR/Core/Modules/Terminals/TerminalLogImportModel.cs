/*
 * Carries a batch of punch logs together with a hash string. Each log entry's ToString joins its
 * four fields without separators, for example "12", 1, 2, "x" gives "1212x".
 */
using System.Collections.Generic;

namespace PELBETOR.Core.Modules.Terminals
{
    /// <summary>
    /// Terminal Log Import Model
    /// </summary>
	public class TerminalLogImportModel
	{
		public string hash { get; set; }
		public IEnumerable<TerminalLogImportDataModel> logs { get; set; }
	}

	public class TerminalLogImportDataModel
	{
		public string employee_id { get; set; }
		public int verification_type { get; set; }
		public int key_name { get; set; }
		public string log_datetime { get; set; }
        public override string ToString()
        {
            return employee_id + verification_type + key_name + log_datetime;
        }
    }
}
