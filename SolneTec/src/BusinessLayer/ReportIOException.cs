/*
 * Exception for report file I/O errors. It can carry the file involved in fileName.
 */
namespace SolneTec.BusinessLayer
{
    using System;

    public class ReportIOException : Exception
    {
        public ReportIOException()
        {
        }

        public ReportIOException(string message) : base(message)
        {
        }

        public ReportIOException(string message, string fileName, Exception innerException) : base(message, innerException)
        {
            // Only this constructor sets fileName; the other constructors leave it null.
            this.fileName = fileName;
        }

        public string fileName;
    }
}
