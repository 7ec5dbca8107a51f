/*
 * Declares a subset of Outlook's COM mail item interface: attachments, recipients, subject, HTML
 * body, delivery-report flag and sending account, plus Display and Send. Each member carries its
 * dispatch id and marshalling so calls reach the matching Outlook member, and TypeIdentifier makes
 * this local interface equivalent to the interop assembly's type.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Outlook;

namespace Microsoft.Office.Interop.Outlook
{
	/// <summary>
	/// The GUID must match Outlook's mail item interface for a cast from a COM object to succeed;
	/// only the members declared here can be called.
	/// </summary>
	[ComImport]
	[Guid("00063034-0000-0000-C000-000000000046")]
	[TypeIdentifier]
	public interface _MailItem
	{
		/// <summary>
		/// Read-only; attachments are added through the returned collection's Add.
		/// </summary>
		[DispId(63509)]
		Attachments Attachments
		{
			[DispId(63509)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		/// <summary>
		/// Strings cross the COM boundary as BSTRs in both directions.
		/// </summary>
		[DispId(55)]
		string Subject
		{
			[DispId(55)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
			[DispId(55)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			[param: In]
			[param: MarshalAs(UnmanagedType.BStr)]
			set;
		}

		/// <summary>
		/// Modal is an optional VARIANT that callers may leave out.
		/// </summary>
		[DispId(61606)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void Display([In][MarshalAs(UnmanagedType.Struct)] [Optional] object Modal);

		[DispId(62468)]
		string HTMLBody
		{
			[DispId(62468)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
			[DispId(62468)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			[param: In]
			[param: MarshalAs(UnmanagedType.BStr)]
			set;
		}

		/// <summary>
		/// Readable and writable flag for requesting a delivery report on the sent message.
		/// </summary>
		[DispId(35)]
		bool OriginatorDeliveryReportRequested
		{
			[DispId(35)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
			[DispId(35)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			[param: In]
			set;
		}

		/// <summary>
		/// Read-only; recipients are added by name through the returned collection's Add.
		/// </summary>
		[DispId(63508)]
		Recipients Recipients
		{
			[DispId(63508)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		[DispId(61557)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void Send();

		/// <summary>
		/// Both accessors marshal the account as a COM interface pointer, so assigning one picks
		/// the account the item is sent from.
		/// </summary>
		[DispId(64209)]
		Account SendUsingAccount
		{
			[DispId(64209)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
			[DispId(64209)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			[param: In]
			[param: MarshalAs(UnmanagedType.Interface)]
			set;
		}
	}
}
