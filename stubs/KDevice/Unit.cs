// Stand-in for an AV control unit, for running and testing the programs without one. It keeps
// a unit's state and answers Protocol 3000 (or the protocol it is started for) from it, as
// the README describes. Not a rebuild of any unit's firmware.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace KDevice
{
    public class Unit
    {
        public string Model = "VS-88";
        public string Protocol = "P3000";
        public bool Ethernet = true;
        public bool Security;
        /// <summary>User name to password.</summary>
        public Dictionary<string, string> Users = new Dictionary<string, string> { { "Admin", "33333" }, { "User", "11111" } };
        private readonly List<string> log = new List<string>();

        private readonly Dictionary<string, string> state = new Dictionary<string, string>();
        private readonly Dictionary<int, Dictionary<string, string>> memories = new Dictionary<int, Dictionary<string, string>>();
        private int machine = 1;
        private string loadedFpgaCrc = "";
        private readonly List<IDisposable> open = new List<IDisposable>();
        private static readonly Encoding Latin1 = Encoding.GetEncoding("ISO-8859-1");
        private static readonly string[] WindowWords = { "WND-COORD", "WND-SRC", "FREEZE", "BLANK", "MIRROR-V", "MIRROR-H", "BORDER", "FADE" };

        private bool IsPip
        {
            get { return Model == "PIP-4"; }
        }

        public string this[string key]
        {
            get { lock (state) return state[key]; }
        }

        /// <summary>Every command and message received so far, as text.</summary>
        public string[] Received()
        {
            lock (state) return log.ToArray();
        }

        /// <summary>Listens on UDP and TCP at 127.0.0.1 on the port, and on the serial path when given.</summary>
        public void Start(int port, string serialPath)
        {
            state["NAME"] = "Room-1";
            state["MODEL"] = Model;
            state["VERSION"] = "1.12.0034";
            state["SN"] = "11403012345678";
            // NET-IP and the other network entries are fixed values in this stub, and they do not
            // follow the loopback address it actually listens on. A real unit reports its own
            // network settings.
            state["NET-IP"] = "192.168.1.39";
            state["NET-MASK"] = "255.255.0.0";
            state["NET-GATE"] = "192.168.0.1";
            state["NET-MAC"] = "00-1D-56-01-23-45";
            state["ETH-PORT:UDP"] = "UDP," + port;
            state["ETH-PORT:TCP"] = "TCP,5000";
            state["SECUR"] = Security ? "1" : "0";
            if (IsPip)
            {
                state["ACTIVE-WND"] = "1";
                state["ZOOM"] = "0";
                state["OVERSCAN"] = "0";
                state["WND-COORD:0"] = "0,0,0,1920,1080";
                Layout(0);
                for (int i = 1; i <= 4; i++)
                {
                    state["WND-SRC:" + i] = i + "," + i;
                    foreach (string word in WindowWords.Skip(2))
                        state[word + ":" + i] = i + ",0";
                }
            }

            UdpClient udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, port));
            TcpListener tcp = new TcpListener(IPAddress.Loopback, port);
            tcp.Start();
            open.Add(udp);
            open.Add(tcp.Server);
            Run(delegate
            {
                Dictionary<string, Session> sessions = new Dictionary<string, Session>();
                while (true)
                {
                    IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
                    byte[] data = udp.Receive(ref from);
                    IPEndPoint peer = from;
                    if (!sessions.ContainsKey(peer.ToString()))
                        sessions[peer.ToString()] = new Session(this, reply => udp.Send(reply, reply.Length, peer));
                    sessions[peer.ToString()].Feed(data, data.Length);
                }
            });
            Run(delegate
            {
                while (true)
                {
                    TcpClient client = tcp.AcceptTcpClient();
                    open.Add(client);
                    NetworkStream stream = client.GetStream();
                    Serve(stream, reply => stream.Write(reply, 0, reply.Length));
                }
            });
            if (serialPath != null)
            {
                FileStream line = new FileStream(serialPath, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1);
                open.Add(line);
                Serve(line, reply => { line.Write(reply, 0, reply.Length); line.Flush(); });
            }
        }

        public void Stop()
        {
            foreach (IDisposable item in open.ToArray())
            {
                try { item.Dispose(); } catch (Exception) { }
            }
        }

        private void Serve(Stream stream, Action<byte[]> answer)
        {
            Session session = new Session(this, answer);
            Run(delegate
            {
                byte[] buffer = new byte[4096];
                int count;
                while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
                    session.Feed(buffer, count);
            });
        }

        private static void Run(ThreadStart work)
        {
            Thread thread = new Thread(delegate ()
            {
                try { work(); } catch (Exception) { }
            });
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>Lays the four windows out 2x2, or the one window given over the whole output.</summary>
        private void Layout(int full)
        {
            string[] output = state["WND-COORD:0"].Split(',');
            int w = int.Parse(output[3]), h = int.Parse(output[4]);
            for (int i = 1; i <= 4; i++)
            {
                int x = (i - 1) % 2 * w / 2, y = (i - 1) / 2 * h / 2;
                state["WND-COORD:" + i] = full == i ? i + ",0,0," + w + "," + h
                    : string.Join(",", i, x, y, x + w / 2, y + h / 2);
            }
        }

        /// <summary>The answer to one Protocol 3000 command, without its "~NN@" and line end.</summary>
        internal string Answer(string word, string parameters, bool query, Session session)
        {
            string[] p = parameters == "" ? new string[0] : parameters.Split(',');
            bool windowWord = Array.IndexOf(WindowWords, word) >= 0;
            if (!Ethernet && (word.StartsWith("NET-") || word == "ETH-PORT"))
                return word + " ERR 002";
            if ((windowWord || word == "ACTIVE-WND" || word == "ZOOM" || word == "OVERSCAN" || word == "QUAD" || word == "FULL"
                || word.StartsWith("PRST-")) && !IsPip)
                return word + " ERR 002";
            switch (word)
            {
                case "":
                    return " OK";
                case "MACH-NUM":
                    if (!query && (int.Parse(p[0]) < 0 || int.Parse(p[0]) > 99))
                        return word + " ERR 003";
                    if (!query)
                        machine = int.Parse(p[0]);
                    return word + " " + machine;
                case "LOGIN":
                    string password;
                    if (p.Length < 2 || !Users.TryGetValue(p[0], out password) || password != p[1])
                        return word + " ERR 004";
                    return word + " " + p[0] + "," + p[1] + ",OK";
                case "QUAD":
                case "FULL":
                    int full = word == "FULL" ? int.Parse(p[0]) : 0;
                    if (full < 0 || full > 4)
                        return word + " ERR 003";
                    Layout(full);
                    return word + " " + (word == "FULL" ? p[0] : "OK");
                case "PRST-STO":
                case "PRST-RCL":
                case "PRST-DEL":
                    int memory = int.Parse(p[0]);
                    if (memory < 1 || memory > 10 || (word == "PRST-RCL" && !memories.ContainsKey(memory)))
                        return word + " ERR 003";
                    if (word == "PRST-STO")
                        memories[memory] = state.Where(s => s.Key.Contains(":") || s.Key == "ACTIVE-WND" || s.Key == "ZOOM")
                            .ToDictionary(s => s.Key, s => s.Value);
                    else if (word == "PRST-DEL")
                        memories.Remove(memory);
                    else
                        foreach (KeyValuePair<string, string> s in memories[memory])
                            state[s.Key] = s.Value;
                    return word + " " + memory;
                // These words only answer OK in this stub and change no state, so the name,
                // machine number and stored presets all survive. A real unit given RESET restarts.
                case "RESET":
                case "UPGRADE":
                case "UPGRADES":
                case "FCT-ARM9-ERASE":
                    return word + " OK";
                case "LDFW":
                case "LDFWS":
                case "LDMF":
                case "LDMFS":
                case "FCT-ARM9-LOAD":
                case "LDFPGA":
                case "LOAD":
                    int size = int.Parse(word == "LOAD" ? p[1] : p[0]);
                    if (word == "LDFPGA" && p.Length > 3 && p[3] == "1" && p[1] == loadedFpgaCrc)
                        return word + " ERR 009";
                    session.ExpectFile(size, word == "LDFPGA" ? p[1] : null);
                    return word + " " + size + " READY";
            }
            string key = word;
            if (windowWord || word == "ETH-PORT")
            {
                key = word + ":" + (p.Length > 0 ? p[0] : "");
                if (!state.ContainsKey(key) || (word == "WND-COORD" && p[0] == "0" && !query))
                    return word + " ERR 003";
            }
            else if (!state.ContainsKey(key))
                return word + " ERR 002";
            if (!query)
            {
                if (word == "MODEL" || word == "VERSION" || word == "SN" || word == "NET-MAC" || parameters == ""
                    || (word == "NAME" && parameters.IndexOf(' ') >= 0)
                    || (word == "ACTIVE-WND" && (int.Parse(p[0]) < 1 || int.Parse(p[0]) > 4)))
                    return word + " ERR 003";
                // A zoom turned off is kept as "0", whatever place is sent with it.
                state[key] = word == "ZOOM" && p[0] == "0" ? "0" : parameters;
            }
            return word + " " + state[key];
        }

        internal void FileLoaded(string crc)
        {
            if (crc != null)
                loadedFpgaCrc = crc;
        }

        internal string Prefix
        {
            get { return "~" + machine.ToString("d2") + "@"; }
        }

        internal int Machine
        {
            get { return machine; }
        }

        /// <summary>
        /// One link's conversation: text commands, or the packets of a file being loaded after
        /// a READY, in the protocol the unit was started for.
        /// </summary>
        internal class Session
        {
            private readonly Unit unit;
            private readonly Action<byte[]> answer;
            private readonly List<byte> received = new List<byte>();
            private int fileSize = -1;
            private int fileReceived;
            private int lastPacket;
            private string fileCrc;

            public Session(Unit unit, Action<byte[]> answer)
            {
                this.unit = unit;
                this.answer = answer;
            }

            public void ExpectFile(int size, string crc)
            {
                fileSize = size;
                fileReceived = 0;
                lastPacket = 0;
                fileCrc = crc;
            }

            private void Reply(string text)
            {
                answer(Latin1.GetBytes(text));
            }

            public void Feed(byte[] data, int count)
            {
                lock (unit.state)
                {
                    received.AddRange(data.Take(count));
                    while (Next()) { }
                }
            }

            /// <summary>Handles the first whole message received; false when none is whole yet.</summary>
            private bool Next()
            {
                if (fileSize >= 0)
                    return NextPacket();
                int frame = unit.Protocol == "P2000" ? 4 : unit.Protocol == "PLumens747" ? 7 : unit.Protocol == "PLumens728" ? 8 : 0;
                if (frame > 0)
                {
                    if (received.Count < frame)
                        return false;
                    byte[] message = received.Take(frame).ToArray();
                    received.RemoveRange(0, frame);
                    unit.log.Add(BitConverter.ToString(message));
                    if (frame > 4)
                        answer(message);
                    else if ((message[0] & 0x3F) != 56)
                        answer(new byte[] { (byte)(message[0] | 0x40), message[1], message[2], (byte)(0x80 | unit.Machine) });
                    return true;
                }
                int end = received.IndexOf((byte)'\r');
                if (end < 0)
                    return false;
                string line = Latin1.GetString(received.Take(end).ToArray());
                received.RemoveRange(0, end + 1);
                if (unit.Protocol == "PLumens")
                {
                    unit.log.Add(line);
                    Reply(line + "\r");
                    return true;
                }
                // Anything before the command, such as a Protocol 2000 switch message, is not text.
                int hash = line.LastIndexOf('#');
                if (hash < 0)
                    return true;
                line = line.Substring(hash + 1);
                unit.log.Add("#" + line);
                int space = line.IndexOf(' ');
                string word = (space < 0 ? line : line.Substring(0, space)).ToUpperInvariant();
                string parameters = space < 0 ? "" : line.Substring(space + 1).Trim();
                bool query = word.EndsWith("?");
                string reply;
                try
                {
                    reply = unit.Answer(word.TrimEnd('?'), parameters, query, this);
                }
                catch (Exception)
                {
                    reply = word.TrimEnd('?') + " ERR 003";
                }
                Reply(unit.Prefix + reply + "\r\n");
                return true;
            }

            private bool NextPacket()
            {
                if (received.Count < 4)
                    return false;
                int number = received[0] << 8 | received[1];
                int length = received[2] << 8 | received[3];
                if (received.Count < length + 4)
                    return false;
                received.RemoveRange(0, length + 4);
                unit.log.Add("PACKET " + number + " " + length);
                if (number != lastPacket + 1 || fileReceived + length > fileSize)
                {
                    fileSize = -1;
                    Reply(unit.Prefix + "PACKET " + number + " ERR 003\r\n");
                    return true;
                }
                lastPacket = number;
                fileReceived += length;
                string end = "";
                if (fileReceived == fileSize)
                {
                    fileSize = -1;
                    unit.FileLoaded(fileCrc);
                    end = " END";
                }
                Reply(unit.Prefix + "PACKET " + number + " OK" + end + "\r\n");
                return true;
            }
        }
    }
}
