/*
 * Posts JSON text over one shared HttpClient and parses the response body as a JObject. Post wraps
 * the text as UTF-8 JSON content and passes it to Send, which may swap the WeChat API origin for
 * the one configured in appSettings, then blocks until the call completes.
 */
using System.Configuration;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json.Linq;

namespace CydeDex.utility
{
    /// <summary>
    /// 微信接口 HTTP 调用
    /// </summary>
    public static class WebApiHelper
    {
        private const string WeChatOrigin = "https://api.weixin.qq.com";

        /// <summary>
        /// 共用的 HttpClient
        /// </summary>
        internal static readonly HttpClient Client = new HttpClient();

        /// <summary>
        /// POST JSON 文本，返回的 JSON 解析为 JObject
        /// </summary>
        public static JObject Post(string url, string data)
        {
            // A null body is sent as empty content.
            using (StringContent content = new StringContent(data ?? "", Encoding.UTF8, "application/json"))
            {
                return Send(url, content);
            }
        }

        /// <summary>
        /// 发送 POST，返回的 JSON 解析为 JObject；配置了 appSettings 的 WeChatApiOrigin 时用它替换微信接口地址的源
        /// </summary>
        internal static JObject Send(string url, HttpContent content)
        {
            string origin = ConfigurationManager.AppSettings["WeChatApiOrigin"];
            // The origin's trailing '/' is trimmed because the kept remainder of the URL already
            // starts with '/'.
            if (!string.IsNullOrEmpty(origin) && url.StartsWith(WeChatOrigin + "/"))
                url = origin.TrimEnd('/') + url.Substring(WeChatOrigin.Length);
            using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, url) { Content = content })
            using (HttpResponseMessage response = Client.Send(request))
            {
                // The body is parsed whatever the status code, so a non-JSON reply throws here.
                return JObject.Parse(response.Content.ReadAsStringAsync().GetAwaiter().GetResult());
            }
        }
    }
}
