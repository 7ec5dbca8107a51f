/*
 * COM interop declaration of Outlook's attachment collection, reduced to an enumerable with one
 * Add call. TypeIdentifier lets this local interface be treated as equivalent to the interop
 * assembly's type with the same GUID.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Outlook;


namespace Microsoft.Office.Interop.Outlook
{
	/// <summary>Provides methods for working with attachments.</summary>
	[ComImport]
	[TypeIdentifier]
	[Guid("0006303C-0000-0000-C000-000000000046")]
	[DefaultMember("Item")]
	public interface Attachments : System.Collections.IEnumerable
	{
		/// <summary>
		/// Only Source is required; Type, Position and DisplayName are optional VARIANT arguments
		/// that callers may leave out.
		/// </summary>
		[DispId(101)]
		[return: MarshalAs(UnmanagedType.Interface)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		Attachment Add([In][MarshalAs(UnmanagedType.Struct)] object Source, [In][Optional][MarshalAs(UnmanagedType.Struct)] object Type, [In][Optional][MarshalAs(UnmanagedType.Struct)] object Position, [In][Optional][MarshalAs(UnmanagedType.Struct)] object DisplayName);
	}
}
