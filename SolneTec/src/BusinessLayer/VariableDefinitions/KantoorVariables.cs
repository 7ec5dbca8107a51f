/*
 * Offers the office details under Dutch "kantoor.*" names by lowering each name and delegating to
 * the "office.*" keys of OfficeVariables. Several names are aliases: "kantoor.bank" and
 * "kantoor.bank1" give the same value, as do the bic and iban pairs, while each "2" variant reads
 * the second account's key. The office data needs no constructor arguments, so no null check comes
 * before the switch.
 */
namespace SolneTec.BusinessLayer.VariableDefinitions
{
    public class KantoorVariables : OfficeVariables
    {
        #region Constructors

        public KantoorVariables()
        {
        }

        #endregion

        #region Methods

        public override string GetValue(string variableName)
        {
            switch (variableName.ToLower())
            {
                case "kantoor.naam":
                    return base.GetValue("office.name");
                case "kantoor.adres":
                    return base.GetValue("office.address");
                case "kantoor.plaats":
                    return base.GetValue("office.town");
                case "kantoor.postcode":
                    return base.GetValue("office.postcode");
                case "kantoor.telefoon":
                    return base.GetValue("office.phone");
                case "kantoor.fax":
                    return base.GetValue("office.fax");
                case "kantoor.email":
                    return base.GetValue("office.email");
                case "kantoor.website":
                    return base.GetValue("office.website");
                // The unnumbered name is kept next to the "1" name so templates using either form
                // resolve to the first account.
                case "kantoor.bank":
                case "kantoor.bank1":
                    return base.GetValue("office.bank");
                case "kantoor.bank2":
                    return base.GetValue("office.bank2");
                case "kantoor.bic":
                case "kantoor.bic1":
                    return base.GetValue("office.bic");
                case "kantoor.bic2":
                    return base.GetValue("office.bic2");
                case "kantoor.iban":
                case "kantoor.iban1":
                    return base.GetValue("office.iban");
                case "kantoor.iban2":
                    return base.GetValue("office.iban2");
                // The footer text comes from the base's document-foot key.
                case "kantoor.voettekst":
                    return base.GetValue("office.documentfoot");
                // These two map to the register-number and VAT keys of the base.
                case "kantoor.kvk":
                    return base.GetValue("office.registernumber");
                case "kantoor.btwnr":
                    return base.GetValue("office.vat");
                default:
                    // The error echoes the name with its original casing.
                    return "ERROR: Unknown variable name '" + variableName + "'.";
            }
        }

        #endregion

        #region Properties
        
        public override string Prefix
        {
            get
            {
                return "kantoor";
            }
        }

        #endregion
    }
}
