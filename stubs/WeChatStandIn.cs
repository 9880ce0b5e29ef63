// Stands in for the WeChat official-account HTTP API (https://api.weixin.qq.com) for the tests and
// the example: the six paths MsgSend calls, on http://127.0.0.1:<port>/, with the uploaded files,
// materials and news kept in memory. Any non-empty access_token is accepted; files count as images
// by their content (a JPEG, PNG, GIF or BMP signature), not by their name.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace CydeDex.Stubs
{
    /// <summary>
    /// In-memory stand-in of the WeChat official-account API
    /// </summary>
    public class WeChatStandIn
    {
        private static readonly string[] _mediaTypes = { "image", "voice", "video", "thumb" };
        private static readonly Dictionary<string, string> _massParts = new Dictionary<string, string>
        {
            { "mpnews", "media_id" }, { "image", "media_id" }, { "voice", "media_id" }, { "mpvideo", "media_id" }, { "text", "content" }, { "wxcard", "card_id" }
        };

        private static readonly JsonSerializerOptions _json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        private readonly HttpListener _listener = new HttpListener();
        private readonly Dictionary<string, Material> _materials = new Dictionary<string, Material>();
        private readonly Dictionary<string, byte[]> _images = new Dictionary<string, byte[]>();
        private long _lastMsgId = DateTime.UtcNow.Ticks / 10000000;

        private class Material
        {
            public string Type;
            public byte[] Bytes;
            public JsonArray Articles;
        }

        public WeChatStandIn(int port)
        {
            _listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        }

        /// <summary>
        /// Starts listening and returns; requests are answered on the thread pool
        /// </summary>
        public void Start()
        {
            _listener.Start();
            new Thread(() =>
            {
                while (_listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = _listener.GetContext(); }
                    catch (HttpListenerException) { return; }
                    catch (ObjectDisposedException) { return; }
                    Task.Run(() => Answer(context));
                }
            }) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            _listener.Stop();
        }

        private void Answer(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            byte[] body;
            using (MemoryStream ms = new MemoryStream())
            {
                request.InputStream.CopyTo(ms);
                body = ms.ToArray();
            }
            int status = 200;
            object answer;
            string path = request.Url.AbsolutePath.Trim('/');
            if (!new[] { "cgi-bin/media/uploadimg", "cgi-bin/material/add_material", "cgi-bin/material/add_news", "card/mpnews/gethtml", "cgi-bin/message/mass/send", "cgi-bin/material/get_material" }.Contains(path))
            {
                status = 404;
                answer = Error(40066, "invalid url");
            }
            else if (string.IsNullOrEmpty(request.QueryString["access_token"]))
                answer = Error(41001, "access_token missing");
            else if (body.Length == 0)
                answer = Error(44002, "empty post data");
            else if (path == "cgi-bin/media/uploadimg" || path == "cgi-bin/material/add_material")
                answer = Upload(path, request.QueryString["type"], request.ContentType, body);
            else
            {
                JsonObject json = null;
                try { json = JsonNode.Parse(body) as JsonObject; }
                catch (JsonException) { }
                if (json == null)
                    answer = Error(47001, "data format error");
                else if (path == "cgi-bin/material/add_news")
                    answer = AddNews(json);
                else if (path == "card/mpnews/gethtml")
                    answer = CardHtml(json);
                else if (path == "cgi-bin/message/mass/send")
                    answer = MassSend(json);
                else
                    answer = GetMaterial(json);
            }
            if (answer is Material file)
                Write(context.Response, status, file.Bytes, "application/octet-stream");
            else
                Write(context.Response, status, JsonSerializer.SerializeToUtf8Bytes(answer, _json), "application/json; encoding=utf-8");
        }

        /// <summary>
        /// uploadimg (an image for article content: url only) and add_material (media_id, url)
        /// </summary>
        private object Upload(string path, string type, string contentType, byte[] body)
        {
            bool material = path.EndsWith("add_material");
            if (material && !_mediaTypes.Contains(type))
                return Error(40004, "invalid media type");
            Match boundary = Regex.Match(contentType ?? "", "boundary=\"?([^\";]+)\"?");
            // Latin-1 maps bytes to chars one to one, so the file's bytes survive the string split
            string part = !boundary.Success ? null : Encoding.Latin1.GetString(body).Split("--" + boundary.Groups[1].Value)
                .FirstOrDefault(p => Regex.IsMatch(p, "Content-Disposition:[^\r\n]*name=\"?media\"?[;\r]", RegexOptions.IgnoreCase));
            int start = part == null ? -1 : part.IndexOf("\r\n\r\n");
            if (start < 0)
                return Error(41005, "media data missing");
            byte[] bytes = Encoding.Latin1.GetBytes(part.Substring(start + 4, part.Length - start - 6));
            // Any JPEG, PNG, GIF or BMP passes here, and no size is checked. WeChat's uploadimg
            // takes only JPEG and PNG files under 1 MB, and add_material rejects files over its
            // size limits.
            if ((!material || type == "image" || type == "thumb") && !IsImage(bytes))
                return Error(40005, "invalid file type");
            string fileName = Regex.Match(part.Substring(0, start), "filename=\"?([^\";\r\n]+)").Groups[1].Value;
            string stored = Guid.NewGuid().ToString("N") + Path.GetExtension(fileName);
            string url = "http://mmbiz.qpic.cn/mmbiz/" + stored;
            if (!material)
            {
                lock (_images)
                    _images[stored] = bytes;
                return new { url };
            }
            string mediaId = NewMediaId();
            lock (_materials)
                _materials[mediaId] = new Material { Type = type, Bytes = bytes };
            return new { media_id = mediaId, url };
        }

        private object AddNews(JsonObject json)
        {
            JsonArray articles = json["articles"] as JsonArray;
            if (articles == null || articles.Count == 0)
                return Error(44003, "empty news data");
            string mediaId = NewMediaId();
            lock (_materials)
                _materials[mediaId] = new Material { Type = "news", Articles = (JsonArray)articles.DeepClone() };
            return new { media_id = mediaId };
        }

        private object CardHtml(JsonObject json)
        {
            string cardId = Text(json, "card_id");
            if (cardId == "")
                return Error(40073, "invalid card id");
            string content = "<iframe class=\"res_iframe card_iframe js_editor_card\" data-src=\"http://mp.weixin.qq.com/bizmall/appmsgcard?action=show&cardid="
                + Uri.EscapeDataString(cardId) + "&wechat_card_js=1#wechat_redirect\"></iframe>";
            return new { errcode = 0, errmsg = "ok", content };
        }

        /// <summary>
        /// mass/send goes to a list of at least two openids; msgtype names its part, whose media must be stored
        /// </summary>
        private object MassSend(JsonObject json)
        {
            JsonArray touser = json["touser"] as JsonArray;
            // Only the lower bound on the list is enforced here. WeChat also rejects a touser list
            // of more than 10,000 openids.
            if (touser == null || touser.Count < 2 || touser.Any(u => u == null || u.ToString() == ""))
                return Error(40130, "invalid openid list size, at least two openid");
            string msgType = Text(json, "msgtype");
            if (!_massParts.ContainsKey(msgType))
                return Error(40008, "invalid message type");
            string value = Text(json[msgType] as JsonObject, _massParts[msgType]);
            if (value == "")
                return msgType == "text" ? Error(44004, "empty content") : msgType == "wxcard" ? Error(40073, "invalid card id") : Error(40007, "invalid media_id");
            if (_massParts[msgType] == "media_id")
            {
                Material media;
                lock (_materials)
                    _materials.TryGetValue(value, out media);
                if (media == null)
                    return Error(40007, "invalid media_id");
                if (media.Type != (msgType == "mpnews" ? "news" : msgType == "mpvideo" ? "video" : msgType))
                    return Error(40004, "invalid media type");
            }
            long msgId = Interlocked.Increment(ref _lastMsgId);
            return new { errcode = 0, errmsg = "send job submission success", msg_id = msgId, msg_data_id = msgId % 1000000000 };
        }

        /// <summary>
        /// get_material: a news as its articles in news_item, a file as itself (answered with its bytes)
        /// </summary>
        private object GetMaterial(JsonObject json)
        {
            Material media;
            lock (_materials)
                _materials.TryGetValue(Text(json, "media_id"), out media);
            if (media == null)
                return Error(40007, "invalid media_id");
            return media.Type == "news" ? new { news_item = media.Articles } : (object)media;
        }

        private static string NewMediaId()
        {
            return Guid.NewGuid().ToString("N") + Guid.NewGuid().ToString("N").Substring(0, 11);
        }

        private static string Text(JsonObject json, string name)
        {
            return json?[name] is JsonValue value && value.TryGetValue(out string text) ? text : "";
        }

        private static bool IsImage(byte[] b)
        {
            return (b.Length > 3 && b[0] == 0xFF && b[1] == 0xD8 && b[2] == 0xFF)
                || (b.Length > 8 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G')
                || (b.Length > 6 && b[0] == 'G' && b[1] == 'I' && b[2] == 'F' && b[3] == '8')
                || (b.Length > 2 && b[0] == 'B' && b[1] == 'M');
        }

        private static object Error(int errcode, string errmsg)
        {
            return new { errcode, errmsg };
        }

        private static void Write(HttpListenerResponse response, int status, byte[] bytes, string contentType)
        {
            response.StatusCode = status;
            response.ContentType = contentType;
            response.OutputStream.Write(bytes);
            response.Close();
        }
    }
}
