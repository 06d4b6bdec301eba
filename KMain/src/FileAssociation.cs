using System.Collections.Generic;
using Microsoft.Win32;

namespace KMain
{
    /// <summary>
    /// Registers a file type for the current user: the extension, its file type with name and
    /// icon, and the commands that open it.
    /// </summary>
    public class FileAssociation
    {
        public string Extension;
        public string ContentType;
        public string FullName;
        public string ProperName;
        public int IconIndex;
        public string IconPath;

        private Dictionary<string, string> commands = new Dictionary<string, string>();

        public void AddCommand(string verb, string commandLine)
        {
            commands[verb] = commandLine;
        }

        public void Create()
        {
            string fileType = Extension + "file";
            using (RegistryKey classes = Registry.CurrentUser.CreateSubKey(@"Software\Classes"))
            {
                using (RegistryKey ext = classes.CreateSubKey("." + Extension))
                {
                    ext.SetValue("", fileType);
                    ext.SetValue("Content Type", ContentType);
                }
                using (RegistryKey type = classes.CreateSubKey(fileType))
                {
                    type.SetValue("", FullName);
                    type.SetValue("FriendlyTypeName", ProperName);
                    using (RegistryKey icon = type.CreateSubKey("DefaultIcon"))
                    {
                        icon.SetValue("", IconPath + "," + IconIndex);
                    }
                    foreach (KeyValuePair<string, string> command in commands)
                    {
                        using (RegistryKey key = type.CreateSubKey(@"shell\" + command.Key + @"\command"))
                        {
                            key.SetValue("", command.Value);
                        }
                    }
                }
            }
        }
    }
}
