/*
 * Stand-in for the game's JSON-RPC server: an HttpListener on 127.0.0.1 at the given port. A body
 * {method, params, id} is answered with {result, error, id}; a batch body, a JSON array of such
 * bodies as strings, with a JSON array of the answers as strings in the same order. "echo" returns
 * its params, "sum" the sum of its numeric params, and any other method the error -32601.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Stubs
{
    public class JsonRpcServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();

        public JsonRpcServer(int port)
        {
            _listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        }

        /// <summary>
        /// A port on 127.0.0.1 that nothing listens on at the moment.
        /// </summary>
        public static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public void Start()
        {
            _listener.Start();
            var thread = new Thread(Listen);
            thread.IsBackground = true;
            thread.Start();
        }

        public void Dispose()
        {
            _listener.Close();
        }

        private void Listen()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(state => Handle(context));
            }
        }

        private static void Handle(HttpListenerContext context)
        {
            string body;
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                body = reader.ReadToEnd();

            string answer;
            try
            {
                var request = JToken.Parse(body);
                if (request is JArray)
                    answer = new JArray(request.Select(each => Answer(JObject.Parse((string)each)).ToString(Formatting.None))).ToString(Formatting.None);
                else
                    answer = Answer((JObject)request).ToString(Formatting.None);
                context.Response.ContentType = "application/json; charset=utf-8";
            }
            catch (Exception e)
            {
                context.Response.StatusCode = 400;
                answer = e.Message;
            }
            byte[] bytes = Encoding.UTF8.GetBytes(answer);
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private static JObject Answer(JObject request)
        {
            string method = (string)request["method"];
            JToken parameters = request["params"] ?? new JArray();
            JToken result = JValue.CreateNull();
            JToken error = JValue.CreateNull();

            if (method == "echo")
            {
                result = parameters;
            }
            else if (method == "sum")
            {
                var numbers = parameters.Where(each => each.Type == JTokenType.Integer || each.Type == JTokenType.Float).ToArray();
                if (numbers.All(each => each.Type == JTokenType.Integer))
                    result = new JValue(numbers.Sum(each => (long)each));
                else
                    result = new JValue(numbers.Sum(each => (double)each));
            }
            else
            {
                error = new JObject(new JProperty("code", -32601), new JProperty("message", "Method not found"));
            }
            return new JObject(new JProperty("result", result), new JProperty("error", error), new JProperty("id", request["id"]));
        }
    }
}
