/*
 * Opens a TcpClient to the address and port of the TCP parameters, then writes and reads its
 * network stream. Reads stop waiting after 100 ms so that Read can return 0 when nothing came. A
 * zero-byte read closes the client and throws, which ends the connection's receive loop.
 */
using System.IO;
using System.Net.Sockets;
using KComm.Parameters;

namespace KComm.Connections
{
    public class ConnectionTCP : Connection
    {
        private TcpClient client;
        private NetworkStream stream;

        protected override void Open()
        {
            ConnectionParamsTCP p = (ConnectionParamsTCP)parameters;
            client = new TcpClient();
            client.Connect(p.ipAddress, p.port);
            // Read waits at most 100 ms, so Exchange and ReceiveLoop can check their time-out or
            // stop condition often.
            client.ReceiveTimeout = 100;
            stream = client.GetStream();
        }

        protected override void Close()
        {
            if (client != null)
                client.Close();
            client = null;
        }

        public override bool isConnected()
        {
            return client != null;
        }

        protected override void Write(byte[] data)
        {
            stream.Write(data, 0, data.Length);
        }

        protected override int Read(byte[] buffer)
        {
            int count;
            try
            {
                count = stream.Read(buffer, 0, buffer.Length);
            }
            catch (IOException e)
            {
                // A time-out while the client is still open counts as nothing received; once Close
                // has run, the error goes on to the caller.
                if (client != null && e.InnerException is SocketException)
                    return 0;
                throw;
            }
            if (count == 0)
            {
                // The unit closed the link.
                Close();
                throw new IOException("Connection closed by the unit");
            }
            return count;
        }
    }
}
