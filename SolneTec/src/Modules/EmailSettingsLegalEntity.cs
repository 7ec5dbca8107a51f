using System;
using Newtonsoft.Json;
using SolneTec.BusinessLayer;

namespace SolneTec.Modules
{
    /// <summary>
    /// The e-mail settings of one legal entity (Guid.Empty: the whole office). They are stored as one
    /// JSON value under the office setting "EmailSettings", per legal entity "EmailSettings_&lt;id&gt;".
    /// </summary>
    public class EmailSettingsLegalEntity
    {
        [JsonIgnore]
        public Guid LegalEntityId { get; set; }

        public string EmailFrom { get; set; } = string.Empty;
        public string EmailCc { get; set; } = string.Empty;
        public string EmailBcc { get; set; } = string.Empty;
        public string SmtpServer { get; set; } = string.Empty;

        /// <summary>
        /// One of Configuration.EncryptionType: "Geen", "SSL" or "TLS".
        /// </summary>
        public string Encryption { get; set; } = Configuration.EncryptionType.None;
        public int Port { get; set; } = 25;
        public string SmtpUser { get; set; } = string.Empty;
        public string SmtpPassword { get; set; } = string.Empty;
        public bool AskReadConfirmation { get; set; }
        public bool OutlookSendEmailDirectly { get; set; }

        [JsonIgnore]
        public EmailClient Client { get; set; } = EmailClient.GetDefaultClient;

        [JsonProperty("Client")]
        private string ClientName
        {
            get => Client?.Name;
            set => Client = EmailClient.FromName(value);
        }

        [JsonIgnore]
        public SslOption OptionSslTls { get; set; } = SslOption.StartTlsWhenAvailable;

        [JsonProperty("OptionSslTls")]
        private int OptionSslTlsDbValue
        {
            get => OptionSslTls.GetBaseValue();
            set => OptionSslTls = SslOption.GetByDbValue(value);
        }

        [JsonIgnore]
        public bool HasUserNameAndPassword => !string.IsNullOrEmpty(SmtpUser) && !string.IsNullOrEmpty(SmtpPassword);

        /// <summary>
        /// Reads the settings of the legal entity; when it has none of its own, those of the office.
        /// </summary>
        public void LoadEmailSettingsForLegalEntity(Guid legalEntityId)
        {
            LegalEntityId = legalEntityId;
            string json = Configuration.Instance.GetLegalEntitySettingAsString(legalEntityId, Configuration.EMAIL_SETTINGS);
            if (string.IsNullOrWhiteSpace(json) && legalEntityId != Guid.Empty)
            {
                json = Configuration.Instance.GetSettingAsString(Configuration.EMAIL_SETTINGS, string.Empty);
            }

            if (!string.IsNullOrWhiteSpace(json))
            {
                JsonConvert.PopulateObject(json, this);
            }
        }

        /// <summary>
        /// Stores these settings under the legal entity of LegalEntityId (Guid.Empty: for the whole office).
        /// </summary>
        public void SetEmailSettingsByGuidToConfiguration()
        {
            Configuration.Instance.SetLegalEntitySetting(LegalEntityId, Configuration.EMAIL_SETTINGS, JsonConvert.SerializeObject(this));
        }
    }
}
