/*
 * Shared helpers with no state except the read-only _contentTypes table: in-memory paging of a
 * JArray, random digit codes, Guid text, a status/message JSON string, and a multipart upload. The
 * upload picks the part's content type from the file extension and passes the built form to
 * WebApiHelper.Send, returning its JObject.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Newtonsoft.Json.Linq;

namespace CydeDex.utility
{
    /// <summary>
    /// 常用方法
    /// </summary>
    public static class Commons
    {
        /// <summary>
        /// The lookup ignores case, so ".JPG" maps like ".jpg"; an extension not listed falls back
        /// to application/octet-stream.
        /// </summary>
        private static readonly Dictionary<string, string> _contentTypes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { ".jpg", "image/jpeg" }, { ".jpeg", "image/jpeg" }, { ".png", "image/png" }, { ".gif", "image/gif" }, { ".bmp", "image/bmp" },
            { ".mp3", "audio/mpeg" }, { ".amr", "audio/amr" }, { ".wma", "audio/x-ms-wma" }, { ".wav", "audio/wav" }, { ".mp4", "video/mp4" }
        };

        /// <summary>
        /// 内存分页：返回第 PageIndex 页（从 1 起）的行，并设置 TotalRows、TotalPages
        /// </summary>
        public static JArray GetPagingInfo(JArray rows, PageInfo pageInfo)
        {
            pageInfo.TotalRows = rows.Count;
            // Rounds up: 23 rows with PageSize 10 give 3 pages. A PageSize of 0 or less gives 0
            // pages instead of a division by zero.
            pageInfo.TotalPages = pageInfo.PageSize > 0 ? (rows.Count + pageInfo.PageSize - 1) / pageInfo.PageSize : 0;
            // With 23 rows, PageSize 10 and PageIndex 3, this skips 20 and takes 10, returning 3
            // rows. A PageIndex below 1 gives a negative skip, which Skip treats as zero, so page
            // 1 comes back.
            return new JArray(rows.Skip((pageInfo.PageIndex - 1) * pageInfo.PageSize).Take(pageInfo.PageSize));
        }

        /// <summary>
        /// 指定位数的随机数字
        /// </summary>
        public static string CreateRandomCode(int length)
        {
            // Each character is a digit 0–9, so the code may start with 0 and must stay a string;
            // a length of 0 returns "".
            StringBuilder code = new StringBuilder(length);
            for (int i = 0; i < length; i++)
                code.Append(Random.Shared.Next(10));
            return code.ToString();
        }

        /// <summary>
        /// 新的 Guid 文本，"-" 换成指定的分隔符
        /// </summary>
        public static string NewUUID(string separator)
        {
            // The default Guid text has four hyphens in 36 characters; passing "" yields 32 hex
            // digits.
            return Guid.NewGuid().ToString().Replace("-", separator);
        }

        /// <summary>
        /// 状态消息 JSON：{"status":"failed","message":"..."}
        /// </summary>
        public static string ShowMessage(StatusEnum status, string message)
        {
            // status.ToString() writes the enum member's name; Formatting.None keeps the JSON on
            // one line.
            return new JObject { { "status", status.ToString() }, { "message", message } }.ToString(Newtonsoft.Json.Formatting.None);
        }

        /// <summary>
        /// 以 multipart/form-data 上传本地文件（表单字段 media），返回的 JSON 解析为 JObject
        /// </summary>
        public static JObject HttpFilePost(string url, string localFilePath)
        {
            string fileName = Path.GetFileName(localFilePath);
            string contentType;
            if (!_contentTypes.TryGetValue(Path.GetExtension(fileName), out contentType))
                contentType = "application/octet-stream";
            // Format "N" gives 32 hex digits with no hyphens, so the boundary needs no quoting.
            string boundary = Guid.NewGuid().ToString("N");
            using (MultipartFormDataContent form = new MultipartFormDataContent(boundary))
            {
                // 微信接口要求 boundary 不加引号、name 和 filename 加引号（HttpClient 默认相反）
                form.Headers.Remove("Content-Type");
                form.Headers.TryAddWithoutValidation("Content-Type", "multipart/form-data; boundary=" + boundary);
                // The whole file is read into memory at once; a missing file throws here, before
                // any request is sent.
                ByteArrayContent file = new ByteArrayContent(File.ReadAllBytes(localFilePath));
                file.Headers.ContentType = new MediaTypeHeaderValue(contentType);
                file.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data") { Name = "\"media\"", FileName = "\"" + fileName + "\"" };
                form.Add(file);
                // Send runs inside the using block, because disposing the form also disposes the
                // file content added to it.
                return WebApiHelper.Send(url, form);
            }
        }
    }
}
