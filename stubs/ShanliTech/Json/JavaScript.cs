// Stands for ShanliTech.Json (outside code, not served): the JSON objects eChatMain builds for the
// host page (JavaScriptObject, JavaScriptArray) and their text (JavaScriptConvert.SerializeObject),
// handed on to Newtonsoft.Json.
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ShanliTech.Json
{
    /// <summary>
    /// JSON 对象 {"name":value,...}
    /// </summary>
    public class JavaScriptObject : Dictionary<string, object>
    {
    }

    /// <summary>
    /// JSON 数组 [value,...]
    /// </summary>
    public class JavaScriptArray : List<object>
    {
    }

    public static class JavaScriptConvert
    {
        public static string SerializeObject(object value)
        {
            return JsonConvert.SerializeObject(value);
        }
    }
}
