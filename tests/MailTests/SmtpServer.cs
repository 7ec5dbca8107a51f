/*
 * Runs a local SMTP server for the mail tests and lets them read back what it received. The
 * constructor picks a free loopback port, starts aiosmtpd on it with a Mailbox handler writing
 * into a fresh temporary Maildir, and waits until the port accepts connections. Received parses
 * the mails delivered so far and filters them by subject. Dispose stops the process and deletes
 * the Maildir, so each instance is created before sending and disposed after the last read.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using MimeKit;

namespace MailTests
{
    /// <summary>
    /// An SMTP server on 127.0.0.1 that keeps what it receives: Debian's python3-aiosmtpd with its Mailbox
    /// handler, which stores every mail in a Maildir and adds the envelope's recipients as header X-RcptTo.
    /// </summary>
    public class SmtpServer : IDisposable
    {
        public readonly int Port;
        /// <summary>
        /// A new GUID per instance gives each server a Maildir of its own in the temp folder, so
        /// parallel or leftover runs do not mix mails.
        /// </summary>
        private readonly string _maildir = Path.Combine(Path.GetTempPath(), "ixmemex-maildir-" + Guid.NewGuid().ToString("N"));
        private readonly Process _process;

        public SmtpServer()
        {
            // Binding to port 0 lets the OS choose a free port; the listener is stopped again at
            // once so that aiosmtpd can bind the same port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            _process = Process.Start(new ProcessStartInfo("/usr/bin/python3",
                $"-m aiosmtpd -n -l 127.0.0.1:{Port} -c aiosmtpd.handlers.Mailbox \"{_maildir}\"") { UseShellExecute = false });
            // Polls up to 100 times with 100 ms pauses, about ten seconds in all, for the server
            // to start listening.
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    // A connection that succeeds proves the server is listening, and the return
                    // ends the constructor; a refused one throws SocketException and the loop
                    // retries.
                    using (new TcpClient("127.0.0.1", Port))
                        return;
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
            throw new InvalidOperationException("aiosmtpd did not start (apt-get install python3-aiosmtpd).");
        }

        /// <summary>
        /// The mails received with this subject.
        /// </summary>
        public List<MimeMessage> Received(string subject)
        {
            // A Maildir puts delivered mail under "new"; until that folder exists, nothing has
            // been received and the list is empty.
            string folder = Path.Combine(_maildir, "new");
            if (!Directory.Exists(folder))
                return new List<MimeMessage>();
            // Every call parses all files again, and the subject must match exactly, including
            // case.
            return Directory.GetFiles(folder).Select(file => MimeMessage.Load(file)).Where(m => m.Subject == subject).ToList();
        }

        public void Dispose()
        {
            // Waiting for the exit after Kill means the process has stopped writing before its
            // directory is deleted recursively.
            _process.Kill();
            _process.WaitForExit();
            Directory.Delete(_maildir, true);
        }
    }
}
