using System;
using System.IO.Ports;
using KComm.Parameters;
using KComm.Protocols;

namespace KComm.Connections
{
    /// <summary>
    /// A serial line, RS232 or USB. The port opens on Connect, but the link counts as connected
    /// only once the unit has answered a ping (or a caller sets _isConnected).
    /// </summary>
    public class ConnectionSerial : Connection
    {
        public bool _isConnected;
        private SerialPort port;

        protected override void Open()
        {
            ConnectionParamSerial p = (ConnectionParamSerial)parameters;
            port = new SerialPort(p.Port, p.baud);
            port.ReadTimeout = 100;
            port.Open();
        }

        protected override void Close()
        {
            _isConnected = false;
            if (port != null)
                port.Close();
            port = null;
        }

        public override bool isConnected()
        {
            return _isConnected;
        }

        public override bool ping()
        {
            bool answered = base.ping();
            if (answered)
                _isConnected = true;
            return answered;
        }

        protected override void Write(byte[] data)
        {
            port.Write(data, 0, data.Length);
        }

        protected override int Read(byte[] buffer)
        {
            try
            {
                return port.Read(buffer, 0, buffer.Length);
            }
            catch (TimeoutException)
            {
                return 0;
            }
        }

        /// <summary>
        /// Sends Protocol 2000's switch-to-Protocol-3000 message on the port, for a unit that
        /// still speaks Protocol 2000. A port that does not open is left alone.
        /// </summary>
        public void swithToP3k(string portName)
        {
            try
            {
                using (SerialPort switchPort = new SerialPort(portName, 115200))
                {
                    switchPort.Open();
                    byte[] message = Protocol.Latin1.GetBytes(Protocol2000.Message(Protocol2000.SWITCH_TO_P3000, 0, 0, 1));
                    switchPort.Write(message, 0, message.Length);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Switch to Protocol 3000 failed: " + e.Message);
            }
        }
    }
}
