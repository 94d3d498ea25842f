using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
	/// <summary>
	/// A picture or drawing on a sheet; only returned, none of its members is used.
	/// </summary>
	[ComImport]
	[Guid("0002443B-0000-0000-C000-000000000046")]
	[TypeIdentifier]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface Shape
	{
	}
}
