/*
 * Builds a small packet archive on disk and checks that kPacketReader unpacks it into kpt_temp and
 * parses its manifest, that getFileType maps extensions to type names, and that KCRC yields the
 * expected checksums.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using kPacketRead;
using Xunit;

namespace Tests
{
    public class PacketReadTests
    {
        [Fact]
        public void PacketReaderUnpacksFilesAndReadsItsManifest()
        {
            // The trailing slash matters because every later path, and the folder handed to the
            // reader, is built by plain string concatenation.
            string folder = Path.Combine(Path.GetTempPath(), "kpt-" + Guid.NewGuid().ToString("N")) + "/";
            Directory.CreateDirectory(folder + "content");
            // Manifest keys: a comma-separated model list, packet_size, then one name=type line
            // per packed file.
            File.WriteAllText(folder + "content/manifest.txt", "models=PIP-4, PIP-4S\npacket_size=200\nPIP_4.rbf=FPGA\nPIP_4.kfw=FIRMWARE\n");
            File.WriteAllText(folder + "content/PIP_4.rbf", "fpga");
            File.WriteAllText(folder + "content/PIP_4.kfw", "firmware");
            ZipFile.CreateFromDirectory(folder + "content", folder + "pip4.kpt");
            Directory.CreateDirectory(folder + "kpt_temp");
            // A leftover file from an earlier run, used to prove that unpacking empties kpt_temp
            // first.
            File.WriteAllText(folder + "kpt_temp/old.kfw", "left from an earlier packet");

            kPacketReader reader = new kPacketReader(folder + "pip4.kpt", folder);

            // Only the name=type lines count as files, in manifest order; the models and
            // packet_size lines do not.
            Assert.Equal(2, reader.fileCount);
            Assert.Equal(new[] { "PIP_4.rbf", "PIP_4.kfw" }, reader.files);
            Assert.Equal(new[] { "FPGA", "FIRMWARE" }, reader.types);
            Assert.Equal("200", reader.packet_size);
            // "PIP-4S" follows ", " in the models line, so matching has to cope with the space
            // after the comma.
            Assert.True(reader.checkModel("PIP-4S"));
            Assert.False(reader.checkModel("VS-88"));
            Assert.Equal("firmware", File.ReadAllText(folder + "kpt_temp/PIP_4.kfw"));
            Assert.False(File.Exists(folder + "kpt_temp/old.kfw"));
        }

        [Fact]
        public void FileTypeFollowsTheExtension()
        {
            // The match ignores case and takes only the final extension, so ".kfws" is told apart
            // from ".kfw" and the "fw_" prefix plays no part.
            Assert.Equal("PACKET", kPacketReader.getFileType("/a/b.KPT"));
            Assert.Equal("FIRMWARE", kPacketReader.getFileType("fw_PIP_4.kfw"));
            Assert.Equal("FPGA", kPacketReader.getFileType("PIP_4.rbf"));
            Assert.Equal("LDFWS", kPacketReader.getFileType("PIP_4.kfws"));
            Assert.Equal("ARM9", kPacketReader.getFileType("factory.fct"));
            Assert.Equal("UNKNOWN", kPacketReader.getFileType("notes.txt"));
        }

        [Fact]
        public void CrcIsCcittFromTheInitialValueAndStartsAgainOnInit()
        {
            byte[] check = Encoding.ASCII.GetBytes("123456789");
            KCRC crc = new KCRC(0);
            Assert.Equal(0x31C3, crc.ComputeChecksum(check));
            // A second call without initCrc gives a different value, so the running CRC carries
            // over between calls until initCrc resets it to the initial value.
            Assert.NotEqual(0x31C3, crc.ComputeChecksum(check));
            crc.initCrc();
            Assert.Equal(0x31C3, crc.ComputeChecksum(check));
            Assert.Equal(0x29B1, new KCRC(0xFFFF).ComputeChecksum(check));
        }
    }
}
