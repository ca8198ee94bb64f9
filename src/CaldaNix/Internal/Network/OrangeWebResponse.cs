using System.IO;
using System.Text;

namespace CaldaNix.Internal.Network
{
    /// <summary>
    /// Reads one HTTP/1.1 response off the shared stream and leaves the connection open for the
    /// next request.
    /// </summary>
    class OrangeWebResponse
    {
        public int status;
        public string message;
        public byte[] bytes;

        /// <summary>
        /// The body is the Content-Length bytes after the headers; without that header it is empty.
        /// </summary>
        public void ReadFromStream(Stream inputStream)
        {
            string[] statusLine = ReadLine(inputStream).Split(new char[] { ' ' }, 3);
            status = int.Parse(statusLine[1]);
            message = statusLine.Length > 2 ? statusLine[2] : "";

            int length = 0;
            string line;
            while ((line = ReadLine(inputStream)).Length > 0)
            {
                int pos = line.IndexOf(':');
                if (line.Substring(0, pos).Trim().ToLower() == "content-length")
                {
                    length = int.Parse(line.Substring(pos + 1).Trim());
                }
            }

            bytes = new byte[length];
            inputStream.ReadExactly(bytes, 0, length);
        }

        private static string ReadLine(Stream inputStream)
        {
            StringBuilder line = new StringBuilder();
            int b;
            while ((b = inputStream.ReadByte()) != '\n')
            {
                if (b < 0)
                {
                    throw new IOException("Connection closed");
                }
                if (b != '\r')
                {
                    line.Append((char)b);
                }
            }
            return line.ToString();
        }
    }
}
