/*
 * Fixed-format export targets by enum order: PDF is 0, XPS is 1.
 */
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
	[TypeIdentifier("00020813-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Excel.XlFixedFormatType")]
	public enum XlFixedFormatType
	{
		xlTypePDF,
		xlTypeXPS
	}
}
