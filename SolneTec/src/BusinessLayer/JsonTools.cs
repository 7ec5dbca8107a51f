using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SolneTec.BusinessLayer
{
    /// <summary>
    /// Small helpers for JSON texts stored in a column, such as a text per language keyed by its
    /// RFC 4646 tag.
    /// </summary>
    internal static class JsonTools
    {
        /// <summary>
        /// The value of the first property named key (searched depth first), or default(T) when
        /// there is none.
        /// </summary>
        public static T GetFirstValue<T>(JToken token, string key)
        {
            JContainer container = token as JContainer;
            JProperty property = container == null ? null : container.DescendantsAndSelf().OfType<JProperty>().FirstOrDefault(p => p.Name == key);
            return property == null ? default(T) : property.Value.ToObject<T>();
        }

        /// <summary>
        /// Sets key to value in the JSON object text (an empty text counts as an empty object) and
        /// returns the new text.
        /// </summary>
        public static string UpdateOrAddProperty(string json, string key, string value)
        {
            JObject jObject = string.IsNullOrWhiteSpace(json) ? new JObject() : JObject.Parse(json);
            jObject[key] = value;
            return jObject.ToString(Formatting.None);
        }
    }
}
