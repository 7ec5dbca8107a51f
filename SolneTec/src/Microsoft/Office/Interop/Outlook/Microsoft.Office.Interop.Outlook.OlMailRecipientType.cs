using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook
{
	/// <summary>Specifies the recipient type for this message recipient.</summary>
	[TypeIdentifier("00062fff-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Outlook.OlMailRecipientType")]
	public enum OlMailRecipientType
	{
		/// <summary>Specifies the originator.</summary>
		olOriginator = 0x0,
		
		/// <summary>Specifies a To recipient.</summary>
		olTo = 0x1,
		
		/// <summary>Specifies a CC recipient.</summary>
		olCC = 0x2,
		
		/// <summary>Specifies a BCC recipient.</summary>
		olBCC = 0x3
	}
}
