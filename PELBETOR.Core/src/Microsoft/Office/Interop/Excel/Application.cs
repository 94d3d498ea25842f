/*
 * Declares the part of Excel's Application object that the program calls, as a COM dispatch
 * interface. Each member is reached through IDispatch by its DispId rather than by its name, and
 * the runtime supplies the bodies. The CoClass attribute lets new Application() create
 * ApplicationClass, whose GUID names Excel's COM class, and the program then works with that
 * instance through this interface. From here, Workbooks and Windows lead to the other declared
 * interfaces, and ActiveWindow leads to Window.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
	/// <summary>
	/// Excel itself; new Application() starts Excel through COM, so it needs Excel installed.
	/// </summary>
	[ComImport]
	[Guid("000208D5-0000-0000-C000-000000000046")]
	[TypeIdentifier]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	[CoClass(typeof(ApplicationClass))]
	public interface Application
	{
		[DispId(759)]
		Window ActiveWindow
		{
			[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
			[DispId(759)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		/// <summary>
		/// Setting DisplayAlerts to false stops Excel from showing its prompts, such as the one
		/// before overwriting an existing file in SaveAs.
		/// </summary>
		[DispId(343)]
		bool DisplayAlerts
		{
			[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
			[DispId(343)]
			get;
			[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
			[DispId(343)]
			set;
		}

		[DispId(344)]
		bool DisplayFormulaBar
		{
			[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
			[DispId(344)]
			get;
			[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
			[DispId(344)]
			set;
		}

		[DispId(924)]
		string StandardFont
		{
			[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
			[DispId(924)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
			[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
			[DispId(924)]
			[param: In]
			[param: MarshalAs(UnmanagedType.BStr)]
			set;
		}

		[DispId(925)]
		double StandardFontSize
		{
			[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
			[DispId(925)]
			get;
			[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
			[DispId(925)]
			set;
		}

		[DispId(430)]
		Windows Windows
		{
			[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
			[DispId(430)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		[DispId(572)]
		Workbooks Workbooks
		{
			[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
			[DispId(572)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		/// <summary>
		/// Excel converts at 72 points per inch, so 2.54 centimeters give 72 points and 1
		/// centimeter gives about 28.35.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(1086)]
		double CentimetersToPoints([In] double Centimeters);

		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(302)]
		void Quit();
	}

	/// <summary>
	/// The COM class behind Application.
	/// </summary>
	[ComImport]
	[Guid("00024500-0000-0000-C000-000000000046")]
	[ClassInterface(ClassInterfaceType.None)]
	public class ApplicationClass
	{
	}
}
