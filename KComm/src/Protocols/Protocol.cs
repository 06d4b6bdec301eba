using System.Text;

namespace KComm.Protocols
{
    public enum ProtocolName { P3000, P2000, PLumens, PLumens747, PLumens728 }

    /// <summary>
    /// How commands are written for a unit and how its replies are read. A connection sends the
    /// text that Command and Handshake give, cuts what it receives into messages with
    /// NextMessage, pairs a reply with the message that asked for it by Key, and hands every
    /// message to Receive. Binary protocols keep one byte in each character (Latin-1).
    /// </summary>
    public abstract class Protocol
    {
        public enum LOGIN { NONE, USER, ADMIN }

        public LOGIN loginType = LOGIN.NONE;

        internal static readonly Encoding Latin1 = Encoding.GetEncoding("ISO-8859-1");

        /// <summary>The message that asks the unit to answer.</summary>
        public abstract string Handshake { get; }

        public abstract string Command(string name, string[] parameters, bool query);

        /// <summary>Takes the first whole message out of what was received, or gives null.</summary>
        public abstract string NextMessage(StringBuilder received);

        /// <summary>The same for a message sent and for the reply to it.</summary>
        public abstract string Key(string message);

        /// <summary>A reply's parameters joined by ",", or "" when the reply is an error.</summary>
        public abstract string Parameters(string reply);

        /// <summary>Raises the protocol's own event for a message of the unit.</summary>
        public abstract void Receive(string message);

        /// <summary>Takes the first line, up to the end character, out of what was received, or gives null.</summary>
        protected static string NextLine(StringBuilder received, char end)
        {
            string text = received.ToString();
            int length = text.IndexOf(end);
            if (length < 0)
                return null;
            received.Remove(0, length + 1);
            return text.Substring(0, length).Trim();
        }

        /// <summary>The parameter at the index as a number, 0 when there is none.</summary>
        protected static int Number(string[] parameters, int index)
        {
            return parameters != null && parameters.Length > index ? int.Parse(parameters[index]) : 0;
        }
    }
}
