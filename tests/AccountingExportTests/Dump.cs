using System;
using System.IO;
using System.Linq;
using SolneTec.BusinessLayer.Export;
using Xunit;
using Xunit.Abstractions;

namespace AccountingExportTests
{
    [Collection(Books.Database)]
    public class Dump
    {
        private readonly Books _books;
        public Dump(Books books) { _books = books; books.Connect(); }

        [Fact]
        public void All()
        {
            var types = typeof(ExportToAccountingSystem).Assembly.GetTypes().Where(t => !t.IsAbstract && typeof(ExportToAccountingSystem).IsAssignableFrom(t)).OrderBy(t => t.FullName);
            Directory.CreateDirectory("/tmp/j16out");
            foreach (var t in types)
            {
                var ctor = t.GetConstructor(Type.EmptyTypes);
                if (ctor == null) { File.WriteAllText("/tmp/j16out/" + t.Name + ".SKIP", "no default ctor"); continue; }
                try
                {
                    var e = (ExportToAccountingSystem)ctor.Invoke(null);
                    e.StartDate = Books.March; e.EndDate = Books.March.AddMonths(1).AddDays(-1);
                    e.FileName = "/tmp/j16out/" + t.Name + (t.Name.Contains("Xls") ? ".xlsx" : t.Name.Contains("Xml") || t.Name.Contains("AccountView") || t.Name.Contains("Yuki") || t.Name.Contains("ExactOnline") ? ".xml" : ".csv");
                    e.CreateExportFile();
                    File.WriteAllText("/tmp/j16out/" + t.Name + ".FILES", string.Join("\n", e.GeneratedFiles));
                }
                catch (Exception ex) { File.WriteAllText("/tmp/j16out/" + t.Name + ".ERR", ex.ToString()); }
            }
        }
    }
}
