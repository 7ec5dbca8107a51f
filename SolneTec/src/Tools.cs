/*
 * Collects shared helpers for the application: hashing strings to hex text or to a Guid, reading
 * embedded resources, and checking version strings. It also computes a tiered collection cost,
 * probes an SMTP server, queries the database catalog for views, and shows file dialogs. Most
 * members are static. The two hashing methods need the lazily created singleton, because they use
 * its single MD5 instance. Database queries go through DataCommandFactory.Instance, and they
 * branch on whether it reports SQL Server or MySQL. Any other engine gets a fixed false.
 */
using System;
using System.IO;
using System.Xml;
using System.Data;
using System.Text;
using System.Reflection;
using Norlania.GUI;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Net.Sockets;
using System.Net.Security;
using Norlania.DataAccess.DataCommands;

namespace SolneTec
{
    public class Tools
    {
        /// <summary>
        /// Created on the first Instance access, then returned for every later access.
        /// </summary>
        private static Tools _instance;
        /// <summary>
        /// One MD5 instance is shared by both hashing methods of the singleton.
        /// </summary>
        private MD5CryptoServiceProvider _cryptoProvider =
            new MD5CryptoServiceProvider();

        private Tools()
        {
        }

        public static Tools Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new Tools();
                }

                return _instance;
            }
        }

        /// <summary>
        /// MD5 yields exactly the 16 bytes a Guid needs, so equal strings always map to the same
        /// Guid. A null string throws at ToString.
        /// </summary>
        public Guid GuidFromString(string str)
        {
            byte[] utf8EncodedBytes =
                System.Text.Encoding.UTF8.GetBytes(str.ToString());
            byte[] hashedBytes =
                _cryptoProvider.ComputeHash(utf8EncodedBytes);
            return new Guid(hashedBytes);
        }

        public string GetHashFromString(string source)
        {
            // ASCII encoding turns each character outside ASCII into '?' before hashing.
            byte[] sourceBytes = System.Text.Encoding.ASCII.GetBytes(source);
            byte[] hashBytes = _cryptoProvider.ComputeHash(sourceBytes);
            // The 16 hash bytes become 32 uppercase hex characters.
            return Tools.ByteArrayToString(hashBytes);
        }

        public static Stream StreamFromEmbeddedResource(string resourceName)
        {
            try
            {
                Assembly assembly = Assembly.GetExecutingAssembly();
                // GetManifestResourceStream returns null when the assembly holds no resource of
                // that name. The name must include the resource's namespace path.
                return assembly.GetManifestResourceStream(resourceName);
            }
            catch (FileNotFoundException)
            {
                return null;
            }
            catch (Exception exception)
            {
                // Any other failure is rethrown with its message serving as both the technical
                // text and the user text.
                throw new IxmemexException(exception.Message, exception.Message);
            }
        }

        public static string StringFromEmbeddedResourse(string resourceName)
        {
            Stream stream = StreamFromEmbeddedResource(resourceName);
            // Decodes the resource as UTF-8 and reads it to the end.
            StreamReader streamReader = new StreamReader(stream, System.Text.Encoding.UTF8);
            return streamReader.ReadToEnd();
        }

        public static bool IsVersion(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return false;
            }

            // Accepts two to four dot-separated parts of digits only. For example, "1.2.3" passes,
            // while "1", "1..2" and "1.2a" fail.
            string[] fields = str.Split(new Char[] { '.' });

            if (fields.Length > 4)
            {
                return false;
            }

            if (fields.Length < 2)
            {
                return false;
            }

            for (int i = 0; i < fields.Length; i++)
            {
                // The explicit length check is needed because IsNumeric returns true for an empty
                // string.
                if (fields[i].Length == 0 || !Tools.IsNumeric(fields[i]))
                {
                    return false;
                }
            }

            return true;
        }
        /// <summary>
        /// One tier of the collection cost: Rate applies to the part of the total between Start and
        /// End.
        /// </summary>
        private struct RateTable
        {
            public decimal Start;
            public decimal End;
            public decimal Rate;
        }

        /// <summary>
        /// Sums the rate of each tier the total reaches. For 3000, that is 0.15 × 2500 = 375 plus
        /// 0.10 × 500 = 50, which gives 425. The tier starting at 5000 breaks the loop.
        /// </summary>
        public static decimal CollectionCost(decimal invoicesTotal)
        {
            decimal cost = decimal.Zero;

            RateTable[] rateTable = new RateTable[5]; ;
            rateTable[0].Start = decimal.Zero;
            rateTable[0].End = new decimal(2500);
            // The decimal constructor's last argument is the scale, so this rate is 15 / 100 =
            // 0.15. The tiers that follow are 0.10, 0.05, 0.01 and 0.005.
            rateTable[0].Rate = new decimal(15, 0, 0, false, 2);

            rateTable[1].Start = new decimal(2500);
            rateTable[1].End = new decimal(5000);
            rateTable[1].Rate = new decimal(1, 0, 0, false, 1);

            rateTable[2].Start = new decimal(5000);
            rateTable[2].End = new decimal(10000);
            rateTable[2].Rate = new decimal(5, 0, 0, false, 2);

            rateTable[3].Start = new decimal(10000);
            rateTable[3].End = new decimal(200000);
            rateTable[3].Rate = new decimal(1, 0, 0, false, 2);

            rateTable[4].Start = new decimal(200000);
            rateTable[4].End = new decimal(1000000);
            rateTable[4].Rate = new decimal(5, 0, 0, false, 3);

            for (int i = 0; i < rateTable.Length; i++)
            {
                if (rateTable[i].Start > invoicesTotal)
                {
                    break;
                }

                // Math.Min caps each tier at its End, so a total above 1,000,000 adds nothing
                // further.
                cost += rateTable[i].Rate * (Math.Min(invoicesTotal, rateTable[i].End) - rateTable[i].Start);
            }

            // The result is clamped to between 40 and 6775. A total of 100 gives 15, which becomes
            // 40. A negative total breaks at the first tier and also yields 40. The full tiers sum
            // to 375 + 250 + 250 + 1900 + 4000 = 6775, so the upper bound equals the cost at
            // 1,000,000.
            cost = Math.Max(new decimal(40), cost);
            cost = Math.Min(new decimal(6775), cost);

            return cost;
        }

        /// <summary>
        /// Char.IsDigit accepts any Unicode decimal digit, not only 0–9. An empty input returns
        /// true.
        /// </summary>
        public static bool IsNumeric(string input)
        {
            for (int i = 0; i < input.Length; i++)
            {
                if (!Char.IsDigit(input[i]))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Transforms the given xml document to a string representation.
        /// </summary>
        /// <param name="xmlDocument">The xml document to transform.</param>
        /// <returns>A string representation of the given xml document.</returns>
        public static string StringFromXmlDocument(XmlDocument xmlDocument)
        {
            // WriteTo writes the document as is. XmlTextWriter adds no indentation by default.
            StringWriter stringWriter = new StringWriter();
            XmlTextWriter xmlTextWriter = new XmlTextWriter(stringWriter);

            xmlDocument.WriteTo(xmlTextWriter);
            return stringWriter.ToString();
        }

        /// <summary>
        /// Gets wether or not the given SMTP server is valid or not.
        /// </summary>
        /// <param name="hostName">The host name of the server.</param>
        /// <param name="encryptionType">The encryption type.</param>
        /// <param name="port">The port to connect to.</param>
        /// <param name="timeoutSec">The seconds to wait for each answer of the server; by default as long as MailTools.SendEmail gives the sending of a mail.</param>
        /// <returns>True if the server is valid; false otherwise.</returns>
        public static bool IsValidSmtpServer(string hostName, string encryptionType, int port, int timeoutSec = 180)
        {
            if (string.IsNullOrEmpty(hostName))
            {
                return false;
            }

            if (port <= 0)
            {
                return false;
            }

            // A host that takes the connection but never answers fails the SSL handshake or the
            // greeting read once the time has passed.
            TcpClient client = new TcpClient { ReceiveTimeout = timeoutSec * 1000 };
            StreamReader reader = null;

            try
            {
                client.Connect(hostName, port);

                if (!client.Connected)
                {
                    return false;
                }

                Stream readingStream;
                NetworkStream tcpStream = client.GetStream();

                // Only "SSL" negotiates TLS before the greeting is read. Every other encryption
                // type reads the plain greeting.
                if (encryptionType == "SSL")
                {
                    SslStream sslStream = new SslStream(tcpStream);
                    // Validates the server certificate against hostName. A failure throws
                    // AuthenticationException, which returns false below.
                    sslStream.AuthenticateAsClient(hostName);

                    if (sslStream.IsAuthenticated)
                    {
                        readingStream = sslStream;
                    }
                    else
                    {
                        readingStream = tcpStream;
                    }
                }
                else
                {
                    readingStream = tcpStream;
                }

                reader = new StreamReader(readingStream);

                // Reads only the first line the server sends, which is its greeting.
                string result = reader.ReadLine();

                if (string.IsNullOrEmpty(result))
                {
                    return false;
                }

                // Any greeting line containing "220" counts as valid. Any other non-empty line
                // falls through to return false.
                if (result.Contains("220") == true)
                {
                    return true;
                }
            }
            catch (SocketException)
            {
                return false;
            }
            catch (IOException)
            {
                // A read that runs past ReceiveTimeout surfaces here as an IOException.
                return false;
            }
            catch (System.Security.Authentication.AuthenticationException)
            {
                return false;
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }

                if (client.Connected)
                {
                    client.Close();
                }
            }

            return false;
        }

        /// <summary>
        /// Gets whether or not the given view exists in the database.
        /// </summary>
        /// <param name="viewName">The name of the view.</param>
        /// <returns>True if the view exists; false otherwise.</returns>
        public static bool ViewExists(string viewName)
        {
            if (DataCommandFactory.Instance.IsMicrosoftSQL)
            {
                using (IDbSelectCommand dataCommand = DataCommandFactory.Instance.GetSelectDataCommand())
                {
                    // SQL Server is asked through VIEW_TABLE_USAGE, which has one row per table a
                    // view uses. A single row is enough to return true.
                    dataCommand.TableName = "INFORMATION_SCHEMA.VIEW_TABLE_USAGE";
                    dataCommand.AddField("VIEW_NAME");
                    dataCommand.Where.AddWhere("VIEW_NAME", viewName);
                    dataCommand.Execute();

                    return dataCommand.Read();
                }
            }
            else if (DataCommandFactory.Instance.IsMySQL)
            {
                using (IDbSelectCommand dataCommand = DataCommandFactory.Instance.GetSelectDataCommand())
                {
                    dataCommand.TableName = "INFORMATION_SCHEMA.VIEWS";
                    dataCommand.AddField("TABLE_NAME");
                    // No TABLE_SCHEMA filter is set, so a view with this name in any schema
                    // counts.
                    dataCommand.Where.AddWhere("TABLE_NAME", viewName);
                    dataCommand.Execute();

                    return dataCommand.Read();
                }
            }
            return false;
        }

        /// <summary>
        /// Gets whether or not the database contains no views.
        /// </summary>
        /// <returns>True if the database is empty; false otherwise.</returns>
        public static bool IsDatabaseEmpty()
        {
            if (DataCommandFactory.Instance.IsMicrosoftSQL)
            {
                using (IDbSelectCommand dataCommand = DataCommandFactory.Instance.GetSelectDataCommand())
                {
                    dataCommand.TableName = "INFORMATION_SCHEMA.VIEW_TABLE_USAGE";
                    dataCommand.AddField("VIEW_NAME");
                    // Views whose names start with "sys" are not counted on SQL Server.
                    dataCommand.Where.AddWhere("NOT VIEW_NAME LIKE 'sys%'");
                    dataCommand.Execute();

                    return !dataCommand.Read();
                }
            }
            else if (DataCommandFactory.Instance.IsMySQL)
            {
                using (IDbSelectCommand dataCommand = DataCommandFactory.Instance.GetSelectDataCommand())
                {
                    dataCommand.TableName = "information_schema.views";
                    dataCommand.AddField("TABLE_NAME");
                    // On MySQL, only views of the connected database count.
                    dataCommand.Where.AddWhere("TABLE_SCHEMA", DataCommandFactory.Instance.Database);
                    dataCommand.Execute();

                    return !dataCommand.Read();
                }
            }
            // An engine other than SQL Server or MySQL is reported as not empty.
            return false;
        }

        /// <summary>
        /// Gets the current time on the database server.
        /// </summary>
        /// <returns>The current time on the database server.</returns>
        public static DateTime GetServerTime()
        {
            return DataCommandFactory.Instance.GetServerTime();
        }

        public static (bool succeeded, string filename) GetCsvFileNameFromSaveFileDialog(Control control)
        {
            return GetFileNameFromSaveFileDialog(control,
                new DialogFilterBuilder { Csv = true, AllFiles = true });
        }

        public static (bool succeeded, string filename) GetXmlFileNameFromSaveFileDialog(Control control)
        {
            return GetFileNameFromSaveFileDialog(control,
                new DialogFilterBuilder { Xml = true, AllFiles = true });
        }

        public static (bool succeeded, string filename) GetFileNameFromSaveFileDialog(Control control, 
            DialogFilterBuilder filter)
        {
            return GetFileNameFromFileDialog(control, filter, new SaveFileDialog());
        }

        public static (bool succeeded, string filename) GetFileNameFromFileDialog(Control control, DialogFilterBuilder filter,
            FileDialog openDialog)
        {
            openDialog.Filter = filter.ToString();

            // When control is null or sits on no form, the dialog opens without an owner.
            IWin32Window owner = control?.FindForm();

            if ((owner != null ? openDialog.ShowDialog(owner) : openDialog.ShowDialog()) == DialogResult.OK)
            {
                return (true, openDialog.FileName);
            }

            // Cancel or any result other than OK gives false and an empty name.
            return (false, String.Empty);
        }

        /// <summary>
        /// Gets the ID of the radio buttion in the given list.
        /// </summary>
        /// <param name="radioButtons">The list of radio buttons.</param>
        /// <returns>The ID of the radio button.</returns>
        public static Guid GetSelectedGUID(List<RadioButton> radioButtons)
        {
            Guid id = Guid.Empty;

            foreach (RadioButton radioButton in radioButtons)
            {
                if (radioButton.Checked)
                {
                    // The Tag of the first checked button must hold a Guid, or the cast throws.
                    // When none is checked, Guid.Empty is returned.
                    id = (Guid)radioButton.Tag;
                    break;
                }
            }

            return id;
        }

        /// <summary>
        /// Transforms an array of byte to a string representation.
        /// </summary>
        /// <param name="arrInput">The array to transform.</param>
        /// <returns>A string representation of the array.</returns>
        public static string ByteArrayToString(byte[] arrInput)
        {
            int i;
            StringBuilder sOutput = new StringBuilder(arrInput.Length);
            for (i = 0; i < arrInput.Length; i++)
            {
                // Two uppercase hex digits per byte, so { 0x0A, 0xFF } gives "0AFF".
                sOutput.Append(arrInput[i].ToString("X2"));
            }
            return sOutput.ToString();
        }

        public static byte[] StreamToByteArray(Stream stream)
        {
            if (stream is MemoryStream memoryStream)
            {
                // ToArray returns the whole buffer whatever the stream's Position is. Other
                // streams are copied from their current position to the end.
                return memoryStream.ToArray();
            }

            using MemoryStream ms = new MemoryStream();
            stream.CopyTo(ms);

            return ms.ToArray();
        }
    }
}
