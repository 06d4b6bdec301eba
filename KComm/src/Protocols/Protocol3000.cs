using System;
using System.Collections.Generic;
using System.Text;

namespace KComm.Protocols
{
    /// <summary>
    /// Protocol 3000: "#WORD? p1,p2\r" asks, "#WORD p1,p2\r" sets, and the unit answers
    /// "~NN@WORD p1,p2\r\n" or "~NN@WORD ERR nnn\r\n", NN being its machine number. Callers name
    /// a command by its name in the table below; a name not in it is its word with "-" for "_".
    /// </summary>
    public class Protocol3000 : Protocol
    {
        public delegate void dataReceivedHandler(string[] data, string type, int kid);
        public event dataReceivedHandler dataReceived;

        private static readonly Dictionary<string, string> words = new Dictionary<string, string>
        {
            { "HANDSHAKE", "" },
            { "UNIT_NAME", "NAME" },
            { "MODEL_NAME", "MODEL" },
            { "UNIT_VERSION", "VERSION" },
            { "SERIAL_NUMBER", "SN" },
            { "NET_GATEWAY", "NET-GATE" },
            { "NET_PORT", "ETH-PORT" },
            { "SECURITY", "SECUR" },
            { "ACTIVE_WINDOW", "ACTIVE-WND" },
            { "WIN_COORD", "WND-COORD" },
            { "WINDOW_SOURCE", "WND-SRC" },
            { "QUAD_SETUP", "QUAD" },
            { "FULL_SETUP", "FULL" },
            { "STORE_SETUP", "PRST-STO" },
            { "RECALL_SETUP", "PRST-RCL" },
            { "ERASE_SETUP", "PRST-DEL" },
        };

        public override string Handshake
        {
            get { return "#\r"; }
        }

        public override string Command(string name, string[] parameters, bool query)
        {
            string word;
            if (!words.TryGetValue(name, out word))
                word = name.Replace('_', '-');
            string command = "#" + word + (query ? "?" : "");
            if (parameters != null && parameters.Length > 0)
                command += " " + string.Join(",", parameters);
            return command + "\r";
        }

        public override string NextMessage(StringBuilder received)
        {
            return NextLine(received, '\n');
        }

        /// <summary>The word: "#NAME? 1\r" and "~01@NAME Room1" both give "NAME".</summary>
        public override string Key(string message)
        {
            int start = message.StartsWith("~") ? message.IndexOf('@') + 1 : 1;
            int end = message.IndexOfAny(new char[] { ' ', '?', '\r' }, start);
            return (end < 0 ? message.Substring(start) : message.Substring(start, end - start)).ToUpperInvariant();
        }

        public override string Parameters(string reply)
        {
            string parameters = ParameterText(reply);
            return parameters.StartsWith("ERR") ? "" : parameters;
        }

        /// <summary>What follows the word, an error's "ERR nnn" included.</summary>
        private static string ParameterText(string reply)
        {
            int space = reply.IndexOf(' ', reply.IndexOf('@') + 1);
            return space < 0 ? "" : reply.Substring(space + 1).Trim();
        }

        /// <summary>
        /// "~05@WND-SRC 2,3" raises dataReceived({"2","3"}, "WINDOW_SOURCE", 5); an error reply
        /// gives {"ERR nnn"} as its data.
        /// </summary>
        public override void Receive(string message)
        {
            int at = message.IndexOf('@');
            if (!message.StartsWith("~") || at < 0)
                return;
            int kid;
            int.TryParse(message.Substring(1, at - 1), out kid);
            string word = Key(message);
            string type = word.Replace('-', '_');
            foreach (KeyValuePair<string, string> pair in words)
            {
                if (pair.Value == word)
                    type = pair.Key;
            }
            string parameters = ParameterText(message);
            string[] data = parameters.StartsWith("ERR") ? new string[] { parameters } : parameters.Split(',');
            if (dataReceived != null)
                dataReceived(data, type, kid);
        }
    }
}
