/*
 * Defines a fixed set of licensable modules, each with a display name, a generator code and a
 * short tag code. Callers can enumerate the set or look up a module by either code. Each static
 * property builds a new instance on every access, so reference comparison never matches two
 * lookups of the same module. Equality and hashing therefore rely on Name alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SolneTec.License
{
    public class IxmemexModule
    {
        public string Name { get; private set; }
        public string GeneratorCode { get; private set; }
        public string TagCode { get; private set; }

        /// <summary>
        /// The private constructor leaves the static properties as the only source of instances.
        /// </summary>
        private IxmemexModule() { }

        public static IxmemexModule Plus => new IxmemexModule { Name = "Ixmemex Plus", GeneratorCode = "plus", TagCode = "Plus" };
        public static IxmemexModule Abonnementen => new IxmemexModule { Name = "Extra Module: Abonnementen", GeneratorCode = "subscription-fees", TagCode = "Abonnementen" };
        public static IxmemexModule AgendaEnTermijnen => new IxmemexModule { Name = "Plus Module: Agenda & Termijnen", GeneratorCode = "agenda", TagCode = "Agenda" };
        public static IxmemexModule Derdengeldadministratie => new IxmemexModule { Name = "Extra Module: Derdengeldadministratie", GeneratorCode = "trust-administration", TagCode = "Derdengeld" };
        public static IxmemexModule Documentenbeheer => new IxmemexModule { Name = "Plus Module: Documenten beheren en genereren", GeneratorCode = "document-management", TagCode = "DMS" };
        public static IxmemexModule ElectronicBilling => new IxmemexModule { Name = "Plus Module: Elektronisch factureren", GeneratorCode = "electronic-billing", TagCode = "E-factuur" };
        public static IxmemexModule KoppelingBoekhouding => new IxmemexModule { Name = "Plus Module: Export/koppeling boekhouding", GeneratorCode = "accounting-export", TagCode = "Export Boek." };
        public static IxmemexModule Gebruikersrechten => new IxmemexModule { Name = "Plus Module: Gebruikersrechten", GeneratorCode = "data-protection", TagCode = "Rechten" };
        public static IxmemexModule Incasso => new IxmemexModule { Name = "Extra Module: Incasso", GeneratorCode = "incasso", TagCode = "Incasso" };
        public static IxmemexModule Rapporten => new IxmemexModule { Name = "Plus Module: Rapporten", GeneratorCode = "sales-reports", TagCode = "Rapporten" };
        public static IxmemexModule Sharepoint => new IxmemexModule { Name = "Extra Module: SharePoint / Microsoft 365", GeneratorCode = "sharepoint", TagCode = "SharePoint" };

        /// <summary>
        /// Yields the modules in a fixed order, which is also the order GetByCode searches.
        /// </summary>
        public static IEnumerable<IxmemexModule> All()
        {
            yield return Plus;
            yield return Abonnementen;
            yield return AgendaEnTermijnen;
            yield return Derdengeldadministratie;
            yield return Documentenbeheer;
            yield return ElectronicBilling;
            yield return KoppelingBoekhouding;
            yield return Gebruikersrechten;
            yield return Incasso;
            yield return Rapporten;
            yield return Sharepoint;
        }

        /// <summary>
        /// Compares case-insensitively against both codes. For example, "DMS", "dms" and
        /// "document-management" all return the document module. A null or unknown code returns
        /// null.
        /// </summary>
        public static IxmemexModule GetByCode(string code) =>
            All().FirstOrDefault(m => m.GeneratorCode.Equals(code, StringComparison.OrdinalIgnoreCase) ||
                                      m.TagCode.Equals(code, StringComparison.OrdinalIgnoreCase));

        /// <summary>
        /// Two separately created objects for the same module compare equal because only Name is
        /// compared. This matters because every property access yields a fresh object.
        /// </summary>
        public override bool Equals(object obj) => obj is IxmemexModule m && Name == m.Name;
        public override int GetHashCode() => Name.GetHashCode();
    }
}
