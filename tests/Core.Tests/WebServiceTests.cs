/*
 * Runs JSON-RPC calls end to end against a JsonRpcServer started on a free local port in the
 * constructor and stopped in Dispose. Service wires a message queue into RemoteServices, registers
 * it with an ApplicationUpdater and wraps it in a BaseService; Pump ticks the updater until a
 * callback sets its result or ten seconds pass. Tests cover a single call, an unknown method,
 * retry against a port with no server, batches built by hand through MultiAsyncCall, message-id
 * rewriting on retry, and the AsyncCallStub double.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Threading;
using GalsaNia.Core.Application;
using GalsaNia.Core.WebServices;
using GalsaNia.Core.WebServices.JsonRPC;
using Stubs;
using Xunit;

namespace GalsaNia.Core.Tests
{
    public class WebServiceTests : IDisposable
    {
        /// <summary>
        /// Sends through a real HttpWebMessageQueue and records each body sent; with failFirst the
        /// first message comes back at once as a connection failure instead of being sent.
        /// </summary>
        private class RecordingQueue : IWebMessageQueue
        {
            private readonly HttpWebMessageQueue _inner = new HttpWebMessageQueue();
            /// <summary>
            /// Holds the failed first message until Receive returns it, ahead of anything from the
            /// real queue.
            /// </summary>
            private readonly Queue<WebMessage> _failed = new Queue<WebMessage>();
            private readonly bool _failFirst;
            public readonly List<string> Sent = new List<string>();

            public RecordingQueue(bool failFirst)
            {
                _failFirst = failFirst;
            }

            public void Init()
            {
                _inner.Init();
            }

            public bool HasNewMessages()
            {
                return _failed.Count > 0 || _inner.HasNewMessages();
            }

            public WebMessage Receive()
            {
                return _failed.Count > 0 ? _failed.Dequeue() : _inner.Receive();
            }

            public void Send(WebMessage message)
            {
                Sent.Add(message.postData);
                // Only the first send fails, so a resend goes through the real queue.
                if (_failFirst && Sent.Count == 1)
                {
                    message.status = WebExceptionStatus.ConnectFailure;
                    message.error = "failed on purpose";
                    _failed.Enqueue(message);
                }
                else
                {
                    _inner.Send(message);
                }
            }
        }

        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own port and server.
        /// </summary>
        private readonly int _port = JsonRpcServer.FreePort();
        private readonly JsonRpcServer _server;
        private readonly ApplicationUpdater _updater = new ApplicationUpdater();

        public WebServiceTests()
        {
            _server = new JsonRpcServer(_port);
            _server.Start();
        }

        public void Dispose()
        {
            _server.Dispose();
        }

        private BaseService Service(IWebMessageQueue queue, int port)
        {
            var remoteServices = new RemoteServices(queue);
            // Registered so that the Update calls in Pump also tick these RemoteServices.
            _updater.AddUpdatable(remoteServices);
            return new BaseService(remoteServices, "http://127.0.0.1:" + port + "/");
        }

        private void Pump(Func<bool> done)
        {
            var watch = Stopwatch.StartNew();
            // Polls every 5 ms with a 0.01 s step and gives up after 10 s; the final assert turns
            // a timeout into a failure instead of a hang.
            while (!done() && watch.Elapsed < TimeSpan.FromSeconds(10))
            {
                _updater.Update(0.01f);
                Thread.Sleep(5);
            }
            Assert.True(done());
        }

        [Fact]
        public void SumReachesTheCallback()
        {
            int sum = 0;
            // Sends 20 and 22 to sum; sum starts at 0, so any reply changes it and ends the pump.
            new JsonRpcAsyncCall<int>(Service(new HttpWebMessageQueue(), _port), "rpc", "sum").Call(result => sum = result, null, 20, 22);

            Pump(() => sum != 0);

            Assert.Equal(42, sum);
        }

        [Fact]
        public void UnknownMethodReachesTheErrorCallback()
        {
            WebError error = null;
            new JsonRpcAsyncCall<int>(Service(new HttpWebMessageQueue(), _port), "rpc", "nothing").Call(result => { }, e => error = e);

            Pump(() => error != null);

            // -32601 with Method not found is the JSON-RPC 2.0 error for an unknown method.
            Assert.Equal(-32601, error.code);
            Assert.Equal("Method not found", error.message);
        }

        [Fact]
        public void NoServerGivesTheErrorTextAfterOneRetry()
        {
            var queue = new RecordingQueue(false);
            WebError error = null;
            // A fresh free port with no server makes sends fail; the 1 allows one retry, so two
            // bodies go out before the error callback runs.
            new JsonRpcAsyncCall<int>(Service(queue, JsonRpcServer.FreePort()), "rpc", "sum").Call(result => { }, e => error = e, 1);

            Pump(() => error != null);

            Assert.Equal(2, queue.Sent.Count);
            Assert.False(string.IsNullOrEmpty(error.message));
        }

        private MultiAsyncCall Batch(BaseService service, params IAsyncCall[] calls)
        {
            // Each call prepares its own message with params p and its index and joins the batch;
            // the batch then builds one combined message and queues it, so the calls are never
            // queued alone. The cast limits batched calls to string-array results.
            var batch = new MultiAsyncCall(service.BuildUrl("rpc"));
            for (int i = 0; i < calls.Length; i++)
            {
                var message = service.RemoteServices.CreateMessage();
                ((AsyncCall<string[]>)calls[i]).PrepareMessage(message, "p" + i, i);
                batch.AddCall(calls[i], message);
            }
            var batchMessage = service.RemoteServices.CreateMessage();
            batch.PrepareMessage(batchMessage);
            service.RemoteServices.QueueMessage(batch, batchMessage);
            return batch;
        }

        [Fact]
        public void BatchOfTwoHandsEachCallItsOwnAnswer()
        {
            var service = Service(new HttpWebMessageQueue(), _port);
            var first = new JsonRpcAsyncCall<string[]>(service, "rpc", "echo");
            var second = new JsonRpcAsyncCall<string[]>(service, "rpc", "echo");
            string[] firstResult = null, secondResult = null;
            first.OnComplete += result => firstResult = result;
            second.OnComplete += result => secondResult = result;

            Batch(service, first, second);
            Pump(() => secondResult != null);

            // Echo returns its params, so each call receiving its own p and index shows the batch
            // reply was split per call.
            Assert.Equal(new[] { "p0", "0" }, firstResult);
            Assert.Equal(new[] { "p1", "1" }, secondResult);
        }

        [Fact]
        public void BatchOfOneSendsAMessageIdAheadOfTheParams()
        {
            var service = Service(new HttpWebMessageQueue(), _port);
            var call = new JsonRpcAsyncCall<string[]>(service, "rpc", "echo");
            string[] result = null;
            call.OnComplete += each => result = each;

            Batch(service, call);
            Pump(() => result != null);

            // With one call the echoed result carries a message id in front, starting with the
            // basic prefix.
            Assert.StartsWith(MultiAsyncCall.BASIC_MESSAGE_ID_PREFIX, result[0]);
            Assert.Equal(new[] { "p0", "0" }, new[] { result[1], result[2] });
        }

        [Fact]
        public void RetryRewritesTheMessageIdInTheResentBody()
        {
            var queue = new RecordingQueue(true);
            var service = Service(queue, _port);
            var call = new JsonRpcAsyncCall<string[]>(service, "rpc", "echo");
            string[] result = null;
            call.OnComplete += each => result = each;

            Batch(service, call);
            Pump(() => result != null);

            // The deliberately failed body carries the id as escaped JSON inside a string; the
            // resent body differs only by the retry prefix before msg_, and the echoed id starts
            // with RETRY_MESSAGE_ID_PREFIX.
            Assert.Contains("\\\"msg_", queue.Sent[0]);
            Assert.Equal(queue.Sent[0].Replace("msg_", "r_msg_"), queue.Sent[1]);
            Assert.StartsWith(MultiAsyncCall.RETRY_MESSAGE_ID_PREFIX, result[0]);
        }

        [Fact]
        public void AsyncCallStubFiresItsHandlers()
        {
            var stub = new AsyncCallStub<int>("sum", "rpc");
            int result = 0;
            WebError error = null;
            stub.onComplete += each => result = each;
            stub.onError += each => error = each;

            // The stub calls its handlers directly, with no queue or server, so no Pump is needed.
            stub.FireResult(3);
            stub.FireError(new WebError { code = 1 });

            Assert.Equal(3, result);
            Assert.Equal(1, error.code);
        }
    }
}
