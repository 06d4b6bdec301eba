using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace kPacketRead
{
    /// <summary>
    /// Reads a .kpt packet: a zip of the files to upload and a plain-text manifest,
    /// "manifest.txt", of lines "name=value": "models=" the models it is for (comma-separated),
    /// "packet_size=" the upload packet size, and one "file=TYPE" line for each file, in the
    /// order they are sent. The files are unpacked into targetDir + "kpt_temp\".
    /// </summary>
    public class kPacketReader
    {
        private const string MANIFEST = "manifest.txt";

        public int fileCount;
        public string[] files;
        public string[] types;
        public string packet_size = "";

        private List<string> models = new List<string>();

        public kPacketReader(string packetFile, string targetDir)
        {
            string folder = targetDir + "kpt_temp\\";
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
            ZipFile.ExtractToDirectory(packetFile, folder);

            List<string> fileNames = new List<string>();
            List<string> fileTypes = new List<string>();
            foreach (string line in File.ReadAllLines(folder + MANIFEST))
            {
                int equals = line.IndexOf('=');
                if (equals < 0)
                    continue;
                string name = line.Substring(0, equals).Trim();
                string value = line.Substring(equals + 1).Trim();
                if (name == "models")
                {
                    foreach (string model in value.Split(','))
                        models.Add(model.Trim());
                }
                else if (name == "packet_size")
                    packet_size = value;
                else
                {
                    fileNames.Add(name);
                    fileTypes.Add(value);
                }
            }
            files = fileNames.ToArray();
            types = fileTypes.ToArray();
            fileCount = files.Length;
        }

        public bool checkModel(string model)
        {
            return models.Exists(m => string.Equals(m, model, StringComparison.OrdinalIgnoreCase));
        }

        public static string getFileType(string fileName)
        {
            switch (Path.GetExtension(fileName).ToLowerInvariant())
            {
                case ".kpt": return "PACKET";
                case ".kfw": return "FIRMWARE";
                case ".rbf": return "FPGA";
                case ".kfws": return "LDFWS";
                case ".fct": return "ARM9";
                default: return "UNKNOWN";
            }
        }
    }
}
