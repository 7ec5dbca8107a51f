/*
 * Represents having no payment contract. It saves just the prefix "NoContract" with no arguments,
 * ignores any parsed arguments, returns an empty pay URL, adds nothing to validation and clones to
 * another owner unchanged.
 */
using Norlania.BusinessLogic;

namespace SolneTec.Modules.IdealContracts
{
    public class NoIdealContract : IdealContract
    {
        protected override string ConfigurationValuePrefix => "NoContract";

        protected override string[] ConfigurationValueArguments
        {
            get
            {
                // Null arguments make ConfigurationValue the bare prefix, with no ":" appended.
                return null;
            }
        }

        protected override void ParseArguments(string[] args)
        {
        }

        public override string GetPayOnlineUrl(decimal amountToPay, string paymentDescription)
        {
            return string.Empty;
        }

        public override void Validate(DataValidation validation)
        {
        }

        public override IdealContract Clone(System.Guid newContractOwnerId)
        {
            return new NoIdealContract { ContractOwnerId = newContractOwnerId };
        }
    }
}
