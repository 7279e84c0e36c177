/*
 * Turns JSON text into plain .NET values. Objects become Dictionary<string, object>, arrays become
 * List<object>, and every primitive becomes its text as a string. Parse(JsonValue) dispatches on
 * JsonType and recurses through ParseObject and ParseArray, while ParseDefault handles the leaves.
 */
using System;
using System.Collections.Generic;
using System.Json;

namespace SYVERIO.Util.Data
{
    public static class Json
    {
        /// <summary>
        /// A global switch that ParseDefault reads on each call. When it is true, a leaf text such
        /// as "ab" (with its quotes) becomes ab.
        /// </summary>
        public static bool RemoveSurroundingQuotes = false;

        public static object Parse(string data)
        {
            return Parse(JsonValue.Parse(data));
        }

        static object ParseObject(JsonObject json)
        {
            return Parse((JsonValue)json);
        }

        static object ParseArray(JsonArray json)
        {
            return Parse((JsonValue)json);
        }

        static object ParseDefault(JsonPrimitive json)
        {
            string result = json.ToString();
            // The length check keeps a lone quote character from being cut. Text made of just two
            // quotes becomes an empty string.
            if (RemoveSurroundingQuotes && result.Length >= 2 && result[0] == '"' && result[result.Length-1] == '"')
            {
                result = result.Substring(1, result.Length - 2);
            }
            return result;
        }

        static object Parse(JsonValue json)
        {
            switch (json.JsonType)
            {
                case JsonType.Array:
                    var jsonList = new List<object>();
                    foreach (var arrayItem in (JsonArray)json)
                    {
                        if (arrayItem is JsonPrimitive)
                            jsonList.Add(ParseDefault((JsonPrimitive)arrayItem));
                        else
                            jsonList.Add(arrayItem == null ? null : Parse(arrayItem));
                    }

                    return jsonList;

                case JsonType.Object:
                    var jsonObj = new Dictionary<string, object>();

                    foreach (var key in ((JsonObject)json).Keys)
                    {
                        var value = json[key];

                        // A JSON null value matches none of these tests, so its key is left out of
                        // the dictionary.
                        if (value is JsonPrimitive)
                            jsonObj[key] = ParseDefault((JsonPrimitive)value);
                        else if (value is JsonArray)
                            jsonObj[key] = ParseArray((JsonArray)value);
                        else if (value is JsonObject)
                            jsonObj[key] = ParseObject((JsonObject)value);
                    }

                    return jsonObj;

                default:
                    return ParseDefault((JsonPrimitive)json);
            }
        }
    }
}
