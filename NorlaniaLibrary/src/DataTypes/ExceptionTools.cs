/*
 * Flattens exception chains into one message string or one list of exceptions. AllMessages starts
 * with the outer message and walks each InnerException chain with AppendInnerExceptions; for an
 * AggregateException it walks the chain of every flattened inner exception in turn.
 * AllInnerExceptions collects the same exceptions by calling itself on each one that has an inner
 * exception. Both give an empty result for null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Norlania.Library.DataTypes
{
    public static class ExceptionTools
    {
        /// <summary>
        /// Gets the first exception and appends all of the inner exception messages.
        /// </summary>
        public static String AllMessages(this Exception exc, string separator = " ")
        {
            if (exc == null) { return String.Empty; }
            StringBuilder result = new StringBuilder(exc.Message);

            if (exc is AggregateException aggregateExc)
            {
                // Flatten merges nested aggregates, so each leaf's chain is appended after the
                // aggregate's own message, joined by separator.
                foreach (Exception innerException in aggregateExc.Flatten().InnerExceptions)
                {
                    AppendInnerExceptions(result, innerException, separator);
                }
            }
            else
            {
                AppendInnerExceptions(result, exc.InnerException, separator);
            }

            return result.ToString();
        }

        private static void AppendInnerExceptions(StringBuilder result, Exception innerException, string separator)
        {
            while (innerException != null)
            {
                result.Append(separator);
                result.Append(innerException.Message);
                innerException = innerException.InnerException;
            }
        }

        /// <summary>
        /// Gets the first exception and aggregates all of the inner exceptions.
        /// </summary>
        public static List<Exception> AllInnerExceptions(this Exception exc)
        {
            List<Exception> exceptions = new List<Exception>();
            if (exc == null) { return exceptions; }

            if (exc is AggregateException aggregateExc)
            {
                exceptions.AddRange(aggregateExc.Flatten().InnerExceptions);
            }
            else if (exc.InnerException != null)
            {
                exceptions.Add(exc.InnerException);
            }

            // ToList snapshots the matches first, because AddRange changes the list during the
            // loop and would otherwise make enumeration throw InvalidOperationException.
            foreach (Exception exception in exceptions.Where(e => e.InnerException != null).ToList())
            {
                exceptions.AddRange(exception.AllInnerExceptions());
            }

            return exceptions;
        }
    }
}
