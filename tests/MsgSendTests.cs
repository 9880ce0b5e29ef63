/*
 * Tests the MsgSend data-access methods that upload images and materials, create news and card
 * content, send text, image, news and card messages, and keep a send history. Every call goes
 * through the DALFactory instance with the fixed Token, and each upload writes its bytes to a new
 * temp file so no two tests share a file. UploadImageMaterial is the shared first step for tests
 * that need a media_id: it uploads the Png bytes as an image material and parses the id from the
 * JSON reply. Message bodies are built as JSON text around that id, and the parsed replies are
 * checked for errcode and msg_id.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using CydeDex.DAL;
using CydeDex.Model;
using CydeDex.utility;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CydeDex.Tests
{
    public class MsgSendTests
    {
        /// <summary>
        /// Passed as the access token to every call except the two tests that pass an empty string
        /// to reach the no-token behaviour.
        /// </summary>
        private const string Token = "test-token";
        /// <summary>
        /// Content of every image upload; the rejection test writes two other bytes into a .txt
        /// file instead.
        /// </summary>
        private static readonly byte[] Png = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0, 0, 0, 0x0D, 0x49, 0x48, 0x44, 0x52 };

        private static string TempFile(string extension, byte[] bytes)
        {
            // The "N" format gives 32 hex digits with no dashes, so each call makes a distinct
            // name such as msgsend-<32 hex>.png, and the extension is the part the tests vary.
            string path = Path.Combine(Path.GetTempPath(), "msgsend-" + Guid.NewGuid().ToString("N") + extension);
            File.WriteAllBytes(path, bytes);
            return path;
        }

        /// <summary>
        /// Uploads the Png bytes as an "image" material and returns media_id from the reply; a
        /// reply that is not JSON throws in Parse, and a reply without media_id gives null.
        /// </summary>
        private static string UploadImageMaterial(string localUrl)
        {
            string result = DALFactory<MsgSend>.Instance.AddMpMaterial(Token, "image", TempFile(".png", Png), localUrl);
            return (string)JObject.Parse(result)["media_id"];
        }

        [Fact]
        public void AddMpImageGivesTheUrlAndTheLocalUrl()
        {
            // The reply must be JSON holding both the url returned for the upload and the local
            // path that was passed in.
            JObject result = JObject.Parse(DALFactory<MsgSend>.Instance.AddMpImage(Token, TempFile(".png", Png), "/upload/a.png"));

            Assert.EndsWith(".png", (string)result["url"]);
            Assert.Equal("/upload/a.png", (string)result["local_url"]);
        }

        [Fact]
        public void AddMpImageOfANonImageGivesTheFailureMessage()
        {
            // Compared with the exact text Commons.ShowMessage builds for a failed status, so any
            // change to that message or its format breaks this test.
            string result = DALFactory<MsgSend>.Instance.AddMpImage(Token, TempFile(".txt", new byte[] { 0x68, 0x69 }), "/upload/a.txt");

            Assert.Equal(Commons.ShowMessage(StatusEnum.failed, "图片上传失败,error=invalid file type"), result);
        }

        [Fact]
        public void AddMpMaterialSavesTheMaterialRow()
        {
            JObject result = JObject.Parse(DALFactory<MsgSend>.Instance.AddMpMaterial(Token, "image", TempFile(".png", Png), "/upload/m.png"));
            string mediaId = (string)result["media_id"];

            // The test does not assume the material row exists when AddMpMaterial returns: it
            // polls every 100 ms for up to 10 seconds and fails on a null row once time runs out.
            WxMaterialInfo row = null;
            Stopwatch watch = Stopwatch.StartNew();
            while (row == null && watch.Elapsed < TimeSpan.FromSeconds(10))
            {
                Thread.Sleep(100);
                row = DALFactory<WxMaterial>.Instance.FindByCondition("where MediaId = '" + mediaId + "'");
            }
            Assert.NotNull(row);
            Assert.Equal("/upload/m.png", row.LocalUrl);
            Assert.Equal((string)result["url"], row.WxUrl);
        }

        [Fact]
        public void AddMpMaterialWithoutATokenGivesOnlyTheLocalUrl()
        {
            // With an empty token the only expected content is the echoed local path, compared as
            // exact text, so key order and spacing matter.
            string result = DALFactory<MsgSend>.Instance.AddMpMaterial("", "image", TempFile(".png", Png), "/upload/n.png");

            Assert.Equal("{\"local_url\":\"/upload/n.png\"}", result);
        }

        [Fact]
        public void NewsIsAddedSentAndReadBack()
        {
            // The thumbnail is a real uploaded material because the article refers to it by
            // media_id, and the read-back checks that same id.
            string thumbId = UploadImageMaterial("/upload/thumb.png");
            JObject added = DALFactory<MsgSend>.Instance.AddMpNews(Token, "{\"articles\":[{\"title\":\"春季新品\",\"thumb_media_id\":\"" + thumbId + "\",\"content\":\"<p>到店有礼</p>\"}]}");
            string mediaId = (string)added["media_id"];

            JObject sent = DALFactory<MsgSend>.Instance.SendNewsMsg(Token, "{\"touser\":[\"o1\",\"o2\"],\"msgtype\":\"mpnews\",\"mpnews\":{\"media_id\":\"" + mediaId + "\"},\"send_ignore_reprint\":0}");
            // Reads the news back by the media_id that AddMpNews returned, showing the article
            // title and thumbnail id were stored as posted.
            JObject news = DALFactory<MsgSend>.Instance.GetMpMaterial(Token, "{\"media_id\":\"" + mediaId + "\"}");

            Assert.Equal(0, (int)sent["errcode"]);
            Assert.NotNull(sent["msg_id"]);
            Assert.Equal("春季新品", (string)news["news_item"][0]["title"]);
            Assert.Equal(thumbId, (string)news["news_item"][0]["thumb_media_id"]);
        }

        [Fact]
        public void CardHtmlAndCardMessageUseThePostedCard()
        {
            // Both calls use card pCard123; the generated HTML must carry it as cardid=pCard123 in
            // its content.
            JObject html = DALFactory<MsgSend>.Instance.AddMpCard(Token, "{\"card_id\":\"pCard123\"}");
            JObject sent = DALFactory<MsgSend>.Instance.SendCardMsg(Token, "{\"touser\":[\"o1\",\"o2\"],\"msgtype\":\"wxcard\",\"wxcard\":{\"card_id\":\"pCard123\"}}");

            Assert.Equal(0, (int)html["errcode"]);
            Assert.Contains("cardid=pCard123", (string)html["content"]);
            Assert.Equal(0, (int)sent["errcode"]);
        }

        [Fact]
        public void TextAndImageMessagesAreSent()
        {
            string imageId = UploadImageMaterial("/upload/i.png");
            JObject text = DALFactory<MsgSend>.Instance.SendTextMsg(Token, "{\"touser\":[\"o1\",\"o2\"],\"msgtype\":\"text\",\"text\":{\"content\":\"你好\"}}");
            JObject image = DALFactory<MsgSend>.Instance.SendImageMsg(Token, "{\"touser\":[\"o1\",\"o2\"],\"msgtype\":\"image\",\"image\":{\"media_id\":\"" + imageId + "\"}}");

            Assert.Equal(0, (int)text["errcode"]);
            Assert.Equal(0, (int)image["errcode"]);
            // Two sends made one after the other must get different msg_id values.
            Assert.NotEqual((long)text["msg_id"], (long)image["msg_id"]);
        }

        [Fact]
        public void HistoryListReadsASendThatGotNoMsgId()
        {
            string com = TestData.NewCompany();
            // The history row has Result 45009 and no MsgId field; List must still read it and
            // give MsgId as 0, and Single shows the fresh company holds exactly that one row.
            DALFactory<MsgSend>.Instance.Insert("{\"CompanyCode\":\"" + com + "\",\"Title\":\"春季新品\",\"Result\":\"45009\"}");

            Assert.Equal(0, DALFactory<MsgSend>.Instance.List(" WHERE CompanyCode = '" + com + "'").Single().MsgId);
        }

        [Fact]
        public void SendingWithoutATokenGivesTheApiError()
        {
            // An empty token must come back as errcode 41001 in the reply rather than as an
            // exception.
            JObject sent = DALFactory<MsgSend>.Instance.SendTextMsg("", "{\"touser\":[\"o1\",\"o2\"],\"msgtype\":\"text\",\"text\":{\"content\":\"x\"}}");

            Assert.Equal(41001, (int)sent["errcode"]);
        }
    }
}
