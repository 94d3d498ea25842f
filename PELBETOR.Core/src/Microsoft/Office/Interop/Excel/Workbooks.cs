/*
 * Workbook collection that exposes only Add (DispId 181). Template is marked optional, so C#
 * callers may leave it out, and Missing.Value is then passed in its place.
 */
using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
	[ComImport]
	[DefaultMember("_Default")]
	[Guid("000208DB-0000-0000-C000-000000000046")]
	[TypeIdentifier]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface Workbooks : IEnumerable
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(181)]
		[return: MarshalAs(UnmanagedType.Interface)]
		Workbook Add([In][Optional][MarshalAs(UnmanagedType.Struct)] object Template);
	}
}
