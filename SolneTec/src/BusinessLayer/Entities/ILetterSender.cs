using System;

namespace SolneTec.BusinessLayer.Entities
{
	/// <summary>
	/// Interface for object from the users table where de user is a lawyer
	/// with fields for producing letters.
	/// </summary>
	public interface ILetterSender
	{
		/// <summary>
		/// Id of the lawyer in the user table
		/// </summary>
		Guid Id { get; }

		/// <summary>
		/// Full name
		/// </summary>
		string FullName { get; }

		/// <summary>
		/// LetterSender for letter template mail merge
		/// </summary>
		string BankAccount1 { get; }

		/// <summary>
		/// LetterSender for letter template mail merge
		/// </summary>
		string BankAccount2 { get; }

		/// <summary>
		/// LetterSender for letter template mail merge
		/// </summary>
		string Bic1 { get; }

		/// <summary>
		/// LetterSender for letter template mail merge
		/// </summary>
		string Bic2 { get; }

		/// <summary>
		/// LetterSender for letter template mail merge
		/// </summary>
		string Iban1 { get; }

		/// <summary>
		/// LetterSender for letter template mail merge
		/// </summary>
		string Iban2 { get; }

		/// <summary>
		/// LetterSender for letter template mail merge
		/// </summary>
		string VatNumber { get; }

		/// <summary>
		/// LetterSender for letter template mail merge
		/// </summary>
		string PhoneNumber { get; }

		/// <summary>
		/// LetterSender for letter template mail merge
		/// </summary>
		string Email { get; }

		/// <summary>
		/// LetterSender for letter template mail merge
		/// </summary>
		string TradeRegisterNumber { get; }

		/// <summary>
		/// LetterSender for letter template mail merge
		/// </summary>
		string SenderName { get; }

		/// <summary>
		/// LetterSender for letter template mail merge
		/// </summary>
		string ShortName { get; }
	}
}
