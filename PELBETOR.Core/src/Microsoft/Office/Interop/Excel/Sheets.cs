/*
 * Sheet collection with one read-only indexer on DispId 0 that takes a VARIANT index. It returns
 * an IDispatch object, so the result must be cast or used late-bound.
 */
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
	[ComImport]
	[Guid("000208D7-0000-0000-C000-000000000046")]
	[TypeIdentifier]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface Sheets : IEnumerable
	{
		[IndexerName("_Default")]
		[DispId(0)]
		object this[[In][MarshalAs(UnmanagedType.Struct)] object Index]
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(0)]
			[return: MarshalAs(UnmanagedType.IDispatch)]
			get;
		}
	}
}
