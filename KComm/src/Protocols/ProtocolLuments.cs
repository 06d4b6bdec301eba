using System;
using System.Text;

namespace KComm.Protocols
{
    /// <summary>
    /// Lumens camera text commands: a letter and three numbers, "Y 0 750 0\r". The camera
    /// answers a command by repeating it; the handshake is the version query "V 0 0 0\r".
    /// </summary>
    public class ProtocolLuments : Protocol
    {
        public override string Handshake
        {
            get { return "V 0 0 0\r"; }
        }

        public override string Command(string name, string[] parameters, bool query)
        {
            return name + " " + string.Join(" ", parameters ?? new string[0]) + "\r";
        }

        public override string NextMessage(StringBuilder received)
        {
            return NextLine(received, '\r');
        }

        public override string Key(string message)
        {
            return message.Trim().Split(' ')[0];
        }

        public override string Parameters(string reply)
        {
            string[] words = reply.Trim().Split(' ');
            return string.Join(",", words, 1, words.Length - 1);
        }

        public override void Receive(string message)
        {
        }
    }

    /// <summary>
    /// The Lumens cameras' native binary frames. The 747 takes 7-byte frames: 0xFF, address,
    /// two command bytes, two data bytes and the sum of bytes 1 to 5; the 728 takes 8-byte
    /// frames: 0xA0, address, two command and two data bytes, 0xAF and the XOR of bytes 0 to 6.
    /// The camera answers a frame by repeating it; the handshake is the frame with all command
    /// and data bytes zero.
    /// </summary>
    public class PLumensNative : Protocol
    {
        private readonly ProtocolName model;

        public PLumensNative(ProtocolName model)
        {
            this.model = model;
        }

        private int FrameLength
        {
            get { return model == ProtocolName.PLumens747 ? 7 : 8; }
        }

        private string Frame(int command1, int command2, int data1, int data2)
        {
            char[] frame = new char[FrameLength];
            frame[0] = (char)(model == ProtocolName.PLumens747 ? 0xFF : 0xA0);
            frame[1] = (char)(model == ProtocolName.PLumens747 ? 1 : 0);
            frame[2] = (char)command1;
            frame[3] = (char)command2;
            frame[4] = (char)data1;
            frame[5] = (char)data2;
            int check = 0;
            if (model == ProtocolName.PLumens747)
            {
                for (int i = 1; i < 6; i++)
                    check += frame[i];
            }
            else
            {
                frame[6] = (char)0xAF;
                for (int i = 0; i < 7; i++)
                    check ^= frame[i];
            }
            frame[FrameLength - 1] = (char)(check & 0xFF);
            return new string(frame);
        }

        public override string Handshake
        {
            get { return Frame(0, 0, 0, 0); }
        }

        /// <summary>The name is the second command byte; the parameters are the two data bytes.</summary>
        public override string Command(string name, string[] parameters, bool query)
        {
            return Frame(0, int.Parse(name), Number(parameters, 0), Number(parameters, 1));
        }

        public override string NextMessage(StringBuilder received)
        {
            char start = (char)(model == ProtocolName.PLumens747 ? 0xFF : 0xA0);
            while (received.Length > 0 && received[0] != start)
                received.Remove(0, 1);
            if (received.Length < FrameLength)
                return null;
            string frame = received.ToString(0, FrameLength);
            received.Remove(0, FrameLength);
            return frame;
        }

        public override string Key(string message)
        {
            return ((int)message[3]).ToString();
        }

        public override string Parameters(string reply)
        {
            return (int)reply[4] + "," + (int)reply[5];
        }

        public override void Receive(string message)
        {
        }
    }
}
