/*
 * Reads, saves and clones a per-owner payment contract that is stored as one setting string of the
 * form prefix, or prefix followed by ":" and semicolon-separated arguments. GetContract looks up
 * the owner's value, falls back to the value looked up for Guid.Empty, then picks the first known
 * subtype whose prefix starts the value and gives the split arguments to that subtype's
 * ParseArguments. SaveContract writes the same format back through ConfigurationValue, so a
 * contract that is saved and read again round-trips. Subtypes supply the prefix, argument parsing,
 * the pay URL, validation and cloning.
 */
using Norlania.BusinessLogic;
using Norlania.Library.DataTypes;
using System;
using System.Collections.Generic;
using System.Linq;
using SolneTec.BusinessLayer;

namespace SolneTec.Modules.IdealContracts
{
    public abstract class IdealContract
    {
        protected abstract string ConfigurationValuePrefix { get; }
        
        /// <summary>
        /// Wordt gebruikt om per-legal-entity instellingen door te kunnen voeren.
        /// </summary>
        public Guid ContractOwnerId { get; set; }

        /// <summary>
        /// Returns true if there is only one contract for a Ixmemex instance, regardless of the business that owns
        /// an administration.
        /// </summary>
        public static bool OneContractForEntireOffice()
        {
            return !Configuration.Instance.IsSettingPerLegalEntity(_configurationKey);
        }

        private const string _configurationKey = "IdealContract";

        public static IdealContract GetContract(Guid ownerId)
        {
            var configurationValue = Configuration.Instance.GetLegalEntitySettingAsString(ownerId, _configurationKey, "");
            if (string.IsNullOrWhiteSpace(configurationValue))
            {
                configurationValue = Configuration.Instance.GetLegalEntitySettingAsString(Guid.Empty, _configurationKey, "");
            }
            // A value that is still blank after the fallback means no contract was ever
            // configured, so the owner gets a NoIdealContract.
            if (string.IsNullOrWhiteSpace(configurationValue))
            {
                return new NoIdealContract { ContractOwnerId = ownerId };
            }

            // Fresh instances are built on every call, so the returned contract is never shared
            // between owners. The candidates are tried in list order and the first prefix match
            // wins, so a prefix that is the start of another prefix would hide the longer one.
            var allContractTypes = new List<IdealContract> { new NoIdealContract(), new MollieIdealContract() };
            // The owner id is set on every candidate so that whichever one matches already carries
            // it for a later SaveContract.
            allContractTypes.ForEach(c => c.ContractOwnerId = ownerId);
            // A value whose prefix matches no candidate also falls back to NoIdealContract.
            var matchingContractType = allContractTypes.FirstOrDefault(c => configurationValue.StartsWith(c.ConfigurationValuePrefix));
            if (matchingContractType == null)
            {
                return new NoIdealContract { ContractOwnerId = ownerId };
            }
            // For a value made of a subtype's prefix followed by ":x;y", argumentPart becomes
            // ":x;y" and args becomes {"x","y"}. Any text after the prefix that does not start
            // with ":" is dropped, and args stays null.
            var argumentPart = StringTools.RemoveStart(configurationValue, matchingContractType.ConfigurationValuePrefix);
            string[] args = null;
            if(argumentPart.StartsWith(":"))
            {
                args = StringTools.RemoveStart(argumentPart, ":").Split(';');
            }
            // ParseArguments must accept null, because args is null whenever the value holds no
            // ":" part.
            matchingContractType.ParseArguments(args);
            return matchingContractType;
        }

        protected abstract void ParseArguments(string[] args);

        public void SaveContract()
        {
            Configuration.Instance.SetLegalEntitySetting(ContractOwnerId, _configurationKey, ConfigurationValue, false);
        }

        public abstract string GetPayOnlineUrl(decimal amountToPay, string paymentDescription);

        protected string ConfigurationValue
        {
            get
            {
                // A null argument array gives the bare prefix, which GetContract reads back with
                // args null. An empty array instead gives "prefix:", which reads back as one
                // empty-string argument.
                if (ConfigurationValueArguments == null)
                {
                    return ConfigurationValuePrefix; 
                }
                return ConfigurationValuePrefix + ":" + String.Join(";", ConfigurationValueArguments);
            }
        }

        protected abstract string[] ConfigurationValueArguments { get; }

        public abstract void Validate(DataValidation validation);
        public abstract IdealContract Clone(Guid newContractOwnerId);
    }
}
