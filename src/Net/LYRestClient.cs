/*
 * Sends a UTF-8 form-encoded body with POST or PUT and wraps the reply in LYResponseData. Both
 * public methods go through _Request, which writes the body, reads the response even when the
 * server returns an error status, and sets success from the status code.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

namespace OpenApi.Net
{
    /// <summary>
    /// REST 请求客户端类：以表单格式提交内容，并读取服务器的 JSON 应答。
    /// </summary>
    public class LYRestClient
    {
        public LYResponseData Post(string url, string content)
        {
            return this._Request(LYRequestMethod.Post, url, content);
        }

        public LYResponseData Put(string url, string content)
        {
            return this._Request(LYRequestMethod.Put, url, content);
        }

        private LYResponseData _Request(LYRequestMethod method, string url, string content)
        {
            HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
            // The enum name, upper-cased, becomes the HTTP verb, e.g. Put becomes PUT.
            request.Method = method.ToString().ToUpper();
            request.ContentType = "application/x-www-form-urlencoded; charset=utf-8";

            byte[] buffer = Encoding.UTF8.GetBytes(content);
            // ContentLength counts the UTF-8 bytes, not the characters, and is set before the
            // request stream is opened.
            request.ContentLength = buffer.Length;
            using (Stream stream = request.GetRequestStream())
            {
                stream.Write(buffer, 0, buffer.Length);
            }

            HttpWebResponse response;
            try
            {
                // Failures that carry no response, such as a connection that cannot be made, are
                // not caught and propagate.
                response = request.GetResponse() as HttpWebResponse;
            }
            catch (WebException e) when (e.Response != null)
            {
                // 服务器拒绝的请求也带有应答内容（如错误说明）
                response = e.Response as HttpWebResponse;
            }

            using (response)
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                // Any status below 300 counts as success, so a 404 still returns data, with
                // Success false.
                return new LYResponseData((int)response.StatusCode < 300, reader.ReadToEnd());
            }
        }
    }
}
