/*
 * Page orientation codes used by PageSetup.Orientation: portrait is 1, landscape is 2.
 */
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
	[TypeIdentifier("00020813-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Excel.XlPageOrientation")]
	public enum XlPageOrientation
	{
		xlLandscape = 2,
		xlPortrait = 1
	}
}
