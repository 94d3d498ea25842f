/*
 * Excel fixed-format export quality codes. By enum order, standard is 0 and minimum is 1.
 */
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
	[TypeIdentifier("00020813-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Excel.XlFixedFormatQuality")]
	public enum XlFixedFormatQuality
	{
		xlQualityStandard,
		xlQualityMinimum
	}
}
