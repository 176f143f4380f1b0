using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Roshambo.Data.ClientSide { }
namespace Roshambo.Data.ClientSide.Utils { }
namespace Roshambo.Networking.Utils { }

namespace Roshambo.Networking
{
    public partial class ServerManager
    {
        /// <summary>
        /// Turns what JsonConvert leaves (JObject, JArray, JValue, long) into the shapes the socket
        /// layer gives: dictionaries, lists, numbers as double, strings, bools and null.
        /// </summary>
        static Dictionary<string, object> deepParse(Dictionary<string, object> data)
        {
            var result = new Dictionary<string, object>();
            foreach (var pair in data)
            {
                result[pair.Key] = deepParseValue(pair.Value);
            }
            return result;
        }

        static object deepParseValue(object value)
        {
            if (value is JObject)
                return ((JObject)value).Properties().ToDictionary(p => p.Name, p => deepParseValue(p.Value));
            if (value is JArray)
                return ((JArray)value).Select(deepParseValue).ToList();
            if (value is JValue)
                return deepParseValue(((JValue)value).Value);
            if (value is long || value is int || value is decimal || value is float)
                return Convert.ToDouble(value);
            return value;
        }
    }
}
