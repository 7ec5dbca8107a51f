/*
 * Pairs every extra field defined for one entity kind with one entity's stored value, building
 * that list lazily and caching it. Lookups by code or name fill the cache on first use, while
 * FillCacheWithData takes values the caller has already loaded. The cache stays until
 * InvalidateCache clears it, so values changed later are not seen before then.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Norlania.BusinessLogic;
using Norlania.DataAccess.DataCommands;
using Norlania.Library.Converters;
using SolneTec.DatabaseLayer.DataCrud;
using SolneTec.DatabaseLayer.DataFilters;
using SolneTec.DatabaseLayer.DataTypes;

namespace SolneTec.BusinessLayer.Entities.Lists
{
	public class ExtraFieldValues
	{
		private readonly Guid _entityId;
		private readonly ExtraFieldFor _entityType;

		private List<FieldWithValue> _cache;

		public ExtraFieldValues(ExtraFieldFor entityType, Guid entityId)
		{
			_entityId = entityId;
			_entityType = entityType;
		}

		public void InvalidateCache()
		{
			_cache = null;
		}

		public void FillCacheIfNeeded()
		{
			if (_cache != null) return;

			// The cache is set before the early return, so an entity kind with no fields is not
			// queried again.
			_cache = new List<FieldWithValue>();

			var fieldsToUse = ExtraFieldLogic.GetExtraFieldsFor(_entityType);
			if (!fieldsToUse.Any()) return;

			var allValues = new ExtraFieldValueList();
			allValues.ReadList(new ExtraFieldValueFilter { EntityGUID = _entityId });

			foreach (var field in fieldsToUse)
			{
				// A field with no stored value gets a null Value; if several values share the
				// field id, the first one wins.
				var fieldValue = allValues.FirstOrDefault(fieldValue => fieldValue.FieldGUID == field.Id);
				_cache.Add(new FieldWithValue(field, fieldValue));
			}
		}

		public void FillCacheWithData(IEnumerable<ExtraFieldValue> extraFieldValues)
		{
			// Replaces any existing cache; values for fields not defined for this entity kind are
			// dropped, and the entity ids in the input are not checked.
			_cache = new List<FieldWithValue>();

			var fieldsToUse = ExtraFieldLogic.GetExtraFieldsFor(_entityType);
			foreach (var field in fieldsToUse)
			{
				var fieldValue = extraFieldValues.FirstOrDefault(fieldValue => fieldValue.FieldGUID == field.Id);
				_cache.Add(new FieldWithValue(field, fieldValue));
			}
		}

		public List<FieldWithValue> GetAllFieldsAndValues()
		{
			FillCacheIfNeeded();
			return _cache;
		}

		public string GetStringValueOrDefault(string codeOrName)
		{
			// Yields "" when the name is empty, no field matches, or the value is blank and the
			// field's default is null.
			return GetFieldWithValue(codeOrName)?.GetStringValueOrDefault() ?? "";
		}

		public DateTime GetDateTimeValue(string codeOrName)
		{
			return GetStringValueOrDefault(codeOrName).ToDateTime();
		}

		public int GetIntegerValue(string codeOrName)
		{
			if (int.TryParse(GetStringValueOrDefault(codeOrName), out var result))
			{
				return result;
			}
			return 0;
		}

		private FieldWithValue GetFieldWithValue(string codeOrName)
		{
			if (string.IsNullOrEmpty(codeOrName)) return null;

			FillCacheIfNeeded();
			// A code match wins over a name match: if field A has name X and field B has code X, B
			// is returned.
			return _cache.FirstOrDefault(f => f.Field.Code == codeOrName) ?? _cache.FirstOrDefault(f => f.Field.Name == codeOrName);
		}

		public class FieldWithValue
		{
			public readonly ExtraField Field;
			public readonly ExtraFieldValue Value;

			public FieldWithValue(ExtraField field, ExtraFieldValue value)
			{
				Field = field;
				Value = value;
			}

			public bool HasValue => !string.IsNullOrWhiteSpace(Value?.Value);

			public string GetStringValue()
			{
				return Value?.Value ?? "";
			}

			public string GetStringValueOrDefault()
			{
				if (HasValue) return Value.Value;

				return Field.DefaultStringValue;
			}
		}
	}
}
