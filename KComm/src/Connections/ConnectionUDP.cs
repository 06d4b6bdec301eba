using System.Net;
using System.Net.Sockets;
using KComm.Parameters;

namespace KComm.Connections
{
    /// <summary>
    /// Datagrams to the unit's address and port; replies come back to the port this end was
    /// given.
    /// </summary>
    public class ConnectionUDP : Connection
    {
        private Socket socket;
        private IPEndPoint unit;

        protected override void Open()
        {
            ConnectionParamsUDP p = (ConnectionParamsUDP)parameters;
            unit = new IPEndPoint(p.ipAddress, p.port);
            socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            socket.Bind(new IPEndPoint(IPAddress.Any, 0));
            socket.ReceiveTimeout = 100;
        }

        protected override void Close()
        {
            if (socket != null)
                socket.Close();
            socket = null;
        }

        public override bool isConnected()
        {
            return socket != null;
        }

        protected override void Write(byte[] data)
        {
            socket.SendTo(data, unit);
        }

        protected override int Read(byte[] buffer)
        {
            EndPoint from = new IPEndPoint(IPAddress.Any, 0);
            try
            {
                return socket.ReceiveFrom(buffer, ref from);
            }
            catch (SocketException)
            {
                // A time-out, or an unreachable port reported for an earlier datagram.
                return 0;
            }
        }
    }
}
