// Stand-in for the HTTP.Request library the scripts call: the request body is the data as JSON, and the
// callback runs on the main thread during a later frame (Host.Frame). The sending is HttpClient's.
using System;
using System.Collections;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;

namespace HTTP
{
    public class Response
    {
        public int status;
        public string Text;
    }

    public class Request
    {
        readonly HttpRequestMessage message;
        /// <summary>Null when no answer came.</summary>
        public Response response;

        public Request(string method, string uri, Hashtable data)
        {
            message = new HttpRequestMessage(new HttpMethod(method), Host.MapUrl(uri));
            message.Content = new StringContent(JSON.JsonEncode(data), Encoding.UTF8, "application/json");
        }

        public void AddHeader(string name, string value)
        {
            message.Headers.TryAddWithoutValidation(name, value);
        }

        public void Send(Action<Request> callback)
        {
            var mainThread = Host.MainThread;
            Task.Run(async () =>
            {
                try
                {
                    using (HttpResponseMessage answer = await Host.Http.SendAsync(message))
                    {
                        response = new Response { status = (int)answer.StatusCode, Text = await answer.Content.ReadAsStringAsync() };
                    }
                }
                catch (HttpRequestException e)
                {
                    Debug.Log("HTTP.Request: " + e.Message);
                }
                mainThread.Enqueue(() => callback(this));
            });
        }
    }
}
