/*
 * Holds the definition of a configurable extra field (name, default value, value type and value
 * format) and round-trips it through a semicolon-separated "key=value;" text. The string
 * constructor splits the text, decodes each value with the converter's entity decoding and hands
 * each pair to ReadFieldProperty, which maps keys to properties. ToString does the reverse: it
 * encodes each non-empty text property and always writes ValueType. Init runs first in both
 * constructors, so any key missing from the text keeps an empty string or the string type.
 */
using System;
using System.Text;
using Norlania.Library.Converters;

namespace SolneTec.CustomerSettings
{
    public class ExtraField
    {
        private string _fieldName;
        private string _defaultValue;
        private ExtraFieldTypeEnumeration _valueType;
        private string _valueFormat;

        public ExtraField()
        {
            Init();
        }

        public ExtraField(string configuration)
        {
            Init();
            // The text is split before any value is decoded, so the split only ever sees values in
            // their encoded form.
            string[] fields = configuration.Split(new char[] { ';' });
            foreach (string field in fields)
            {
                int pos = field.IndexOf('=');
                // pos > 0 skips segments with no '=' and segments that start with '=' (an empty
                // key). It also skips the empty trailing segment after the last ';'. Example:
                // "Fieldname=Code;ValueType=Numeric;" gives "Fieldname=Code", "ValueType=Numeric"
                // and "", and the last one is ignored.
                if (pos > 0)
                {
                    string key = field.Substring(0, pos);
                    // Only the first '=' separates key from value, so "ValueFormat=a=b" gives key
                    // "ValueFormat" and value "a=b".
                    string value = field.Substring(pos + 1);
                    value = NorlaniaTypeConverter.EntityRepresentationToString(value);
                    ReadFieldProperty(key, value);
                }
            }
        }

        /// <summary>
        /// These defaults are also what ToString leaves out (the empty strings) or writes as
        /// "String" (the type).
        /// </summary>
        private void Init()
        {
            FieldName = "";
            DefaultValue = "";
            ValueType = ExtraFieldTypeEnumeration.StringValue;
            ValueFormat = "";
        }

        public override string ToString()
        {
            StringBuilder strbldr = new StringBuilder();
            // Null or empty text properties are omitted entirely. When the text is parsed back,
            // their absence leaves Init's empty string, so an empty value round-trips as empty.
            if (FieldName!=null && FieldName.Length>0)
            {
                strbldr.Append("Fieldname=");
                strbldr.Append(NorlaniaTypeConverter.StringToEntityRepresentation(FieldName));
                strbldr.Append(";");
            }
            if (DefaultValue != null && DefaultValue.Length > 0)
            {
                strbldr.Append("DefaultValue=");
                strbldr.Append(NorlaniaTypeConverter.StringToEntityRepresentation(DefaultValue));
                strbldr.Append(";");
            }
            if (ValueFormat != null && ValueFormat.Length > 0)
            {
                strbldr.Append("ValueFormat=");
                strbldr.Append(NorlaniaTypeConverter.StringToEntityRepresentation(ValueFormat));
                strbldr.Append(";");
            }
            // ValueType is written even when it holds the default, using the single spelling from
            // FieldTypeToString.
            strbldr.Append("ValueType=");
            strbldr.Append(FieldTypeToString(ValueType));
            strbldr.Append(";");

            return strbldr.ToString();
        }

        private void ReadFieldProperty(string key, string value)
        {
            // Keys are compared ordinally and case-sensitively. The "Fieldname" spelling written
            // by ToString is accepted alongside "FieldName". Unknown keys are ignored silently,
            // and a repeated key overwrites the earlier value.
            if (key.Equals("FieldName") || key.Equals("Fieldname"))
            {
                FieldName = value;
                return;
            }
            if (key.Equals("DefaultValue"))
            {
                DefaultValue = value;
                return;
            }
            if (key.Equals("ValueFormat"))
            {
                ValueFormat = value;
                return;
            }
            if (key.Equals("ValueType"))
            {
                ValueType = ToFieldType(value);
                return;
            }
        }

        /// <summary>
        /// Maps each accepted spelling to the enumeration, case-sensitively; most types have two
        /// aliases. Anything unrecognised, such as "integer" in lower case or "Bool", falls back to
        /// the string type instead of failing.
        /// </summary>
        private static ExtraFieldTypeEnumeration ToFieldType(string str)
        {
            if (str.Equals("Integer") || str.Equals("Numeric"))
            {
                return ExtraFieldTypeEnumeration.NumericValue;
            }
            else if (str.Equals("AutoNumeric"))
            {
                return ExtraFieldTypeEnumeration.AutoNumericValue;
            }
            else if (str.Equals("Date") || str.Equals("DateTime"))
            {
                return ExtraFieldTypeEnumeration.DateValue;
            }
            else if (str.Equals("String") || str.Equals("Text"))
            {
                return ExtraFieldTypeEnumeration.StringValue;
            }
            else if (str.Equals("FormattedString") || str.Equals("FormattedText"))
            {
                return ExtraFieldTypeEnumeration.FormattedStringValue;
            }
            else if (str.Equals("Money") || str.Equals("Currency"))
            {
                return ExtraFieldTypeEnumeration.MoneyValue;
            }
            else if (str.Equals("YesNo") || str.Equals("Boolean"))
            {
                return ExtraFieldTypeEnumeration.YesNoValue;
            }
            else if (str.Equals("YesNoUnknown") || str.Equals("Trivalent"))
            {
                return ExtraFieldTypeEnumeration.YesNoUnknownValue;
            }
            else
            {
                return ExtraFieldTypeEnumeration.StringValue;
            }
        }

        /// <summary>
        /// Each type gets one spelling that ToFieldType maps back to the same value, so ValueType
        /// survives a ToString-then-parse round trip. Any value outside the listed members is
        /// written as "String".
        /// </summary>
        private static string FieldTypeToString(ExtraFieldTypeEnumeration fieldType)
        {
            switch (fieldType)
            {
                case ExtraFieldTypeEnumeration.StringValue: return "String";
                case ExtraFieldTypeEnumeration.NumericValue: return "Numeric";
                case ExtraFieldTypeEnumeration.MoneyValue: return "Money";
                case ExtraFieldTypeEnumeration.DateValue: return "Date";
                case ExtraFieldTypeEnumeration.FormattedStringValue: return "FormattedString";
                case ExtraFieldTypeEnumeration.YesNoValue: return "YesNo";
                case ExtraFieldTypeEnumeration.YesNoUnknownValue: return "YesNoUnknown";
                case ExtraFieldTypeEnumeration.AutoNumericValue: return "AutoNumeric";
                default: return "String";
            }
        }


        public string FieldName
        {
            get { return _fieldName; }
            set { _fieldName = value; }
        }

        public string DefaultValue
        {
            get { return _defaultValue; }
            set { _defaultValue = value; }
        }

        public ExtraFieldTypeEnumeration ValueType
        {
            get { return _valueType; }
            set { _valueType = value; }
        }

        public string ValueFormat
        {
            get { return _valueFormat; }
            set { _valueFormat = value; }
        }
    }
}
