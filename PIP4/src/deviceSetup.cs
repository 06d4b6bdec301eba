using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Xml.Serialization;
using System.IO;



namespace PIP4
{
    /// <summary>
    /// XmlSerializer needs the public fields and parameterless constructors.
    /// </summary>
    [Serializable]
    public class DeviceSetup
    {
        // output settings
        public Size OutputResolution;

        public int ActiveWindow;        		// index of selected window
        public int OverScanMode;
        public bool ShowZoomPanel;				// show the zoom panel
        public Point ZoomLocation;				// location of the zoom panel

        // window properties
        public List<Window> Windows = new List<Window>();

        public List<Input> Inputs = new List<Input>();

        // blank constructor for serialization
        public DeviceSetup()
        {

        }

        // initialising constructor
        public DeviceSetup(int numWindows)
        {
            for (int i = 0; i < numWindows; i++)
            {
                // Window i starts on input i, which is zero-based while Input.Index is i + 1; e.g.
                // window 0 shows input 0 but the first input has Index 1.
                Windows.Add(new Window(i + 1, i, "Label " + (i + 1), new Size(50, 50), new Point(0, 0), i));
                Inputs.Add(new Input(i + 1, "Label " + (i + 1), "telvilorLogo.rsc"));
            }
        }

        // return index of window currently connected to 'inputindex', or -1 when none is
        public int GetWindowForInput(int inputindex)
        {
            for (int i = 0; i < Windows.Count; i++)
            {
                if (Windows[i].Input == inputindex)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns "OK" on success, otherwise the exception message; nothing is thrown to the
        /// caller.
        /// </summary>
        public static string CreateXml(string filename, DeviceSetup setup)
        {
            try
            {
                System.Xml.Serialization.XmlSerializer serializer = new XmlSerializer(typeof(DeviceSetup));
                MemoryStream MemStr = new MemoryStream();
                StreamWriter textWriter = new StreamWriter(MemStr);

                // Output goes to memory first, so the target file is only written once
                // serialization has finished.
                serializer.Serialize(textWriter, setup);
                // Serialize flushes the writer when it ends, so ToArray holds the whole text.
                File.WriteAllBytes(filename, MemStr.ToArray());
                textWriter.Close();
            }
            catch (Exception e)
            {
                return e.Message;
            }
            return "OK";
        }

        public static string ReadXml(string filename, ref DeviceSetup setup)
        {
            try
            {
                XmlSerializer reader = new XmlSerializer(typeof(DeviceSetup));
                // The file is closed whether or not Deserialize throws.
                using (FileStream file = new FileStream(filename, FileMode.Open))
                {
                    // The setup is replaced only when deserialization succeeds; on failure the
                    // caller's object is left as it was.
                    setup = (DeviceSetup)reader.Deserialize(file);
                }
            }
            catch (Exception e)
            {
                return e.Message;
            }
            return "OK";
        }

        // window properties
        public class Window
        {
            // properties- all public for serialization
            public int Index;
            public int Layer;
            public String Label;			// label for output window
            public Size Size;
            public Point Position;
            public int Input;				// which input is currently connected to this window

            public bool Freeze;
            public bool Blank;

            // blank constructor for serialization
            public Window() { }

            // initialising constructor
            public Window(int index, int layer, String label, Size size, Point position, int input)
            {
                Index = index;
                Layer = layer;
                Label = label;
                Size = size;
                Position = position;
                Input = input;
            }
        }

        public class Input
        {
            public string Label;
            public string IconFileName;
            public int Index;
            public string Info = string.Empty;

            // blank constructor for serialization
            public Input() { }

            // initialising constructor
            public Input(int index, string label, string iconFileName)
            {
                Index = index;
                Label = label;
                IconFileName = iconFileName;
            }
        }
    }
}
