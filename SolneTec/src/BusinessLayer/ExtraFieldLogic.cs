/*
 * Supplies the extra-field definitions for an entity type and turns raw field input into typed
 * values. Client and case definitions come from ClientLogic and CaseLogic, while other types are
 * read from storage. ConvertValueStringToObject maps blank input to null and parses strings into
 * decimal or DateTime according to the field's FlatTextBoxType.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Norlania.GUI;
using Norlania.Library.Converters;
using SolneTec.BusinessLayer.Entities;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataFilters;

namespace SolneTec.BusinessLayer
{
    public static class ExtraFieldLogic
    {
        /// <summary>
        /// The extra fields defined for one kind of entity; those of clients and cases come from
        /// the caches of ClientLogic and CaseLogic.
        /// </summary>
        public static ICollection<ExtraField> GetExtraFieldsFor(ExtraFieldFor entityType)
        {
            switch (entityType)
            {
                case ExtraFieldFor.Client:
                    return ClientLogic.ExtraFields;
                case ExtraFieldFor.Case:
                    return CaseLogic.ExtraFields;
                // Any type other than Client or Case reads the definitions available for the
                // employee table, as a new list on each call.
                default:
                    var filter = new ExtraFieldFilter { AvailableFor = EmployeeCrud.Instance.TableName };
                    return ExtraFieldCrud.Instance.ReadList(filter).Select(data => new ExtraField(data)).ToList();
            }
        }

        /// <summary>
        /// Whitespace-only strings become null for every field type. Values of non-numeric,
        /// non-date types are returned unchanged.
        /// </summary>
        public static object ConvertValueStringToObject(int fieldType, object value)
        {
            if (value == null)
            {
                return null;
            }
            if (value is string && string.IsNullOrWhiteSpace((string)value))
            {
                return null;
            }
            if (((FlatTextBoxType)fieldType).IsNumeric())
            {
                if (value is decimal)
                {
                    return value;
                }
                // A numeric field given something that is neither a decimal nor a string, such as
                // an int, falls through to return null.
                decimal convertedValue = 0.0M;
                if (value is string)
                {
                    convertedValue = NorlaniaTypeConverter.ToDecimal((string)value);
                    // For this type the parsed number is divided by 100: if the converter yields
                    // 1250, the stored value is 12.50.
                    if (fieldType == (int)FlatTextBoxType.CurrencyNoSymbol)
                    {
                        convertedValue /= 100;
                    }
                    return convertedValue;
                }
                return null;
            }
            else if (fieldType == (int)FlatTextBoxType.Date)
            {
                // A DateTime is kept as it is. Any other non-string value reaches ToDateTime as
                // null, because of the "as string" cast.
                return (value is DateTime) ? value : NorlaniaTypeConverter.ToDateTime(value as string);
            }
            return value;
        }
    }
}
