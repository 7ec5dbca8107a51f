// Stand-in for Outlook's MailItem, Recipients/Recipient and Attachments/Attachment (the Outlook
// interop assembly; Outlook is a host that can't run here), written from the callers in SolneTec
// (MailTools) and IxmemexOutlookAddIn (the save-e-mail window). An item is read from a .eml file (MimeKit) or a
// .msg file (MsgReader), or made new by Application.CreateItem.
// SaveAs writes the bytes of the file the item was read from, unchanged, whatever the extension or
// type asked for: a .msg saved from a .eml holds MIME text, not Outlook's binary format. A new item
// is saved as MIME. Send writes the message as MIME (.eml) into the stand-in's "Sent Items" folder;
// Display shows it in a plain window.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using MimeKit;

namespace Microsoft.Office.Interop.Outlook
{
	public class MailItem
	{
		private byte[] _sourceBytes;

		internal MailItem(Application application)
		{
			Application = application;
			Recipients = new Recipients();
			Attachments = new Attachments();
		}

		public Application Application { get; }
		public string Subject { get; set; }
		public string HTMLBody { get; set; }
		internal string Body { get; private set; }
		public string SenderName { get; private set; }
		public string SenderEmailAddress { get; private set; }
		public DateTime ReceivedTime { get; private set; }
		public bool OriginatorDeliveryReportRequested { get; set; }
		public Account SendUsingAccount { get; set; }
		public Recipients Recipients { get; }
		public Attachments Attachments { get; }

		/// <summary>The display names of the To recipients, separated by "; ".</summary>
		public string To
		{
			get
			{
				return string.Join("; ", Recipients.Items
					.Where(r => r.Type == (int)OlMailRecipientType.olTo)
					.Select(r => string.IsNullOrEmpty(r.Name) ? r.Address : r.Name));
			}
		}

		public Inspector GetInspector
		{
			get { return new Inspector(this); }
		}

		public void SaveAs(string Path, object Type = null)
		{
			byte[] bytes = _sourceBytes;
			if (bytes == null)
			{
				using (MemoryStream stream = new MemoryStream())
				{
					ToMimeMessage().WriteTo(stream);
					bytes = stream.ToArray();
				}
			}
			File.WriteAllBytes(Path, bytes);
		}

		public void Send()
		{
			if (!Recipients.Items.Any())
			{
				throw new InvalidOperationException("Outlook does not recognize one or more names.");
			}
			string folder = System.IO.Path.Combine(Application.DataFolder, "Sent Items");
			Directory.CreateDirectory(folder);
			MimeMessage message = ToMimeMessage();
			message.Date = DateTimeOffset.Now;
			message.WriteTo(System.IO.Path.Combine(folder, message.MessageId + ".eml"));
		}

		/// <summary>Shows the message in a plain window: its header lines and its text.</summary>
		public void Display(object Modal = null)
		{
			Form form = new Form { Text = Subject ?? string.Empty, Width = 700, Height = 500 };
			TextBox text = new TextBox { Multiline = true, ReadOnly = true, Dock = DockStyle.Fill, ScrollBars = ScrollBars.Both };
			text.Text = "Aan: " + string.Join("; ", Recipients.Items.Select(r => r.Address)) + Environment.NewLine
				+ "Onderwerp: " + Subject + Environment.NewLine
				+ "Bijlagen: " + string.Join(", ", Attachments.Items.Select(a => a.FileName)) + Environment.NewLine + Environment.NewLine
				+ (HTMLBody ?? Body);
			form.Controls.Add(text);
			if (Modal is bool && (bool)Modal)
			{
				form.ShowDialog();
				form.Dispose();
			}
			else
			{
				form.Show();
			}
		}

		private MimeMessage ToMimeMessage()
		{
			MimeMessage message = new MimeMessage();
			if (SendUsingAccount != null)
			{
				message.From.Add(new MailboxAddress(SendUsingAccount.DisplayName, SendUsingAccount.SmtpAddress));
			}
			else if (!string.IsNullOrEmpty(SenderEmailAddress))
			{
				message.From.Add(new MailboxAddress(SenderName, SenderEmailAddress));
			}
			foreach (Recipient recipient in Recipients.Items)
			{
				MailboxAddress address = new MailboxAddress(recipient.Name == recipient.Address ? null : recipient.Name, recipient.Address);
				switch ((OlMailRecipientType)recipient.Type)
				{
					case OlMailRecipientType.olCC:
						message.Cc.Add(address);
						break;
					case OlMailRecipientType.olBCC:
						message.Bcc.Add(address);
						break;
					default:
						message.To.Add(address);
						break;
				}
			}
			message.Subject = Subject ?? string.Empty;
			if (OriginatorDeliveryReportRequested && message.From.Count > 0)
			{
				message.Headers.Add("Return-Receipt-To", message.From.ToString());
			}
			BodyBuilder builder = new BodyBuilder { HtmlBody = HTMLBody, TextBody = Body };
			foreach (Attachment attachment in Attachments.Items)
			{
				builder.Attachments.Add(attachment.FileName, attachment.Data);
			}
			message.Body = builder.ToMessageBody();
			return message;
		}

		internal static MailItem FromFile(Application application, string path)
		{
			string extension = System.IO.Path.GetExtension(path).ToLowerInvariant();
			MailItem item = new MailItem(application);
			item._sourceBytes = File.ReadAllBytes(path);
			if (extension == ".msg")
			{
				item.ReadMsg();
			}
			else if (extension == ".eml")
			{
				item.ReadEml();
			}
			else
			{
				throw new NotSupportedException("Cannot open '" + path + "': only .msg and .eml files are mail items.");
			}
			return item;
		}

		private void ReadEml()
		{
			MimeMessage message;
			using (MemoryStream stream = new MemoryStream(_sourceBytes))
			{
				message = MimeMessage.Load(stream);
			}
			Subject = message.Subject;
			HTMLBody = message.HtmlBody;
			Body = message.TextBody;
			MailboxAddress sender = message.From.Mailboxes.FirstOrDefault();
			SenderName = sender == null ? string.Empty : (string.IsNullOrEmpty(sender.Name) ? sender.Address : sender.Name);
			SenderEmailAddress = sender?.Address ?? string.Empty;
			ReceivedTime = message.Date.LocalDateTime;
			AddRecipients(message.To, OlMailRecipientType.olTo);
			AddRecipients(message.Cc, OlMailRecipientType.olCC);
			AddRecipients(message.Bcc, OlMailRecipientType.olBCC);
			foreach (MimeEntity entity in message.Attachments)
			{
				using (MemoryStream content = new MemoryStream())
				{
					string fileName;
					if (entity is MimePart part)
					{
						part.Content.DecodeTo(content);
						fileName = part.FileName;
					}
					else
					{
						// An attached message (message/rfc822) is saved as the .eml it is.
						((MessagePart)entity).Message.WriteTo(content);
						fileName = (((MessagePart)entity).Message.Subject ?? "bericht") + ".eml";
					}
					Attachments.Items.Add(new Attachment(fileName ?? "bijlage", content.ToArray()));
				}
			}
		}

		private void AddRecipients(InternetAddressList addresses, OlMailRecipientType type)
		{
			foreach (MailboxAddress mailbox in addresses.Mailboxes)
			{
				AddRecipient(mailbox.Name, mailbox.Address, type);
			}
		}

		/// <summary>A recipient read from a message; without a display name its address is its name.</summary>
		private void AddRecipient(string name, string address, OlMailRecipientType type)
		{
			Recipients.Items.Add(new Recipient
			{
				Name = string.IsNullOrEmpty(name) ? address : name,
				Address = address,
				Type = (int)type
			});
		}

		private void ReadMsg()
		{
			using (MemoryStream stream = new MemoryStream(_sourceBytes))
			using (MsgReader.Outlook.Storage.Message message = new MsgReader.Outlook.Storage.Message(stream, FileAccess.Read, false))
			{
				Subject = message.Subject;
				HTMLBody = message.BodyHtml;
				Body = message.BodyText;
				SenderName = message.Sender?.DisplayName ?? message.Sender?.Email ?? string.Empty;
				SenderEmailAddress = message.Sender?.Email ?? string.Empty;
				DateTimeOffset? received = message.ReceivedOn ?? message.SentOn;
				ReceivedTime = received.HasValue ? received.Value.LocalDateTime : DateTime.MinValue;
				foreach (MsgReader.Outlook.Storage.Recipient recipient in message.Recipients)
				{
					OlMailRecipientType type = recipient.Type == MsgReader.Outlook.RecipientType.Cc ? OlMailRecipientType.olCC
						: recipient.Type == MsgReader.Outlook.RecipientType.Bcc ? OlMailRecipientType.olBCC
						: OlMailRecipientType.olTo;
					AddRecipient(recipient.DisplayName, recipient.Email, type);
				}
				foreach (object attachment in message.Attachments)
				{
					if (attachment is MsgReader.Outlook.Storage.Attachment file)
					{
						Attachments.Items.Add(new Attachment(file.FileName, file.Data));
					}
					else if (attachment is MsgReader.Outlook.Storage.Message embedded)
					{
						// An attached Outlook message is saved as a .msg of its own.
						using (MemoryStream content = new MemoryStream())
						{
							embedded.Save(content);
							Attachments.Items.Add(new Attachment((embedded.Subject ?? "bericht") + ".msg", content.ToArray()));
						}
					}
				}
			}
		}
	}

	public class Recipients : IEnumerable
	{
		internal readonly List<Recipient> Items = new List<Recipient>();

		/// <summary>Adds a recipient by address (the stand-in has no address book to resolve names);
		/// its Type is To until it is set.</summary>
		public Recipient Add(string Name)
		{
			Recipient recipient = new Recipient { Name = Name, Address = Name, Type = (int)OlMailRecipientType.olTo };
			Items.Add(recipient);
			return recipient;
		}

		public IEnumerator GetEnumerator()
		{
			return Items.GetEnumerator();
		}
	}

	public class Recipient
	{
		public string Name { get; internal set; }
		public string Address { get; internal set; }

		/// <summary>An OlMailRecipientType value.</summary>
		public int Type { get; set; }
	}

	public class Attachments : IEnumerable
	{
		internal readonly List<Attachment> Items = new List<Attachment>();

		/// <summary>Attaches the file at Source (a path); Type, Position and DisplayName may be left
		/// out, and a DisplayName given replaces the file name shown.</summary>
		public Attachment Add(object Source, object Type = null, object Position = null, object DisplayName = null)
		{
			string path = (string)Source;
			Attachment attachment = new Attachment(System.IO.Path.GetFileName(path), File.ReadAllBytes(path));
			if (DisplayName is string name)
			{
				attachment.DisplayName = name;
			}
			Items.Add(attachment);
			return attachment;
		}

		public IEnumerator GetEnumerator()
		{
			return Items.GetEnumerator();
		}
	}

	public class Attachment
	{
		internal Attachment(string fileName, byte[] data)
		{
			FileName = fileName;
			DisplayName = fileName;
			Data = data;
		}

		internal byte[] Data { get; }
		public string FileName { get; }
		public string DisplayName { get; internal set; }

		public void SaveAsFile(string Path)
		{
			File.WriteAllBytes(Path, Data);
		}
	}
}
