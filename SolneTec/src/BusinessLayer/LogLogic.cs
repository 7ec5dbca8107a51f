/*
 * Writes log entries for named integration components. Each call builds one Log entity and saves
 * it at once. The entity is stamped with the local time, the configured user name and the
 * application version, and the component is stored by its enum member name.
 */
using System;
using Norlania.Library.DataTypes;
using SolneTec.BusinessLayer.Entities;

namespace SolneTec.BusinessLayer
{
    public static class LogLogic
    {
        public enum Component
        {
            YukiService,
            ExactOnlineService,
            DocumentManagement,
            TwinfieldService,
            ApacheSolr,
            TiqTime,
            Email,
            Mollie,
            Sharepoint,
        }

        public static void LogInfo(Component component, string message)
        {
            Log(component, message, LogType.Information);
        }

        public static void LogError(Component component, string message)
        {
            Log(component, message, LogType.Error);
        }

        public static void LogWarning(Component component, string message)
        {
            Log(component, message, LogType.Warning);
        }

        private static void Log(Component component, string message, LogType type)
        {
            new BusinessLayer.Entities.Log()
            {
                Component = GetComponentName(component),
                Description = message,
                Timestamp = DateTime.Now,
                Type = type,
                User = Configuration.Instance.UserName,
                IxmemexVersion = GlobalVariables.AppVersion.ToString()
            }.Save();
        }

        /// <summary>
        /// Returns the member name, for example "Email". Renaming an enum member therefore changes
        /// the component text stored in new log entries. For a value that is not defined in the
        /// enum, Enum.GetName returns null.
        /// </summary>
        public static string GetComponentName(Component component)
        {
            return Enum.GetName(typeof(Component), component);
        }
    }
}
