using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook
{
	/// <summary>Represents a recipient of a message.</summary>
	[Guid("00063045-0000-0000-C000-000000000046")]
	[ComImport]
	[TypeIdentifier]
	public interface Recipient
	{
		/// <summary>Returns a value  indicating whether the recipient is a primary organizer of a meeting, required attendee, optional attendee, or meeting resource.</summary>
		[DispId(3093)]
		int Type
		{
			// Holds an OlMailRecipientType value, such as To, CC or BCC, stored as an int.
			[DispId(3093)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
			[DispId(3093)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			[param: In]
			set;
		}
	}
}
