using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook
{
	/// <summary>Specifies an Outlook item type.</summary>
	[TypeIdentifier("00062fff-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Outlook.OlItemType")]
	public enum OlItemType
	{
		/// <summary>Specifies a MailItem.</summary>
		olMailItem = 0x0,
		
		/// <summary>Specifies an AppointmentItem.</summary>
		olAppointmentItem = 0x1,
		
		/// <summary>Specifies a ContactItem.</summary>
		olContactItem = 0x2,
		
		/// <summary>Specifies a TaskItem.</summary>
		olTaskItem = 0x3,
		
		/// <summary>Specifies a JournalItem.</summary>
		olJournalItem = 0x4,
		
		/// <summary>Specifies a NoteItem.</summary>
		olNoteItem = 0x5,
		
		/// <summary>Specifies a PostItem.</summary>
		olPostItem = 0x6,
		
		/// <summary>Specifies a DistributionList object. DistributionListItem is obsolete. Use olDistributionListItem instead.</summary>
		olDistributionListItem = 0x7,
		
		/// <summary>Specifies an SMS message.</summary>
		olMobileItemSMS = 0xb,
		
		/// <summary>Specifies an MMS message.</summary>
		olMobileItemMMS = 0xc
	}
}
