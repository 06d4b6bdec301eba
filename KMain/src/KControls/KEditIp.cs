using System;
using System.Net;

namespace KMain.KControls
{
    /// <summary>
    /// An IPv4 box. EditText reads the address with three digits a part ("192.168.001.039") and
    /// takes it in either form; getText gives the plain dotted form ("192.168.1.39").
    /// </summary>
    public class KEditIp : KEdit
    {
        public override string EditText
        {
            get
            {
                byte[] parts = Parts();
                if (parts == null)
                    return textBox.Text;
                return string.Format("{0:d3}.{1:d3}.{2:d3}.{3:d3}", parts[0], parts[1], parts[2], parts[3]);
            }
            set { base.EditText = value; }
        }

        public IPAddress getIpValue()
        {
            byte[] parts = Parts();
            return parts == null ? IPAddress.Any : new IPAddress(parts);
        }

        public string getText()
        {
            return getIpValue().ToString();
        }

        /// <summary>
        /// The four parts, each read as a decimal number so that leading zeros are not taken
        /// for octal; null when the text is not an address.
        /// </summary>
        private byte[] Parts()
        {
            string[] text = textBox.Text.Trim().Split('.');
            byte[] parts = new byte[4];
            if (text.Length != 4)
                return null;
            for (int i = 0; i < 4; i++)
            {
                if (!byte.TryParse(text[i].Trim(), out parts[i]))
                    return null;
            }
            return parts;
        }
    }
}
