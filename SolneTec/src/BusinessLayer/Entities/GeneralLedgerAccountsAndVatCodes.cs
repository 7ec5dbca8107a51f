/*
 * Loads and saves one set of office configuration entries whose keys start with
 * "AccountingBookNumber_" and, when Id is not empty, end with "_" plus Id. Inside the object the
 * keys are kept with that prefix and suffix removed. Open fills two dictionaries from the same
 * rows: _keyValue holds the working values and _original the values as loaded. Save compares the
 * two, updating rows whose value changed and inserting keys that were not loaded. GetValue and
 * UpdateValue strip the key first, so callers may pass either the short key or the full stored
 * key.
 */
using System;
using Norlania.BusinessLogic;
using Norlania.DataAccess.AbstractClasses;
using Norlania.DataAccess.DataCommands;
using Norlania.Library.DataTypes;
using System.Collections.Generic;

namespace SolneTec.BusinessLayer.Entities
{
    public class GeneralLedgerAccountsAndVatCodes : IBusinessObject
    {
        private Dictionary<string, string> _keyValue = new Dictionary<string, string>();
        /// <summary>
        /// Values as they were read by Open. Save compares against these to choose between updating
        /// and inserting.
        /// </summary>
        private Dictionary<string, string> _original = new Dictionary<string, string>();

        public GeneralLedgerAccountsAndVatCodes(Guid id)
        {
            // The constructor loads straight away, so a new instance already holds its entries.
            Open(id);
        }

        public Guid Id { get; set; }

        public void Delete()
        {
            throw new NotSupportedException();
        }

        public void Open(Guid id)
        {
            Id = id;

            // Both dictionaries are cleared so a reopen does not keep keys from the previous Id.
            _keyValue.Clear();
            _original.Clear();

            using(IDbSelectCommand select = DataCommandFactory.Instance.GetSelectDataCommand())
            {
                select.TableName = "OfficeConfiguration";
                select.AddField("OfficeConfigurationKey");
                select.AddField("OfficeConfigurationValue");
                select.Where.AddWhere("OfficeConfigurationIsDeleted", false);
                select.Where.AddWhereStartsWith("OfficeConfigurationKey", "AccountingBookNumber_");
                if(Id != Guid.Empty)
                {
                    // With an empty Id there is no suffix filter, so matching keys for any Id are
                    // read.
                    select.Where.AddWhereEndsWith("OfficeConfigurationKey", "_" + Id.ToString());
                }

                select.Execute();

                while(select.Read())
                {
                    string key = StripKey(select.GetString("OfficeConfigurationKey"));
                    string value = select.GetString("OfficeConfigurationValue");

                    // When two rows strip to the same key, the first row read is kept and later
                    // ones are ignored.
                    if (!_keyValue.ContainsKey(key))
                    {
                        _keyValue.Add(key, value);
                        _original.Add(key, value);
                    }
                }
            }
        }

        private string StripKey(string key)
        {
            // With an Id, "AccountingBookNumber_Sales_" plus Id is reduced to "Sales".
            key = StringTools.RemoveStart(key, "AccountingBookNumber_");
            key = StringTools.RemoveEnd(key, "_" + Id.ToString());

            return key;
        }

        private string FullKey(string key)
        {
            // This reverses StripKey. With an empty Id no suffix is appended.
            string result = "AccountingBookNumber_" + key;
            if(Id != Guid.Empty)
            {
                result += "_" + Id.ToString();
            }

            return result;
        }

        public void Save()
        {
            foreach(var pair in _keyValue)
            {
                // Keys whose value equals the loaded original cause no database call.
                WriteToDatabaseIfNeeded(pair);
            }
        }

        private void WriteToDatabaseIfNeeded(KeyValuePair<string, string> pair)
        {
            if(_original.TryGetValue(pair.Key, out var original))
            {
                if(original != pair.Value)
                {
                    UpdateRecord(pair);
                }
            }
            else
            {
                // The key was not loaded by Open, so it was added through UpdateValue and has no
                // row yet.
                InsertRecord(pair);
            }
        }

        private void UpdateRecord(KeyValuePair<string, string> pair)
        {
            using (IDbUpdateCommand update = DataCommandFactory.Instance.GetUpdateDataCommand())
            {
                update.TableName = "OfficeConfiguration";
                update.Where.AddWhere("OfficeConfigurationKey", FullKey(pair.Key));
                update.AddValue("OfficeConfigurationValue", pair.Value);
                update.Execute();
            }
        }

        private void InsertRecord(KeyValuePair<string, string> pair)
        {
            using (IDbInsertCommand insert = DataCommandFactory.Instance.GetInsertDataCommand())
            {
                insert.TableName = "OfficeConfiguration";
                // New rows get a fresh GUID and are marked as not deleted, so a later Open finds
                // them.
                insert.AddValue("OfficeConfigurationGUID", Guid.NewGuid());
                insert.AddValue("OfficeConfigurationIsDeleted", false);
                insert.AddValue("OfficeConfigurationKey", FullKey(pair.Key));
                insert.AddValue("OfficeConfigurationValue", pair.Value);
                insert.Execute();
            }

        }

        public void SetData(IData data)
        {
            throw new NotSupportedException();
        }

        public DataValidation Validate()
        {
            DataValidation result = new DataValidation();

            return result;
        }

        public string GetValue(string key)
        {
            key = StripKey(key);

            if(_keyValue.TryGetValue(key, out var value))
            {
                return value;
            }

            // A missing key gives an empty string, not null.
            return "";
        }

        public void UpdateValue(string key, string value)
        {
            key = StripKey(key);

            if(_keyValue.ContainsKey(key))
            {
                _keyValue[key] = value;
            }
            else
            {
                // Save will insert this key later, because it is absent from _original.
                _keyValue.Add(key, value);
            }
        }
    }
}
