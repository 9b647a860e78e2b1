// Stand-in for Unity's WWW and WWWForm (not rebuilt): a real HTTP POST with System.Net.Http, through the
// proxy named by http_proxy when it is set. The engine waits for the reply at the start of the next frame.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using UnityStandIn;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> m_fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) => m_fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString(CultureInfo.InvariantCulture));
    }

    public class WWW : CustomYieldInstruction
    {
        readonly Task<(string text, string error)> m_request;

        public WWW(string url, WWWForm form)
        {
            List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>(form != null ? form.m_fields : new List<KeyValuePair<string, string>>());
            m_request = Post(url, fields);
            Player.TrackRequest(m_request);
        }

        public bool isDone => m_request.IsCompleted;
        /// <summary>
        /// Before completion, this gives an empty string with no message. Unity's WWW also gives an
        /// empty string, but logs an error that the download has not completed.
        /// </summary>
        public string text => m_request.IsCompleted ? m_request.Result.text : "";
        public string error => m_request.IsCompleted ? m_request.Result.error : null;
        public override bool keepWaiting => !isDone;

        static async Task<(string text, string error)> Post(string url, List<KeyValuePair<string, string>> fields)
        {
            try
            {
                HttpClientHandler handler = new HttpClientHandler();
                string proxy = Environment.GetEnvironmentVariable("http_proxy");
                if (string.IsNullOrEmpty(proxy))
                    proxy = Environment.GetEnvironmentVariable("HTTP_PROXY");
                if (!string.IsNullOrEmpty(proxy))
                {
                    handler.Proxy = new WebProxy(proxy);
                    handler.UseProxy = true;
                }
                else
                {
                    handler.UseProxy = false;
                }
                using (HttpClient client = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(30) })
                using (FormUrlEncodedContent body = new FormUrlEncodedContent(fields))
                using (HttpResponseMessage response = await client.PostAsync(url, body).ConfigureAwait(false))
                {
                    string text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    if (response.IsSuccessStatusCode)
                        return (text, null);
                    return (text, string.Format("{0} {1}", (int)response.StatusCode, string.IsNullOrEmpty(response.ReasonPhrase) ? response.StatusCode.ToString() : response.ReasonPhrase));
                }
            }
            catch (TaskCanceledException)
            {
                return ("", "Request timeout");
            }
            catch (HttpRequestException)
            {
                return ("", "Cannot connect to destination host");
            }
            catch (Exception ex)
            {
                return ("", ex.Message);
            }
        }
    }
}
