using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Outlook;

namespace Microsoft.Office.Interop.Outlook
{
	/// <summary>Provides access to the Recipient list which represents a collection of Recipient.</summary>
	[TypeIdentifier]
	[Guid("0006303B-0000-0000-C000-000000000046")]
	[ComImport]
	[DefaultMember("Item")]
	public interface Recipients : IEnumerable
	{
		/// <summary>
		/// Adds a recipient by name or address and returns it, so its Type can be set next.
		/// </summary>
		[DispId(111)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		Recipient Add([In][MarshalAs(UnmanagedType.BStr)] string Name);
	}
}
