// Shared part of the HTTP stand-ins in this folder: listens on a loopback port and hands each
// request to the stand-in, one at a time.
using System;
using System.Net;
using System.Text;
using System.Threading;

namespace Stubs
{
    public abstract class StubHttpServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();

        public string Address { get; private set; }

        protected StubHttpServer(int port)
        {
            Address = string.Format("http://127.0.0.1:{0}/", port);
            _listener.Prefixes.Add(Address);
        }

        /// <summary>
        /// Called by each stand-in once its own fields are set.
        /// </summary>
        protected void Start()
        {
            _listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        protected abstract void Handle(HttpListenerContext context);

        private void Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return; // stopped
                }
                try
                {
                    Handle(context);
                }
                catch (Exception ex)
                {
                    try
                    {
                        Respond(context, HttpStatusCode.InternalServerError, ex.Message, "text/plain");
                    }
                    catch (Exception)
                    {
                        // the listener had already answered
                    }
                }
            }
        }

        protected static void Respond(HttpListenerContext context, HttpStatusCode status, string body, string contentType)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            context.Response.StatusCode = (int)status;
            context.Response.ContentType = contentType + "; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
