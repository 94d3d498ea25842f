/*
 * Window collection that only exposes the Application object, through DispId 148. Because it is an
 * IEnumerable, it can also be looped over with foreach.
 */
using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
	[ComImport]
	[DefaultMember("_Default")]
	[TypeIdentifier]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	[Guid("00020892-0000-0000-C000-000000000046")]
	public interface Windows : IEnumerable
	{
		[DispId(148)]
		Application Application
		{
			[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.Interface)]
			[DispId(148)]
			get;
		}
	}
}
