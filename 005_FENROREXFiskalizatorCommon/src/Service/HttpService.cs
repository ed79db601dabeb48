/*
 * Accepts HTTP requests on every port passed to the base Service and hands each one to
 * RequestsDispatcher. The constructor registers one wildcard-host prefix per port. Listen starts
 * the listener and arms the first asynchronous accept. ListenerCallback handles a request and arms
 * the next one, until Stop ends the loop.
 */
using System;
using System.Collections.Generic;
using System.Net;

namespace FENROREX.Fiskalizator.Common.Service
{
    public class HttpService : Service, IService
    {
        private HttpListenerContext ctx;
        private readonly HttpListener listener;
        public HttpService(IEnumerable<int> ports, string protocol)
            : base(ports)
        {
            listener = new HttpListener();
            foreach (var port in _ports)
            {
                var urlPrefix = string.Format("{0}://*:{1}/", protocol, port);
                listener.Prefixes.Add(urlPrefix);
            }
        }

        public bool IsListening
        {
            get { return listener != null && listener.IsListening; }
        }

        public void Stop()
        {
            listener.Stop();
        }

        public void Listen()
        {
            listener.Start();
            var result = listener.BeginGetContext(ListenerCallback, listener);
        }

        /// <summary>
        /// Handles one request, then re-arms, so requests are dispatched one at a time. A request
        /// that throws is logged and listening goes on.
        /// </summary>
        public void ListenerCallback(IAsyncResult result)
        {
            var _listener = (HttpListener)result.AsyncState;

            // After Stop the pending accept still calls back; returning here avoids calling
            // EndGetContext on a stopped listener.
            if (!_listener.IsListening) return;

            try
            {
                // The context is kept in a field that each request overwrites.
                ctx = _listener.EndGetContext(result);
                RequestsDispatcher.Dispatch(ctx);
            }
            catch (Exception ex)
            {
                EventLogger.Log.WriteError(ex.FullMessage());
            }
            // Checked again because Stop may have run during dispatch; in that case no further
            // accept is armed.
            if (_listener.IsListening)
                _listener.BeginGetContext(ListenerCallback, _listener);

        }
    }

}
