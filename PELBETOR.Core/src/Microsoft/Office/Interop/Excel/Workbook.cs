/*
 * Declares the workbook members the program calls through Excel's COM dispatch interface: its
 * Worksheets collection, SaveAs, Close and ExportAsFixedFormat. Optional parameters typed object
 * are marshaled as VARIANTs, so a C# caller can leave them out. Excel then receives them as
 * missing and applies its own defaults.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
	[ComImport]
	[Guid("000208DA-0000-0000-C000-000000000046")]
	[TypeIdentifier]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface Workbook
	{
		/// <summary>
		/// Worksheets returns the Sheets collection type, not a Worksheet, so a single sheet has to
		/// be taken out of that collection.
		/// </summary>
		[DispId(494)]
		Sheets Worksheets
		{
			[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
			[DispId(494)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		/// <summary>
		/// Every argument is optional; an omitted AccessMode keeps the file's mode.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(1925)]
		void SaveAs([In][Optional][MarshalAs(UnmanagedType.Struct)] object Filename, [In][Optional][MarshalAs(UnmanagedType.Struct)] object FileFormat, [In][Optional][MarshalAs(UnmanagedType.Struct)] object Password, [In][Optional][MarshalAs(UnmanagedType.Struct)] object WriteResPassword, [In][Optional][MarshalAs(UnmanagedType.Struct)] object ReadOnlyRecommended, [In][Optional][MarshalAs(UnmanagedType.Struct)] object CreateBackup, [In][Optional][DefaultParameterValue(XlSaveAsAccessMode.xlNoChange)] XlSaveAsAccessMode AccessMode, [In][Optional][MarshalAs(UnmanagedType.Struct)] object ConflictResolution, [In][Optional][MarshalAs(UnmanagedType.Struct)] object AddToMru, [In][Optional][MarshalAs(UnmanagedType.Struct)] object TextCodepage, [In][Optional][MarshalAs(UnmanagedType.Struct)] object TextVisualLayout, [In][Optional][MarshalAs(UnmanagedType.Struct)] object Local);

		/// <summary>
		/// SaveChanges decides whether unsaved changes are written; when it is left out, Excel may
		/// ask the user unless DisplayAlerts is off.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(277)]
		void Close([In][Optional][MarshalAs(UnmanagedType.Struct)] object SaveChanges, [In][Optional][MarshalAs(UnmanagedType.Struct)] object Filename, [In][Optional][MarshalAs(UnmanagedType.Struct)] object RouteWorkbook);

		/// <summary>
		/// Type is the only required argument and picks the format from XlFixedFormatType; From and
		/// To limit which pages are exported.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(2493)]
		void ExportAsFixedFormat([In] XlFixedFormatType Type, [In][Optional][MarshalAs(UnmanagedType.Struct)] object Filename, [In][Optional][MarshalAs(UnmanagedType.Struct)] object Quality, [In][Optional][MarshalAs(UnmanagedType.Struct)] object IncludeDocProperties, [In][Optional][MarshalAs(UnmanagedType.Struct)] object IgnorePrintAreas, [In][Optional][MarshalAs(UnmanagedType.Struct)] object From, [In][Optional][MarshalAs(UnmanagedType.Struct)] object To, [In][Optional][MarshalAs(UnmanagedType.Struct)] object OpenAfterPublish, [In][Optional][MarshalAs(UnmanagedType.Struct)] object FixedFormatExtClassPtr);
	}
}
