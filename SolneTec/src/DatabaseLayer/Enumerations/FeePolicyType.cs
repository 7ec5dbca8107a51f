using System.Collections.Generic;
using System.Linq;
using Norlania.Library.DataTypes;

namespace SolneTec.DatabaseLayer.Enumerations
{
    /// <summary>
    /// Kind of fee policy (FeePoliciesType column): hour based, fixed price or a subscription,
    /// each pairing a stored integer with a Dutch display name.
    /// </summary>
    public class FeePolicyType : DataValue<int>
    {
        public string Name { get; private set; }

        /// <summary>
        /// Length of one subscription period in months; 0 for a type that is no subscription.
        /// </summary>
        public int NumberOfMonthsInSubscription { get; private set; }

        public static FeePolicyType
            Undefined = new FeePolicyType { _dbValue = -1, Name = "(onbepaald)" },
            Unknown = new FeePolicyType { _dbValue = 0, Name = "onbekend" },
            OneHourFee = new FeePolicyType { _dbValue = 1, Name = "uurtarief" },
            CompletePolicy = new FeePolicyType { _dbValue = 2, Name = "volledig tariefbeleid" },
            FixedPrice = new FeePolicyType { _dbValue = 3, Name = "vaste prijs" },
            MonthlySubscription = new FeePolicyType { _dbValue = 4, Name = "maandabonnement", NumberOfMonthsInSubscription = 1 },
            QuarterlySubscription = new FeePolicyType { _dbValue = 5, Name = "kwartaalabonnement", NumberOfMonthsInSubscription = 3 },
            YearlySubscription = new FeePolicyType { _dbValue = 6, Name = "jaarabonnement", NumberOfMonthsInSubscription = 12 };

        /// <summary>
        /// The monthly, quarterly and yearly subscriptions.
        /// </summary>
        public static IEnumerable<FeePolicyType> Subscriptions
        {
            get
            {
                yield return MonthlySubscription;
                yield return QuarterlySubscription;
                yield return YearlySubscription;
            }
        }

        /// <summary>
        /// Lists every defined type, including Undefined, for lookups and pick lists.
        /// </summary>
        public static IEnumerable<FeePolicyType> GetAll()
        {
            yield return Undefined;
            yield return Unknown;
            yield return OneHourFee;
            yield return CompletePolicy;
            yield return FixedPrice;
            foreach (var subscription in Subscriptions)
                yield return subscription;
        }

        /// <summary>
        /// An integer matching no listed type maps to Undefined rather than failing.
        /// </summary>
        public static FeePolicyType GetByDbValue(int value)
        {
            return GetByDbValue(value, GetAll(), Undefined);
        }

        public bool IsSubscription => Subscriptions.Contains(this);

        /// <summary>
        /// Activities are billed by the hour: an hour fee or a complete policy.
        /// </summary>
        public bool IsHourFeeBased => this == OneHourFee || this == CompletePolicy;

        public bool IsSubscriptionOrFixedFee => IsSubscription || this == FixedPrice;

        /// <summary>
        /// Display text is the Dutch name, so lists bound to these values show it directly.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
