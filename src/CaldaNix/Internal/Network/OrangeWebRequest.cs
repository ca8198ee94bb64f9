/*
 * Writes an HTTP/1.1 style request by hand onto the shared connector stream and, for normal
 * requests, reads the reply into an OrangeWebResponse. SendRequest and SendPush each queue a pool
 * item, and a static AutoResetEvent lets only one such item, across all instances, use the stream
 * at a time; it is released after isDone is set. SendRequest first waits for the connection to
 * become valid, then writes, reads and retries, while SendPush writes once and reads nothing. The
 * statuses 404, 401 and 408 set here describe failures on the client side, not server replies.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Collections.Generic;

namespace CaldaNix.Internal.Network
{
    class OrangeWebRequest
    {
        public OrangeWebResponse            response;
        public byte[]                       bytes = null;
        public bool                         isDone;
        
        private Stream                      stream = null;
        private Uri                         uri;
        private string                      method = "GET";
        private string                      protocol = "HTTP/1.1";
        /// <summary>
        /// Starts signalled so the first waiter passes at once; being static, it serializes
        /// requests from every instance.
        /// </summary>
        private static AutoResetEvent       resetEvent = new AutoResetEvent(true);
        private byte[]                      EOL = new byte[] { (byte)'\r', (byte)'\n' };
        private int                         maximumRetryCount = 3;
        /// <summary>
        /// Names are stored lowercased and trimmed, and each name holds a single value.
        /// </summary>
        private Dictionary< string, List<string> > headers = new Dictionary<string, List<string>>();
        
        public OrangeWebRequest(string method, Uri uri)
        {
            response = new OrangeWebResponse();
            this.method = method.ToUpper();
            this.uri = uri;
            SetHeader("Host", this.uri.Host);
        }

        public string GetHeader(string name)
        {
            name = name.ToLower().Trim();
            if (!headers.ContainsKey(name)) 
            {
                return null;
            }
            // Lookups are case-insensitive through the same lowercasing, and only the first value
            // is returned.
            return headers[name][0];
        }

        public void SetHeader(string name, string value)
        {
            name = name.ToLower().Trim();
            value = value.Trim();
            if (!headers.ContainsKey(name)) 
            {
                headers[name] = new List<string>();
            }
            // Clearing before adding makes SetHeader replace the value rather than add another.
            headers[name].Clear();
            headers[name].Add(value);
        }
        
        public void SendRequest(byte[] reqBytes = null)
        {
            isDone = false;
            bytes = reqBytes;

            ThreadPool.QueueUserWorkItem(target =>
            {
                resetEvent.WaitOne();
                
                int connecting = 0;
                // RequestTimeout is in seconds, so with the default of 10 this waits up to 10000
                // ms in 100 ms steps.
                while (!(Connector.Instance.IsValidConnection) && connecting < OrangeGameInfo.RequestTimeout * 1000)
                {
                    Thread.Sleep(100);
                    connecting += 100;
                }
                
                int retryCount = 0;
                
                if (!Connector.Instance.IsValidConnection)
                {
                    response.status = 404;
                    response.message = "Failed to connect to server";
                    
                    // No send is attempted; the caller sees status 404 with the message above.
                    retryCount = maximumRetryCount;
                }
                else
                {
                    // The pre-increment runs the body with retryCount 1 and 2 only, so the default
                    // maximum of 3 allows at most two attempts.
                    while (++retryCount < maximumRetryCount)
                    {
                        try
                        {
                            stream = Connector.Instance.GetStream();
                            if (stream.CanWrite)
                            {
                                WriteToStream(stream, bytes);
                            }
                            else
                            {
                                response.status = 401;
                                response.message = "Can't write stream";
                                
                                // A stream that cannot be written still uses up one attempt.
                                continue;
                            }
                            
                            response.ReadFromStream(stream);
                            
                            if (response.status == 200)
                            {
                                // Setting the count to the maximum ends the loop after a 200; any
                                // other status retries while attempts remain.
                                retryCount = maximumRetryCount;
                            }
                        }
                        catch (System.IO.IOException e)
                        {
                            // I/O errors, such as a read timing out, are retried; the next
                            // handler's break stops retrying for any other exception.
                            response.status = 408;
                            response.message = "Failed to send request by exception. " + e;
                        }
                        catch (Exception e)
                        {
                            response.status = 401;
                            response.message = "Failed to send request by exception. " + e;
                            break;
                        }
                    }
                }

                // isDone is set on every path, failure included, so pollers always stop waiting,
                // and it is set before the event is released to the next sender.
                isDone = true;
                resetEvent.Set();
            });
        }

        public void SendPush(byte[] reqBytes = null)
        {
            isDone = false;
            bytes = reqBytes;
            
            ThreadPool.QueueUserWorkItem(target =>
            {
                resetEvent.WaitOne();
                
                // A push does not wait for the connection: if there is no stream yet, the null
                // access throws and is reported as status 401.
                try
                {
                    stream = Connector.Instance.GetStream();
                    if (stream.CanWrite)
                    {
                        WriteToStream(stream, bytes);
                    }
                    else
                    {
                        response.status = 401;
                        response.message = "Can't write stream";
                    }
                }
                catch (Exception e)
                {
                    response.status = 401;
                    response.message = "Failed to send push by exception. " + e;
                }
    
                isDone = true;
                resetEvent.Set();
            });
        }
        
        private void WriteToStream(Stream outputStream, byte[] bytes)
        {
            BinaryWriter bw = new BinaryWriter(outputStream);
            
            // The request line uses the path and query of the connector's address; the caller's
            // data goes in the body.
            bw.Write(Encoding.ASCII.GetBytes(method +" " + uri.PathAndQuery + " " + protocol));
            bw.Write(EOL);
            
            foreach(string key in headers.Keys) 
            {
                foreach(string value in headers[key]) 
                {
                    // Each header is written as its lowercased name, a colon with no space, and
                    // the value.
                    bw.Write(Encoding.ASCII.GetBytes(key));
                    bw.Write((byte)':');
                    bw.Write(Encoding.ASCII.GetBytes(value));
                    bw.Write(EOL);
                }
            }
            
            if (bytes != null && bytes.Length > 0) 
            {
                // The length header and the blank line that ends the header block are added
                // together, followed by the body.
                if (String.IsNullOrEmpty(GetHeader("Content-Length"))) 
                {
                    bw.Write(Encoding.ASCII.GetBytes("Content-Length: " + bytes.Length.ToString()));
                    bw.Write(EOL);
                    bw.Write(EOL);
                }
                
                bw.Write(bytes);
            } 
            else 
            {
                // With no body, this one line break ends the header block.
                bw.Write(EOL);
            }
        }
    }
}
