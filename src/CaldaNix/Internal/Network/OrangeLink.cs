/*
 * Wraps one POST to the connector's address: the constructor builds an OrangeWebRequest and sends
 * at once, and IsDone, Bytes and Error give the outcome to code that polls, such as a coroutine.
 * The static Init sets the address and starts connecting; isInit records that the connection has
 * been valid at least once. Only after that may a later link created with canRecoverSession
 * restart a connection that has dropped.
 */
using System.Threading;

namespace CaldaNix.Internal.Network
{
    class OrangeLink
    {
        private OrangeWebRequest web;
        private static bool isInit = false;
        
        /// <summary>
        /// Init has to have run first, since the request takes its host from the connector's
        /// address.
        /// </summary>
        public OrangeLink(byte[] bytes = null, bool usePush = false, bool canRecoverSession = false)
        {
            SetForm(Connector.Instance.URI);
            
            if (canRecoverSession)
            {
                // A dropped connection is restarted only when it was valid before; before the
                // first success, the connect started by Init is left to finish.
                if (!Connector.Instance.IsConnected && isInit)
                {
                    Connect();
                }
            }
            
            if (usePush)
            {
                web.SendPush(bytes);
            }
            else
            {
                web.SendRequest(bytes);
            }
        }
        
        public bool IsDone
        {
            get
            {
                // isDone is set by the worker thread once the send, and for requests the read, has
                // ended.
                return web != null && web.isDone;
            }
        }
        
        public byte[] Bytes
        {
            get
            {
                if (web != null)
                {
                    return web.response.bytes;
                }
                return null;
            }
        }

        public string Error
        {
            get
            {
                // Any status other than 200 comes back as its decimal text, so a 408 gives "408";
                // a 200 gives null.
                if (web != null && web.response.status != 200)
                {
                    return "" + web.response.status;
                }
                return null;
            }
        }
        
        public static void Init(string url)
        {
            Connector.Instance.Init(new System.Uri(url));
            
            Connect();
        }

        /// <summary>
        /// Three pool items race. One connects. The other two call Reconnect if the connection is
        /// still not valid after 4000 ms and 8000 ms. So a connect that hangs is closed at about 4 s
        /// and again at about 8 s, and restarted once it has ended.
        /// </summary>
        private static void Connect()
        {
            ThreadPool.QueueUserWorkItem(target =>
            {
                Connector.Instance.Connect();
                // isInit is set only when this connect ends valid; the two watchers below can set
                // it too.
                if (Connector.Instance.IsValidConnection){
                    isInit = true;
                }
            });
            
            ThreadPool.QueueUserWorkItem(target =>
            {
                int timer = 0;
                while (timer < 4000)
                {
                    Thread.Sleep(100);
                    timer += 100;
                    if (Connector.Instance.IsValidConnection){
                        isInit = true;
                        return;
                    }
                }
                Connector.Instance.Reconnect();
            });
            
            ThreadPool.QueueUserWorkItem(target =>
            {
                int timer = 0;
                while (timer < 8000)
                {
                    Thread.Sleep(100);
                    timer += 100;
                    if (Connector.Instance.IsValidConnection)
                    {
                        isInit = true;
                        return;
                    }
                }
                Connector.Instance.Reconnect();
            });
        }
        
        public static void Close()
        {
            // Queued so the caller does not block while the stream and socket close.
            ThreadPool.QueueUserWorkItem(target =>
            {
                Connector.Instance.Close();
            });
        }
        
        private void SetForm(System.Uri uri)
        {
            web = new OrangeWebRequest("POST", uri);
            // Keep-Alive because every request goes over the same shared socket.
            web.SetHeader("Connection", "Keep-Alive");
            web.SetHeader("Content-Type", "application/octet-stream");
        }
    }
}
