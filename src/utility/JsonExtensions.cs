/*
 * Extension methods for reading a JObject value with a fallback and for setting a property. Every
 * GetValueExt overload funnels into the three-argument form, which is where the missing, null,
 * empty-string and failed-conversion cases all return the default.
 */
using Newtonsoft.Json.Linq;

namespace CydeDex.utility
{
    /// <summary>
    /// JObject 取值、赋值扩展
    /// </summary>
    /// <remarks>
    /// GetValueExt 的 bool 和 string 附加参数没有调用方能说明其含义，它们不改变结果。
    /// </remarks>
    public static class JsonExtensions
    {
        /// <summary>
        /// 取文本值，缺失或为空返回 ""
        /// </summary>
        public static string GetValueExt(this JObject obj, string key)
        {
            // Resolves to the generic overload with T = string and "" as default.
            return obj.GetValueExt(key, "");
        }

        /// <summary>
        /// 取值，缺失、为空或无法转换返回 default(T)（string 返回 ""）
        /// </summary>
        public static T GetValueExt<T>(this JObject obj, string key)
        {
            // The (T)(object) cast lets "" be returned for string while other types get
            // default(T), e.g. 0 for int.
            return obj.GetValueExt(key, typeof(T) == typeof(string) ? (T)(object)"" : default(T));
        }

        /// <summary>
        /// 取值，缺失、为 null、为空文本或无法转换返回默认值
        /// </summary>
        public static T GetValueExt<T>(this JObject obj, string key, T defaultValue)
        {
            // A missing key returns null, while a JSON null returns a token of type Null, so both
            // checks are needed; a null obj throws here.
            JToken token = obj[key];
            if (token == null || token.Type == JTokenType.Null || token.Type == JTokenType.Undefined
                || (token.Type == JTokenType.String && (string)token == ""))
                return defaultValue;
            try
            {
                // ToObject converts across JSON types: the string "12" gives 12 as int, while
                // "abc" throws and the default is returned.
                return token.ToObject<T>();
            }
            catch
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// 取值，同 GetValueExt(key, defaultValue)
        /// </summary>
        public static T GetValueExt<T>(this JObject obj, string key, T defaultValue, bool flag)
        {
            return obj.GetValueExt(key, defaultValue);
        }

        /// <summary>
        /// 取值，同 GetValueExt(key, defaultValue)
        /// </summary>
        public static T GetValueExt<T>(this JObject obj, string key, T defaultValue, bool flag1, bool flag2)
        {
            return obj.GetValueExt(key, defaultValue);
        }

        /// <summary>
        /// 取值，同 GetValueExt(key, defaultValue)
        /// </summary>
        public static T GetValueExt<T>(this JObject obj, string key, T defaultValue, bool flag, string text)
        {
            return obj.GetValueExt(key, defaultValue);
        }

        /// <summary>
        /// 取值，同 GetValueExt(key, defaultValue)
        /// </summary>
        public static T GetValueExt<T>(this JObject obj, string key, T defaultValue, bool flag, string text1, string text2)
        {
            return obj.GetValueExt(key, defaultValue);
        }

        /// <summary>
        /// 取值，同 GetValueExt(key, defaultValue)
        /// </summary>
        public static T GetValueExt<T>(this JObject obj, string key, T defaultValue, bool flag1, bool flag2, string text1, string text2)
        {
            return obj.GetValueExt(key, defaultValue);
        }

        /// <summary>
        /// 添加或替换属性
        /// </summary>
        public static void SetProperty<T>(this JObject obj, string name, T value)
        {
            // A C# null becomes a JSON null; an existing JToken is stored directly, and anything
            // else is serialized with FromObject.
            obj[name] = value == null ? JValue.CreateNull() : (value as JToken ?? JToken.FromObject(value));
        }
    }
}
