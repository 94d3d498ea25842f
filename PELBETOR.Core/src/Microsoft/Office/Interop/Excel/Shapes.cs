/*
 * Exposes a sheet's shape collection. _Default is the DispId 0 member and fetches one shape by a
 * VARIANT index, while AddPicture inserts a picture from a file.
 */
using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Excel
{
	[DefaultMember("_Default")]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	[Guid("0002443A-0000-0000-C000-000000000046")]
	[TypeIdentifier]
	[ComImport]
	public interface Shapes : IEnumerable
	{
		[DispId(0)]
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		Shape _Default([In][MarshalAs(UnmanagedType.Struct)] object Index);

		/// <summary>
		/// The two flags are MsoTriState values rather than bool. Position and size are
		/// single-precision floats.
		/// </summary>
		[DispId(1723)]
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		Shape AddPicture([In][MarshalAs(UnmanagedType.BStr)] string Filename, [In] MsoTriState LinkToFile, [In] MsoTriState SaveWithDocument, [In] float Left, [In] float Top, [In] float Width, [In] float Height);
	}
}
