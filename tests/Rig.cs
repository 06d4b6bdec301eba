using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using System.Text;
using KComm.Connections;
using KComm.Dialogs;
using KComm.Parameters;
using KComm.Protocols;
using KDevice;
using Xunit;

namespace Tests
{
    /// <summary>A stand-in unit on a free port, and on a pty pair when asked.</summary>
    public class Rig : IDisposable
    {
        public readonly Unit Unit = new Unit();
        public int Port;
        /// <summary>The program's end of the pty pair.</summary>
        public string SerialPath;
        private Process socat;
        private string unitEnd;

        public Rig(string model = "VS-88", Action<Unit> setup = null, bool serial = false)
        {
            // The connections made in the test post their events here, to the UI thread's
            // loop, rather than to xunit's context, which would wait for them at the end.
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            Unit.Model = model;
            if (setup != null)
                setup(Unit);
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            if (serial)
            {
                unitEnd = "/tmp/kdevice-" + Port;
                SerialPath = "/tmp/kclient-" + Port;
                // A link left by an earlier run may point at a pty that is in use again.
                File.Delete(unitEnd);
                File.Delete(SerialPath);
                socat = Process.Start("socat", "pty,raw,echo=0,link=" + unitEnd + " pty,raw,echo=0,link=" + SerialPath);
                for (int i = 0; i < 100 && !(File.Exists(unitEnd) && File.Exists(SerialPath)); i++)
                    Thread.Sleep(50);
            }
            Unit.Start(Port, unitEnd);
        }

        /// <summary>Types the address and port into the dialog, as the user does, and connects.</summary>
        public void TypeAddressAndConnect(ConnectionDlg d)
        {
            Ui.Click(d.rbnEthernet);
            d.tb_udpAddress.EditText = "127.0.0.1";
            d.tb_udpPort.EditText = Port.ToString();
            Ui.Press(d, "Connect");
        }

        /// <summary>Shows a connection dialog and connects it by UDP.</summary>
        public ConnectionDlg ConnectDialog()
        {
            ConnectionDlg dlg = new ConnectionDlg();
            Ui.Expect<ConnectionDlg>(TypeAddressAndConnect);
            Assert.Equal(DialogResult.OK, dlg.ShowDialog());
            return dlg;
        }

        /// <summary>A connection of the program's kind, made without the dialog.</summary>
        public Connection Open()
        {
            ConnectionParamsUDP p = new ConnectionParamsUDP();
            p.port = Port;
            p.hasReceiveThread = true;
            ConnectionUDP connection = new ConnectionUDP();
            connection.protocol = new Protocol3000();
            connection.addConnectionParams(p);
            connection.Connect();
            return connection;
        }

        /// <summary>Sends the unit a command from outside the program and gives its answer.</summary>
        public string Tell(string command)
        {
            using (UdpClient client = new UdpClient())
            {
                client.Client.ReceiveTimeout = 2000;
                byte[] data = Encoding.ASCII.GetBytes(command + "\r");
                client.Send(data, data.Length, new IPEndPoint(IPAddress.Loopback, Port));
                IPEndPoint from = null;
                return Encoding.ASCII.GetString(client.Receive(ref from)).Trim();
            }
        }

        public void Dispose()
        {
            Unit.Stop();
            if (socat != null)
            {
                // Killed, socat cannot remove its links itself.
                socat.Kill();
                socat.WaitForExit();
                File.Delete(unitEnd);
                File.Delete(SerialPath);
            }
        }
    }
}
