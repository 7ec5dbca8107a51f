/*
 * Reads the contact-information records linked to one contact person and returns them as filtered
 * lists or single values. Every getter calls InitializeDataList, then scans _dataList. It skips
 * entries with empty Data and matches on the numeric Type code, either 0 and 1 together or a
 * single code from 0 to 3. The list getters return read-only wrappers over new lists. The GetFirst
 * getters return the first match in _dataList enumeration order, or an empty string when nothing
 * matches.
 */
using Norlania.BusinessLogic;
using Norlania.Library;
using System;
using System.Collections.Generic;
using System.Linq;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataFilters;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.BusinessLayer.Entities.OneToMany
{
    internal class ContactPersonContactInformation : GenericOneToMany<ContactInformationData>
    {
        private ContactPersonContactInformation()
        {
        }

        public ContactPersonContactInformation(Guid contactPersonId)
        {
            _oneId = contactPersonId;

            _crud = ContactInformationCrud.Instance;

            // The filter restricts the rows to this contact person id rather than to a client.
            _filter = new ContactInformationFilter();
            ((ContactInformationFilter)_filter).ContactPersonId = contactPersonId;
        }

        /// <summary>
        /// Accepts both Type 0 and Type 1, so the result holds the entries that
        /// GetAllOnlyPhoneNumbers and GetAllMobileNumbers would each return.
        /// </summary>
        public ICollection<string> GetAllTelephoneNumbers()
        {
            InitializeDataList();

            // Count is used as the starting capacity.
            var ret = new List<string>(Count);

            foreach (ContactInformationData data in _dataList.Values)
            {
                if (data.Data.Value.Length > 0)
                {
                    if (data.Type.Value == 0 || data.Type.Value == 1)
                    {
                        ret.Add(data.Data.Value);
                    }
                }
            }

            // AsReadOnly wraps the list, so a caller that tries to add or remove through the
            // returned ICollection gets NotSupportedException.
            return ret.AsReadOnly();
        }

        /// <summary>
        /// Only Type 0 is accepted, unlike GetAllTelephoneNumbers, which also takes Type 1.
        /// </summary>
        public ICollection<string> GetAllOnlyPhoneNumbers()
        {
            InitializeDataList();

            var ret = new List<string>(Count);

            foreach (ContactInformationData data in _dataList.Values)
            {
                if (data.Data.Value.Length > 0 && data.Type.Value == 0)
                {
                    ret.Add(data.Data.Value);
                }
            }

            return ret.AsReadOnly();
        }

        /// <summary>
        /// Only Type 1 entries with non-empty Data are collected.
        /// </summary>
        public ICollection<string> GetAllMobileNumbers()
        {
            InitializeDataList();

            var ret = new List<string>(Count);

            foreach (ContactInformationData data in _dataList.Values)
            {
                if (data.Data.Value.Length > 0 && data.Type.Value == 1)
                {
                    ret.Add(data.Data.Value);
                }
            }

            return ret.AsReadOnly();
        }

        /// <summary>
        /// Only Type 2 entries with non-empty Data are collected.
        /// </summary>
        public ICollection<string> GetAllFaxNumbers()
        {
            InitializeDataList();

            var ret = new List<string>(Count);

            foreach (ContactInformationData data in _dataList.Values)
            {
                if (data.Data.Value.Length > 0 && data.Type.Value == 2)
                {
                    ret.Add(data.Data.Value);
                }
            }

            return ret.AsReadOnly();
        }

        /// <summary>
        /// Only Type 3 entries with non-empty Data are collected.
        /// </summary>
        internal ICollection<string> GetAllEmailAddresses()
        {
            InitializeDataList();

            var ret = new List<string>(Count);

            foreach (ContactInformationData data in _dataList.Values)
            {
                if (data.Data.Value.Length > 0 && data.Type.Value == 3)
                {
                    ret.Add(data.Data.Value);
                }
            }

            return ret.AsReadOnly();
        }

        /// <summary>
        /// Example: for entries of Type 1, then Type 3 with empty Data, then Type 3 with a value,
        /// the empty one is skipped and the third entry's value is returned.
        /// </summary>
        internal string GetFirstEmailAddress()
        {
            InitializeDataList();

            foreach (ContactInformationData data in _dataList.Values.Where(data => (data.Data.Value.Length > 0 && data.Type.Value == 3)))
            {
                return data.Data.Value;
            }

            // Returns an empty string, not null, when no entry matches, so callers can test Length
            // directly.
            return string.Empty;
        }

        /// <summary>
        /// Accepts Type 0 or 1, so it can return the same value GetFirstMobileNumber would.
        /// GetFirstTelephoneNumber is the variant restricted to Type 0.
        /// </summary>
        internal string GetFirstPhoneNumber()
        {
            InitializeDataList();

            foreach (ContactInformationData data in _dataList.Values)
            {
                if (data.Data.Value.Length > 0)
                {
                    if (data.Type.Value == 0 || data.Type.Value == 1)
                    {
                        return data.Data.Value;
                    }
                }
            }

            return string.Empty;
        }

        internal string GetFirstMobileNumber()
        {
            InitializeDataList();

            foreach (ContactInformationData data in _dataList.Values.Where(data => (data.Data.Value.Length > 0 && data.Type.Value == 1)))
            {
                return data.Data.Value;
            }

            return string.Empty;
        }

        internal string GetFirstFaxNumber()
        {
            InitializeDataList();

            foreach (ContactInformationData data in _dataList.Values.Where(data => (data.Data.Value.Length > 0 && data.Type.Value == 2)))
            {
                return data.Data.Value;
            }

            return string.Empty;
        }

        /// <summary>
        /// Only Type 0 is accepted, which makes this the single-code counterpart of
        /// GetFirstPhoneNumber.
        /// </summary>
        internal string GetFirstTelephoneNumber()
        {
            InitializeDataList();

            foreach (ContactInformationData data in _dataList.Values.Where(data => (data.Data.Value.Length > 0 && data.Type.Value == 0)))
            {
                return data.Data.Value;
            }

            return string.Empty;
        }
    }
}
