/*
 * Keeps the one shared socket connection, plain or TLS, that every request writes to. Init stores
 * the address and clears validity, Connect opens the socket and, for https, wraps it in an
 * SslStream, and Close drops both stream and socket. IsValidConnection is the flag that pool
 * threads in OrangeLink and OrangeWebRequest poll: it becomes true only once a usable stream is
 * set, and Init and Close clear it. Reconnect is Close followed by Connect, and the synchronized
 * Connect keeps two connects from overlapping.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Net.Security;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.IO;
using System.Runtime.CompilerServices;

namespace CaldaNix.Internal.Network
{
    class Connector
    {
        private Uri uri;
        private TcpClient client;
        private Stream stream = null;

        private static Connector instance = null;
        
        public Connector()
        {
        }
        
        public static Connector Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new Connector();
                }

                return instance;
            }
        }
        
        ~Connector() 
        {
            // Closing is queued to a pool thread rather than done on the finalizer thread.
            ThreadPool.QueueUserWorkItem(target =>
            {
                Close();
            });
        }

        public Uri URI
        {
            get
            {
                return uri;
            }
        }

        public bool IsConnected
        {
            get
            {
                // Before any Connect, or after Close, there is no client, so this reports false.
                if (client == null)
                    return false;
                return client.Connected;
            }
        }

        /// <summary>
        /// Stricter than IsConnected: the socket can be connected while the TLS handshake failed,
        /// and this flag then stays false.
        /// </summary>
        public bool IsValidConnection { get; private set; }

        public void Init(Uri uri)
        {
            this.uri = uri;
            // Cleared so that a new address has to be connected before any request treats the
            // connection as usable.
            this.IsValidConnection = false;

            // Web player builds must prefetch a socket policy before connecting.
            if (UnityEngine.Application.isWebPlayer)
            {
                SetPolicyServerPort(OrangeGameInfo.POLICY_SERVER_PORT);
            }
        }
        
        /// <summary>
        /// The TcpClient constructor connects synchronously, and its exceptions escape to the
        /// calling pool thread. Failures inside the try, or a scheme other than http or https,
        /// leave IsValidConnection false. That flag is how callers see the failure. One connect runs
        /// at a time: a second one, as from Reconnect, waits for the first to end.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void Connect()
        {
            client = new TcpClient(uri.Host, uri.Port);

            try
            {
				// Records the local address in the shared game settings once the socket is open.
				OrangeGameInfo.LocalIpAddress = ((IPEndPoint)client.Client.LocalEndPoint).Address.ToString();
                // The scheme is lowercased first, so "HTTPS" and "https" are treated alike.
                if (uri.Scheme.ToLower().Equals("http"))
                {
                    stream = client.GetStream();
                    this.IsValidConnection = true;
                }
                else if (uri.Scheme.ToLower().Equals("https"))
                {
                    SslStream sslStream = new SslStream(client.GetStream(), false, new RemoteCertificateValidationCallback(ValidateServerCertificate), null);
                    try
                    {
                        sslStream.AuthenticateAsClient(uri.Host);
                        stream = sslStream;
                        this.IsValidConnection = true;
                    }
                    catch (AuthenticationException e)
                    {
                        Console.WriteLine("Exception: {0}", e.Message);
                        if (e.InnerException != null)
                        {
                            Console.WriteLine("Inner exception: {0}", e.InnerException.Message);
                        }
                        Console.WriteLine("Authentication failed - closing the connection.");
                        // After a failed handshake the socket is closed and the flag stays false,
                        // so waiting requests keep waiting or time out.
                        client.Close();
                    }
                }
            }
            catch (Exception)
            {
                
            }
        }
        
        public void Reconnect()
        {
            // Close runs first so the flag is false for the whole reconnect and no request picks
            // up the old stream meanwhile.
            Close();
            this.Connect();
        }
        
        public void Close()
        {
            // The flag is cleared before the stream is closed, so a poller checking it sees the
            // connection as gone as early as possible.
            this.IsValidConnection = false;

            if (stream != null)
            {
                stream.Close();
                stream = null;
            }

            if (client != null)
            {
                // Only a connected client is closed, but the reference is dropped either way so
                // IsConnected reports false afterwards.
                if (client.Connected)
                {
                    client.Close();
                }
                client = null;
            }
        }
        
        public Stream GetStream()
        {
            // Null before a successful connect and after Close.
            return stream;
        }
        
        public static bool ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            // The server certificate is accepted only when the platform reports no policy errors
            // at all.
            return sslPolicyErrors == SslPolicyErrors.None;
        }
        
        private void SetPolicyServerPort(int policySvrPort)
        {
            // The policy is prefetched from the first address the host name resolves to.
            IPAddress[] ipArray = Dns.GetHostAddresses(uri.Host);
            UnityEngine.Security.PrefetchSocketPolicy(ipArray[0].ToString(), policySvrPort);
        }
    }
}
