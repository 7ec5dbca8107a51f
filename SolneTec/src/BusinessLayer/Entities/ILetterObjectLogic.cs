
/*
 * Extension methods on IHasEmail build the To, Cc and Bcc recipient collections for a letter. Each
 * one prefers the addresses on the letter's own Email. Only when there is no Email does it fall
 * back to the client's billing addresses, and for To and Cc also to the case-client's invoice
 * addresses when the letter has a case. The collected strings are turned into a
 * MailAddressCollection by MailTools.
 */
namespace SolneTec.BusinessLayer.Entities
{
	public static class ILetterObjectLogic
	{
		public static System.Net.Mail.MailAddressCollection GetEmailTo(this IHasEmail letter)
		{
			var emailList = new System.Collections.Generic.List<string>();
			// An attached Email takes precedence, so the client and case-client addresses are not
			// consulted at all in that case.
			if (letter.Email != null)
			{
				emailList.Add(letter.Email.To);
			}
			else if (letter.Client != null)
			{
				emailList.Add(letter.Client.BillingEmailAddress);
				// The empty Guid means the letter has no case, so no case-client lookup is done
				// and only the billing address is used.
				if (letter.CaseId != System.Guid.Empty)
				{
					var caseClient = CaseClient.GetByClientAndCaseId(letter.Client.Id, letter.CaseId);
					// The lookup may return null; the null-conditional then adds a null entry to
					// the list instead of throwing.
					emailList.Add(caseClient?.SendInvoiceTo);
				}
			}
			return MailTools.StringListToMailAddressCollection(emailList);
		}
		
		public static System.Net.Mail.MailAddressCollection GetEmailCc(this IHasEmail letter)
		{
			var emailList = new System.Collections.Generic.List<string>();
			if (letter.Email != null)
			{
				emailList.Add(letter.Email.CC);
			}
			else if (letter.Client != null)
			{
				emailList.Add(letter.Client.BillingCCEmailAddress);
				if (letter.CaseId != System.Guid.Empty)
				{
					var caseClient = CaseClient.GetByClientAndCaseId(letter.Client.Id, letter.CaseId);
					emailList.Add(caseClient?.SendInvoiceCc);
				}
			}
			return MailTools.StringListToMailAddressCollection(emailList);			
		}
		
		public static System.Net.Mail.MailAddressCollection GetEmailBcc(this IHasEmail letter)
		{
			var emailList = new System.Collections.Generic.List<string>();
			if (letter.Email != null)
			{
				emailList.Add(letter.Email.BCC);
			}
			else if (letter.Client != null )
			{
				emailList.Add(letter.Client.BillingBCCEmailAddress);
				//No BCC on Caseclient
			}
			return MailTools.StringListToMailAddressCollection(emailList);			
		}
	}
}
