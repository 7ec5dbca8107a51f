/*
 * Defines the application's exception type, which carries a UserMessage for display next to the
 * technical Message. It also defines a subclass for a failed start of a database transaction,
 * whose user text comes from I.T.
 */
using System;
using Internationalization;

namespace SolneTec
{
    public class IxmemexException : ApplicationException
    {
        public string UserMessage;

        /// <summary>
        /// UserMessage stays null here.
        /// </summary>
        public IxmemexException()
            : base()
        {
        }

        /// <summary>
        /// The one text serves as both the technical Message and the UserMessage.
        /// </summary>
        public IxmemexException(string message)
            : this(message, message)
        {
        }

        public IxmemexException(string message, string userMessage)
            : base(message)
        {
            this.UserMessage = userMessage;
        }

        public IxmemexException(string message, string userMessage, Exception innerException)
            : base(message, innerException)
        {
            this.UserMessage = userMessage;
        }
    }

    public class BeginTransactionFailedException : IxmemexException
    {
        /// <summary>
        /// The English text becomes Message, and the translated text becomes UserMessage.
        /// </summary>
        public BeginTransactionFailedException()
            : base("Opening database transaction failed.", I.T("Kan geen databasetransactie openen."))
        {
        }
    }
}
