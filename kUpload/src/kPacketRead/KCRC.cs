namespace kPacketRead
{
    /// <summary>
    /// CRC-16 with the CCITT polynomial 0x1021, most significant bit first, from the initial
    /// value given. ComputeChecksum goes on from the value it holds; initCrc starts it again.
    /// </summary>
    public class KCRC
    {
        private const int POLYNOMIAL = 0x1021;
        private readonly int initial;
        private int crc;

        public KCRC(int initialValue)
        {
            initial = initialValue & 0xFFFF;
            crc = initial;
        }

        public void initCrc()
        {
            crc = initial;
        }

        public int ComputeChecksum(byte[] bytes)
        {
            foreach (byte b in bytes)
            {
                crc ^= b << 8;
                for (int bit = 0; bit < 8; bit++)
                    crc = ((crc & 0x8000) != 0 ? (crc << 1) ^ POLYNOMIAL : crc << 1) & 0xFFFF;
            }
            return crc;
        }
    }
}
