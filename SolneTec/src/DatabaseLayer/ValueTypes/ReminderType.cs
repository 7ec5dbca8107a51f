using System.Collections.Generic;
using Norlania.Library.DataTypes;
using SolneTec.BusinessLayer;

namespace SolneTec.DatabaseLayer.ValueTypes
{
    /// <summary>
    /// Kind of reminder (RemindersType, InvoicesLastReminderType), stored as an integer that grows
    /// with each next step, so MAX() over an invoice's reminders gives its last type. Each type
    /// reads its head, concerning line and closing sentence from the office settings.
    /// </summary>
    public class ReminderType : DataValue<int>
    {
        private string _headKey;
        private string _concerningKey;
        private string _closingSentenceKey;

        public static ReminderType
            Undefined = new ReminderType { _dbValue = 0 },
            FirstReminder = new ReminderType { _dbValue = 1, _headKey = Configuration.REMINDER_HEAD_FIRST, _concerningKey = Configuration.REMINDER_CONCERNING_FIRST, _closingSentenceKey = Configuration.REMINDER_CLOSING_FIRST },
            SecondReminder = new ReminderType { _dbValue = 2, _headKey = Configuration.REMINDER_HEAD_SECOND, _concerningKey = Configuration.REMINDER_CONCERNING_SECOND, _closingSentenceKey = Configuration.REMINDER_CLOSING_SECOND },
            FinalReminder = new ReminderType { _dbValue = 3, _headKey = Configuration.REMINDER_HEAD_FINAL, _concerningKey = Configuration.REMINDER_CONCERNING_FINAL, _closingSentenceKey = Configuration.REMINDER_CLOSING_LAST };

        public static IEnumerable<ReminderType> GetAll()
        {
            yield return Undefined;
            yield return FirstReminder;
            yield return SecondReminder;
            yield return FinalReminder;
        }

        /// <summary>
        /// An integer matching no type maps to Undefined.
        /// </summary>
        public static ReminderType GetByDbValue(int value)
        {
            return GetByDbValue(value, GetAll(), Undefined);
        }

        public string GetHead(Language language)
        {
            return GetSetting(_headKey, language);
        }

        public string GetConcerning(Language language)
        {
            return GetSetting(_concerningKey, language);
        }

        public string GetClosingSentence(Language language)
        {
            return GetSetting(_closingSentenceKey, language);
        }

        /// <summary>
        /// Undefined has no settings and gives an empty text.
        /// </summary>
        private static string GetSetting(string key, Language language)
        {
            return key == null ? string.Empty : Configuration.Instance.GetSettingAsLanguageString(key, language);
        }
    }
}
