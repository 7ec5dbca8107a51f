/*
 * Reads subject, sender, To recipients and an HTML body from saved .msg or .eml files through the
 * MsgReader library. The public entry points choose a reader from the file extension, ignoring
 * case, and throw NotSupportedException for anything else; IsSupportedExtension lets callers check
 * beforehand. Each reader opens the file read-only and closes it before returning.
 */
using System;
using System.IO;
using MsgReader.Mime;
using MsgReader.Outlook;

namespace SolneTec
{



    public class MessageReaderInfo
    {
        public string Subject { get; set; }
        public string To { get; set; }
        public string From { get; set; }
    }
    
    public static class MessageReader
    {
        /// <summary>
        /// To is a single string of all To recipients built by GetEmailRecipients, not a list of
        /// addresses.
        /// </summary>
        static MessageReaderInfo? GetMessageReaderInfoFromMsgFile(string fileName)
        {
            using (Storage.Message Msg = new(fileName, FileAccess.Read))
            {
                MessageReaderInfo info = new()
                {
                    From = Msg.Sender.Email,
                    Subject = Msg.Subject,
                    To = Msg.GetEmailRecipients(RecipientType.To, false, false)
                };
                return info;
            }
        }
        
        /// <summary>
        /// The .eml file is parsed as MIME; From is the bare address of the From header, and To is
        /// flattened into one string as in the .msg reader.
        /// </summary>
        static MessageReaderInfo? GetMessageReaderInfoFromEmlFile(string fileName)
        {
            using (var fs = System.IO.File.Open(fileName, FileMode.Open, FileAccess.Read))
            {
                var message = Message.Load(fs);
                var messageHeader = message.Headers;
                MessageReaderInfo info = new()
                {
                    From = messageHeader.From.Address,
                    To = message.GetEmailAddresses(
                        messageHeader.To,
                        false,
                        false),
                    Subject = messageHeader.Subject
                };

                return info;
            }
        }
        
        /// <summary>
        /// Prefers the HTML body; if reading it throws or gives none, the plain text is wrapped in pre tags so
        /// the result is still HTML. Returns null when both reads fail.
        /// </summary>
        static string? GetHtmlBodyFromMsgFile(string fileName)
        {
            using (Storage.Message Msg = new(fileName, FileAccess.Read))
            {
                try { var bodyHtml = Msg.BodyHtml; if (bodyHtml != null) return bodyHtml;} catch {}
                try
                {
                    string bodyText = Msg.BodyText;
                    return "<pre>"+Environment.NewLine+bodyText+Environment.NewLine+"</pre>";
                } catch {}
                return null;
            }
        }
        
        static string? GetHtmlBodyFromEmlFile(string fileName)
        {
            var result = "";
            using (var fs = System.IO.File.Open(fileName, FileMode.Open, FileAccess.Read))
            {
                var message = Message.Load(fs);
                var textBody = message.HtmlBody;
                // An .eml without a text/html part has a null HtmlBody, so the result is null;
                // unlike the .msg reader, there is no plain-text fallback.
                result = textBody?.GetBodyAsText();
            }
            return result;
        }
        
        public static MessageReaderInfo? GetMessageReaderInfo(string fileName)
        {
            // Upper-casing and trimming the dot make "mail.Eml" match "EML". A name with no
            // extension gives an empty string and falls to the throw.
            var extension = Path.GetExtension(fileName)?.ToUpper().TrimStart('.');
            return extension switch
            {
                "EML" => GetMessageReaderInfoFromEmlFile(fileName),
                "MSG" => GetMessageReaderInfoFromMsgFile(fileName),
                _ => throw new NotSupportedException("Email Message Extension if not supported, should be either .MSG or .EML")
            };
        }
        
        public static string? GetHtmlBody(string fileName)
        {
            var extension = Path.GetExtension(fileName)?.ToUpper().TrimStart('.');
            return extension switch
            {
                "EML" => GetHtmlBodyFromEmlFile(fileName),
                "MSG" => GetHtmlBodyFromMsgFile(fileName),
                _ => throw new NotSupportedException("Email Message Extension if not supported, should be either .MSG or .EML")
            };
        }
        
        /// <summary>
        /// Accepts the extension with or without its leading dot and in any case, so ".msg", "MSG"
        /// and "eml" all pass.
        /// </summary>
        public static bool IsSupportedExtension(string extension)
        {
            if (string.IsNullOrWhiteSpace(extension)) return false;
            extension = extension.ToUpper().TrimStart('.');
            return extension == "MSG" || extension == "EML";
        }
    }
}
