/*
 * Holds the terms of one licence: office name, expiry date, fee-earner count, web-app user limit,
 * a required employee and a list of enabled module codes. The constructor and SetId are internal,
 * so instances are built and given an identity inside this assembly, while outside code only reads
 * them. Each Module* property checks the stored list for one fixed code.
 */
using System;
using System.Collections.Generic;

namespace SolneTec.License
{
    public sealed class License
    {
        /// <summary>
        /// Stays Guid.Empty until SetId is called, because the constructor does not take an id.
        /// </summary>
        private Guid _id;
        private string _officeName;
        private string _requiredEmployee;
        private int _maxWebAppUsers;
        private DateTime _expirationDate;
        private int _numberOfFeeEarners;
        /// <summary>
        /// The caller's list is kept by reference and returned as is by Modules, so anything that
        /// changes that list also changes every Module* answer.
        /// </summary>
        private List<string> _modules;
    
        internal License(string officeName, DateTime expirationDate, int numberOfFeeEarners, List<string> modules, string requiredEmployee, int maxWebAppUsers)
        {
            _officeName = officeName;
            _expirationDate = expirationDate;
            _numberOfFeeEarners = numberOfFeeEarners;
            _modules = modules;
            _requiredEmployee = requiredEmployee;
            _maxWebAppUsers = maxWebAppUsers;
        }

        internal void SetId(Guid value)
        {
            _id = value;
        }

        public Guid Id => _id;

        public string OfficeName => _officeName;

        public string RequiredEmployee => _requiredEmployee;

        public int MaxWebAppUsers => _maxWebAppUsers;

        public DateTime ExpirationDate => _expirationDate;

        public int NumberOfFeeEarners => _numberOfFeeEarners;

        public List<string> Modules => _modules;
        
        /// <summary>
        /// List.Contains compares strings exactly and case-sensitively, so "Plus" would not enable
        /// this module. A null module list makes this and every other Module* property throw.
        /// </summary>
        public bool ModulePlus => _modules.Contains("plus");
        
        public bool ModuleAccountingExport => _modules.Contains("accounting-export");
        
        public bool ModuleDocumentManagement => _modules.Contains("document-management");
        
        public bool ModuleAgenda => _modules.Contains("agenda");
        
        public bool ModuleElectronicBilling => _modules.Contains("electronic-billing");
        
        public bool ModuleSalesReports => _modules.Contains("sales-reports");
        
        /// <summary>
        /// Reads the "data-protection" code, not a code named after the property.
        /// </summary>
        public bool ModuleUsersAndPermissions => _modules.Contains("data-protection");
        
        public bool ModuleSubscriptionFees => _modules.Contains("subscription-fees");
        
        public bool ModuleTrustAccountAdministration => _modules.Contains("trust-administration");
        
        public bool ModuleIncasso => _modules.Contains("incasso");
        
        public bool ModuleSharepoint => _modules.Contains("sharepoint");
    }
}
