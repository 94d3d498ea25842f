/*
 * Declares the part of the Excel page setup COM interface that this program uses: four margins,
 * orientation, zoom and fit-to-pages counts. Calls go through IDispatch by the DispId on each
 * accessor, so those numbers must match Excel's. TypeIdentifier lets this local copy count as
 * equivalent to the interop type.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
	[ComImport]
	[Guid("000208B4-0000-0000-C000-000000000046")]
	[TypeIdentifier]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface PageSetup
	{
		/// <summary>
		/// Margins are doubles. Their DispIds run left 999, right 1000, top 1001 and bottom 1002,
		/// and the property and both of its accessors carry the same id.
		/// </summary>
		[DispId(1002)]
		double BottomMargin
		{
			[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
			[DispId(1002)]
			get;
			[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
			[DispId(1002)]
			set;
		}

		/// <summary>
		/// Marshaled as a VARIANT in both directions, so it is typed object and can hold more than
		/// one kind of value. FitToPagesWide below works the same way.
		/// </summary>
		[DispId(1013)]
		object FitToPagesTall
		{
			[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
			[DispId(1013)]
			[return: MarshalAs(UnmanagedType.Struct)]
			get;
			[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
			[DispId(1013)]
			[param: In]
			[param: MarshalAs(UnmanagedType.Struct)]
			set;
		}

		[DispId(1014)]
		object FitToPagesWide
		{
			[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
			[DispId(1014)]
			[return: MarshalAs(UnmanagedType.Struct)]
			get;
			[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
			[DispId(1014)]
			[param: In]
			[param: MarshalAs(UnmanagedType.Struct)]
			set;
		}

		[DispId(999)]
		double LeftMargin
		{
			[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
			[DispId(999)]
			get;
			[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
			[DispId(999)]
			set;
		}

		/// <summary>
		/// Typed by XlPageOrientation, so the value crosses as a number: 1 for portrait, 2 for
		/// landscape.
		/// </summary>
		[DispId(134)]
		XlPageOrientation Orientation
		{
			[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
			[DispId(134)]
			get;
			[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
			[DispId(134)]
			set;
		}

		[DispId(1000)]
		double RightMargin
		{
			[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
			[DispId(1000)]
			get;
			[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
			[DispId(1000)]
			set;
		}

		[DispId(1001)]
		double TopMargin
		{
			[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
			[DispId(1001)]
			get;
			[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
			[DispId(1001)]
			set;
		}

		/// <summary>
		/// Backed by a VARIANT object, like the fit-to-pages pair.
		/// </summary>
		[DispId(663)]
		object Zoom
		{
			[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
			[DispId(663)]
			[return: MarshalAs(UnmanagedType.Struct)]
			get;
			[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
			[DispId(663)]
			[param: In]
			[param: MarshalAs(UnmanagedType.Struct)]
			set;
		}
	}
}
