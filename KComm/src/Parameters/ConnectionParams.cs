using System.Net;

namespace KComm.Parameters
{
    public enum CONNECTION_TYPE { SERIAL, USB, UDP, TCP }

    /// <summary>
    /// What a connection is opened with. With hasReceiveThread a thread of the connection reads
    /// the unit's replies as they come.
    /// </summary>
    public class ConnectionParams
    {
        public bool hasReceiveThread;
        public CONNECTION_TYPE connection_type;
    }

    public class ConnectionParamSerial : ConnectionParams
    {
        public string Port = "";
        public int baud = 115200;
    }

    public class ConnectionParamsUDP : ConnectionParams
    {
        public IPAddress ipAddress = IPAddress.Loopback;
        public int port = 50000;
    }

    /// <summary>
    /// The same address and port as UDP, so either can open a network connection.
    /// </summary>
    public class ConnectionParamsTCP : ConnectionParamsUDP
    {
    }
}
