using System;
using System.Text;
using System.Threading;
using KComm.Parameters;
using KComm.Protocols;

namespace KComm.Connections
{
    /// <summary>
    /// A link to a unit over which its protocol's messages go. What comes back is cut into
    /// messages: a reply that a Send...WaitResponse awaits is handed to it, and every message is
    /// handed to the protocol, whose events reach their handlers through the
    /// SynchronizationContext that was current at Connect (the UI thread's), as do this class's
    /// own events. With hasReceiveThread a thread reads all the time; without it, reading
    /// happens only while an answer is awaited.
    /// </summary>
    public abstract class Connection
    {
        public delegate void ConnectionErrorHandler();
        public delegate void FilePacketWasSendHandler(int currentPacket, int totalPackets, string error);

        /// <summary>Raised when an awaited answer does not come in time.</summary>
        public event ConnectionErrorHandler ConnectionError;
        public event FilePacketWasSendHandler FilePacketWasSend;

        public Protocol protocol;
        /// <summary>Stops a file send before its next packet.</summary>
        public bool cancelFileSend;
        /// <summary>The most file data one packet carries.</summary>
        public int PacketSize = 150;

        private const int TIMEOUT_SECONDS = 2;
        private const int PACKET_TIMEOUT_SECONDS = 5;

        protected ConnectionParams parameters;
        private SynchronizationContext context;
        private Thread receiveThread;
        private readonly StringBuilder received = new StringBuilder();
        private readonly object exchangeLock = new object();
        private readonly object writeLock = new object();
        private readonly AutoResetEvent answered = new AutoResetEvent(false);
        private volatile string awaitedKey;
        private volatile string answer;

        public void addConnectionParams(ConnectionParams p)
        {
            parameters = p;
        }

        public void Connect()
        {
            context = SynchronizationContext.Current;
            received.Length = 0;
            Open();
            if (parameters.hasReceiveThread)
            {
                receiveThread = new Thread(ReceiveLoop);
                receiveThread.IsBackground = true;
                receiveThread.Start();
            }
        }

        public void Disconnect()
        {
            receiveThread = null;
            Close();
        }

        public abstract bool isConnected();

        protected abstract void Open();

        protected abstract void Close();

        protected abstract void Write(byte[] data);

        /// <summary>
        /// Reads what has come, waiting a short while at most: 0 when nothing came. Throws once
        /// the link is closed.
        /// </summary>
        protected abstract int Read(byte[] buffer);

        /// <summary>True when the unit answers the protocol's handshake.</summary>
        public virtual bool ping()
        {
            return SendWaitResponse(protocol.Handshake) != "";
        }

        /// <summary>Asks the unit whether its security is on; units without it answer no.</summary>
        public bool isSecure()
        {
            return protocol is Protocol3000 && SendCommandWaitResponse("SECURITY") == "1";
        }

        public void Send(string text)
        {
            Send(Protocol.Latin1.GetBytes(text));
        }

        private void Send(byte[] data)
        {
            try
            {
                lock (writeLock)
                {
                    Write(data);
                }
            }
            catch (Exception e)
            {
                // The answer that does not come reports it.
                Console.WriteLine("Send failed: " + e.Message);
            }
        }

        public string SendWaitResponse(string text)
        {
            return SendWaitResponse(text, TIMEOUT_SECONDS);
        }

        /// <summary>The unit's reply to the text, or "" when none came in time.</summary>
        public string SendWaitResponse(string text, int seconds)
        {
            return Exchange(Protocol.Latin1.GetBytes(text), protocol.Key(text), seconds, true);
        }

        public void SendCommand(string name)
        {
            SendCommand(name, new string[0], true);
        }

        public void SendCommand(string name, bool query)
        {
            SendCommand(name, new string[0], query);
        }

        public void SendCommand(string name, string[] p)
        {
            SendCommand(name, p, true);
        }

        public void SendCommand(string name, string[] p, bool query)
        {
            Send(protocol.Command(name, p, query));
        }

        public string SendCommandWaitResponse(string name)
        {
            return SendCommandWaitResponse(name, new string[0], true, true);
        }

        /// <summary>
        /// The reply's parameters joined by ",", or "" on an error reply or none. With raiseError
        /// false a time-out does not raise ConnectionError.
        /// </summary>
        public string SendCommandWaitResponse(string name, string[] p, bool query, bool raiseError)
        {
            string command = protocol.Command(name, p, query);
            string reply = Exchange(Protocol.Latin1.GetBytes(command), protocol.Key(command), TIMEOUT_SECONDS, raiseError);
            return reply == "" ? "" : protocol.Parameters(reply);
        }

        /// <summary>
        /// Sends the data in packets: the packet number (2 bytes, big-endian, from 1), the data
        /// length (2 bytes) and at most PacketSize bytes, each awaiting the unit's PACKET answer.
        /// Reports each packet with FilePacketWasSend; with no answer in time it reports "Unit is
        /// not responding" and stops. Gives the last answer.
        /// </summary>
        public string SendFileWaitResponse(byte[] data)
        {
            cancelFileSend = false;
            int total = (data.Length + PacketSize - 1) / PacketSize;
            string reply = "";
            for (int packet = 1; packet <= total && !cancelFileSend; packet++)
            {
                int offset = (packet - 1) * PacketSize;
                int length = Math.Min(PacketSize, data.Length - offset);
                byte[] message = new byte[length + 4];
                message[0] = (byte)(packet >> 8);
                message[1] = (byte)packet;
                message[2] = (byte)(length >> 8);
                message[3] = (byte)length;
                Array.Copy(data, offset, message, 4, length);
                reply = Exchange(message, "PACKET", PACKET_TIMEOUT_SECONDS, false);
                int current = packet;
                string error = reply == "" ? "Unit is not responding" : null;
                Raise(delegate
                {
                    if (FilePacketWasSend != null)
                        FilePacketWasSend(current, total, error);
                });
                if (error != null)
                    break;
            }
            return reply;
        }

        private string Exchange(byte[] data, string key, int seconds, bool raiseError)
        {
            lock (exchangeLock)
            {
                answer = null;
                answered.Reset();
                awaitedKey = key;
                Send(data);
                DateTime end = DateTime.Now.AddSeconds(seconds);
                byte[] buffer = new byte[4096];
                while (answer == null && DateTime.Now < end)
                {
                    if (receiveThread != null)
                        answered.WaitOne(100);
                    else
                        Take(buffer, ReadOrNothing(buffer));
                }
                awaitedKey = null;
                if (answer != null)
                    return answer;
            }
            if (raiseError)
            {
                Raise(delegate
                {
                    if (ConnectionError != null)
                        ConnectionError();
                });
            }
            return "";
        }

        private int ReadOrNothing(byte[] buffer)
        {
            try
            {
                return Read(buffer);
            }
            catch (Exception)
            {
                Thread.Sleep(100);
                return 0;
            }
        }

        private void ReceiveLoop()
        {
            byte[] buffer = new byte[4096];
            try
            {
                while (receiveThread == Thread.CurrentThread)
                    Take(buffer, Read(buffer));
            }
            catch (Exception)
            {
                // The link was closed.
            }
        }

        private void Take(byte[] buffer, int count)
        {
            received.Append(Protocol.Latin1.GetString(buffer, 0, count));
            string message;
            while ((message = protocol.NextMessage(received)) != null)
            {
                if (message == "")
                    continue;
                if (awaitedKey != null && protocol.Key(message) == awaitedKey)
                {
                    awaitedKey = null;
                    answer = message;
                    answered.Set();
                }
                string unitMessage = message;
                Raise(delegate { protocol.Receive(unitMessage); });
            }
        }

        private void Raise(SendOrPostCallback handler)
        {
            if (context != null)
                context.Post(handler, null);
            else
                handler(null);
        }
    }
}
