using System.Text;

namespace KComm.Protocols
{
    /// <summary>
    /// Protocol 2000: messages of 4 bytes. The first is the instruction (bit 7 clear, bit 6 set
    /// in the unit's answers); the other three have bit 7 set, and the last carries the machine
    /// number in its low 5 bits. The handshake is instruction 61 (identify machine), and its
    /// answer is raised with the type "HANDSHAKE"; other answers carry their instruction number.
    /// </summary>
    public class Protocol2000 : Protocol
    {
        internal const int IDENTIFY_MACHINE = 61;
        internal const int SWITCH_TO_P3000 = 56;

        public delegate void dataReceivedHandler(string[] data, string type, int kid);
        public event dataReceivedHandler dataReceived;

        internal static string Message(int instruction, int input, int output, int machine)
        {
            return new string(new char[] { (char)(instruction & 0x3F), (char)(0x80 | input), (char)(0x80 | output), (char)(0x80 | (machine & 0x1F)) });
        }

        public override string Handshake
        {
            get { return Message(IDENTIFY_MACHINE, 0, 0, 1); }
        }

        /// <summary>The name is the instruction number; the parameters are its two data bytes.</summary>
        public override string Command(string name, string[] parameters, bool query)
        {
            return Message(int.Parse(name), Number(parameters, 0), Number(parameters, 1), 1);
        }

        public override string NextMessage(StringBuilder received)
        {
            // A message starts with the only byte whose bit 7 is clear.
            while (received.Length > 0 && (received[0] & 0x80) != 0)
                received.Remove(0, 1);
            if (received.Length < 4)
                return null;
            string message = received.ToString(0, 4);
            received.Remove(0, 4);
            return message;
        }

        public override string Key(string message)
        {
            return (message[0] & 0x3F).ToString();
        }

        public override string Parameters(string reply)
        {
            return (reply[1] & 0x7F) + "," + (reply[2] & 0x7F);
        }

        public override void Receive(string message)
        {
            int instruction = message[0] & 0x3F;
            string type = instruction == IDENTIFY_MACHINE ? "HANDSHAKE" : instruction.ToString();
            if (dataReceived != null)
                dataReceived(Parameters(message).Split(','), type, message[3] & 0x1F);
        }
    }
}
