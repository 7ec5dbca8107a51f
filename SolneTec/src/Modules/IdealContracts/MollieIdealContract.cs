/*
 * Keeps a Mollie API key as a payment contract's only argument. It passes the key to Mollie to
 * build payment links, checks it with Mollie during validation, and copies it when the contract is
 * cloned for another owner. ConfigurationValueArguments yields the key alone, and ParseArguments
 * reads it back from index zero.
 */
using Norlania.BusinessLogic;
using Internationalization;
using System;

namespace SolneTec.Modules.IdealContracts
{
    public class MollieIdealContract : IdealContract
    {
        protected override string ConfigurationValuePrefix => "Mollie";

        protected override string[] ConfigurationValueArguments => new[] { ApiKey };

        protected override void ParseArguments(string[] args)
        {
            // Assumes at least one argument; a stored "Mollie" without ":" makes args null and
            // throws here.
            ApiKey = args[0];
        }

        public override string GetPayOnlineUrl(decimal amountToPay, string paymentDescription)
        {
            return Mollie.GetPayOnlineUrl(amountToPay, paymentDescription, ApiKey);
        }

        public string ApiKey { get; set; }

        public override void Validate(DataValidation validation)
        {
            // Both outcomes add a message, so even a valid key shows a warning asking the user to
            // confirm the profile name it belongs to.
            if (Mollie.CheckApiKey(ApiKey, out string profileName, out string errorMessage))
            {
                if (String.IsNullOrWhiteSpace(profileName))
                {
                    validation.AddMessage(I.T("Voor de ingevulde API-sleutel {0} kon geen bedrijfsnaam achterhaald worden. Weer u zeker dat dit uw API-sleutel is?",
                        ApiKey), DataValidationEnumeration.DataWarning);
                }
                else
                {
                    validation.AddMessage(I.T("De ingevulde API-sleutel {0} hoort bij {1}. Is dit de naam van uw kantoor?", ApiKey, profileName), DataValidationEnumeration.DataWarning);
                }
            }
            else
            {
                // An invalid key is the only outcome marked DataInvalid rather than a warning, and
                // Mollie's error text follows on its own line.
                validation.AddMessage(I.T("De ingevulde API-sleutel {0} is geen geldig API-sleutel bij Mollie.", ApiKey) + Environment.NewLine +
                    I.T("Foutmelding: {0}", errorMessage), DataValidationEnumeration.DataInvalid);
            }
        }

        public override IdealContract Clone(Guid newContractOwnerId)
        {
            // The cloned contract keeps the same API key and takes newContractOwnerId as its
            // owner.
            return new MollieIdealContract { ApiKey = ApiKey , ContractOwnerId = newContractOwnerId };
        }
    }
}
