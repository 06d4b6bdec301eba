using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using KComm.Connections;
using KComm.Dialogs;
using KComm.Protocols;
using KMain;
using Xunit;

namespace Tests
{
    /// <summary>ConnectionDlg as a user works it, against the stand-in unit.</summary>
    public class ConnectionDlgTests : UiTest
    {
        [Fact]
        public void ConnectsByUdp()
        {
            using (Rig rig = new Rig("PIP-4"))
            {
                ConnectionDlg dlg = rig.ConnectDialog();
                Assert.True(dlg.connect.isConnected());
                Assert.IsType<ConnectionUDP>(dlg.connect);
                // The answer comes from the unit's MODEL entry, which Start copies from Model. So
                // it tracks the model passed to Rig.
                Assert.Equal("PIP-4", dlg.connect.SendCommandWaitResponse("MODEL_NAME"));
                dlg.connect.Disconnect();
            }
        }

        [Fact]
        public void ConnectsByTcp()
        {
            using (Rig rig = new Rig())
            {
                ConnectionDlg dlg = new ConnectionDlg();
                // IsUDP is set before the dialog shows, so the address typed by
                // TypeAddressAndConnect ends up on a TCP connection. The unit's TcpListener and
                // UdpClient share the same loopback port, so the one address serves both tests.
                dlg.IsUDP = false;
                Ui.Expect<ConnectionDlg>(rig.TypeAddressAndConnect);
                Assert.Equal(DialogResult.OK, dlg.ShowDialog());
                Assert.IsType<ConnectionTCP>(dlg.connect);
                // A Rig made with no model gives VS-88, the Unit's default Model.
                Assert.Equal("VS-88", dlg.connect.SendCommandWaitResponse("MODEL_NAME"));
                dlg.connect.Disconnect();
            }
        }

        [Fact]
        public void ConnectsByRs232()
        {
            using (Rig rig = new Rig("PIP-4", null, true))
            {
                ConnectionDlg dlg = new ConnectionDlg();
                Ui.Expect<ConnectionDlg>(d =>
                {
                    Ui.Click(d.rbnSerial);
                    // The path typed here is rig.SerialPath, the one the unit is serving, so the
                    // dialog opens the same line the unit reads and answers on.
                    d.cmbxSerialPort.Text = rig.SerialPath;
                    Ui.Press(d, "Connect");
                });
                Assert.Equal(DialogResult.OK, dlg.ShowDialog());
                Assert.True(dlg.connect.isConnected());
                Assert.Equal("PIP-4", dlg.connect.SendCommandWaitResponse("MODEL_NAME"));
                dlg.connect.Disconnect();
                Assert.False(dlg.connect.isConnected());
            }
        }

        [Fact]
        public void ConnectsByUsbOnlyToAPluggedUnit()
        {
            // The dialog's USB list follows the links in this folder: a link made here shows up
            // after Refresh Ports. Any leftover link is deleted first so the test starts with no
            // unit plugged in.
            const string byId = "/dev/serial/by-id";
            string link = byId + "/usb-Telvilor_PIP-4_0001-if00";
            using (Rig rig = new Rig("PIP-4", null, true))
            {
                if (File.Exists(link))
                    File.Delete(link);
                ConnectionDlg dlg = new ConnectionDlg();
                Ui.Expect<ConnectionDlg>(d =>
                {
                    // With no link present the list holds only this entry. Connect with USB chosen
                    // then leaves connect null and raises the error box that is queued below.
                    Assert.Equal("NO USB DEVICES", d.cmbUSBPorts.Items[0]);
                    Ui.Click(d.rbnUSB);
                    Ui.Press(d, "Connect");
                    Assert.Null(d.connect);
                    Directory.CreateDirectory(byId);
                    // WaitForExit makes sure the link exists before Refresh Ports reads the folder
                    // again.
                    System.Diagnostics.Process.Start("ln", "-s " + rig.SerialPath + " " + link).WaitForExit();
                    Ui.Press(d, "Refresh Ports");
                    Assert.Equal(link, d.cmbUSBPorts.Text);
                    Ui.Press(d, "Connect");
                });
                // This is queued before ShowDialog but answers the box raised by the first Connect
                // press inside the dialog's action.
                Ui.Expect<ErrorDialog>(e =>
                {
                    Assert.Contains(Ui.All<Label>(e), l => l.Text == "No USB devices were found.");
                    Ui.Press(e, "OK");
                });
                // The link is removed in finally even when an assertion fails. Otherwise the NO
                // USB DEVICES check in this test would fail on the next run.
                try
                {
                    Assert.Equal(DialogResult.OK, dlg.ShowDialog());
                    Assert.Equal("PIP-4", dlg.connect.SendCommandWaitResponse("MODEL_NAME"));
                    dlg.connect.Disconnect();
                }
                finally
                {
                    File.Delete(link);
                }
            }
        }
    
        [Fact]
        public void WrongPortTimesOutAndStaysOpen()
        {
            using (Rig rig = new Rig())
            {
                ConnectionDlg dlg = new ConnectionDlg();
                Ui.Expect<ConnectionDlg>(d =>
                {
                    Ui.Click(d.rbnEthernet);
                    d.tb_udpAddress.EditText = "127.0.0.1";
                    // Nothing in the unit listens on Port + 1, so the connect attempt gets no
                    // answer and has to time out.
                    d.tb_udpPort.EditText = (rig.Port + 1).ToString();
                    Ui.Press(d, "Connect");
                    // The dialog is still open here, so the test waits on the text Ui records as
                    // shown rather than on the dialog's result.
                    Assert.True(Ui.WaitFor(() => Ui.Shown.Any(s => s.Contains("Connection time out"))));
                    Assert.True(d.Visible);
                    // A failed connect leaves a connect object in place, but it does not answer
                    // ping. Nor does the failure close the dialog, which the line above checks.
                    Assert.False(d.connect.ping());
                    Ui.Press(d, "Cancel");
                });
                // The two error boxes raised during the timeout and the cancel are each answered
                // with OK. Both answers are queued now because ShowDialog blocks.
                Ui.Answer<ErrorDialog>("OK");
                Ui.Answer<ErrorDialog>("OK");
                Assert.Equal(DialogResult.Cancel, dlg.ShowDialog());
            }
        }

        [Fact]
        public void DefaultFillsFactoryAddressAndCancelSavesChoices()
        {
            // No unit is needed: only the dialog's stored choices are checked.
            ConnectionDlg dlg = new ConnectionDlg();
            Ui.Expect<ConnectionDlg>(d =>
            {
                Ui.Press(d, "Default");
                Assert.Equal("192.168.1.39", d.tb_udpAddress.getText());
                Assert.Equal("50000", d.tb_udpPort.EditText);
                // DefaultPort changes only what the next Default press writes into the port box.
                d.DefaultPort = "5000";
                Ui.Press(d, "Default");
                Assert.Equal("5000", d.tb_udpPort.EditText);
                d.tb_udpAddress.EditText = "127.0.0.1";
                d.tb_udpPort.EditText = "4321";
                Ui.Click(d.rbnSerial);
                d.cmbxSerialPort.Text = "/dev/ttyS7";
                // Cancel still saves what was typed and chosen; the new dialog below reads it all
                // back.
                Ui.Press(d, "Cancel");
            });
            Assert.Equal(DialogResult.Cancel, dlg.ShowDialog());

            ConnectionDlg again = new ConnectionDlg();
            Assert.Equal("127.0.0.1", again.tb_udpAddress.getText());
            Assert.Equal("4321", again.tb_udpPort.EditText);
            Assert.True(again.rbnSerial.Checked);
            Assert.False(again.rbnEthernet.Checked);
            Assert.Equal("/dev/ttyS7", again.cmbxSerialPort.Text);
            Ui.Click(again.rbnEthernet);
            Ui.Expect<ConnectionDlg>(d => Ui.Press(d, "Cancel"));
            again.ShowDialog();
        }

        /// <summary>
        /// Each case gives what the unit should log for one protocol. P2000 frames are logged as
        /// hex and PLumens lines as text, and entries are joined with '|'. For the two Lumens frame
        /// protocols the log stays empty, so the dialog should send them nothing while connecting.
        /// </summary>
        [Theory]
        [InlineData(ProtocolName.P2000, "3D-80-80-81")]
        [InlineData(ProtocolName.PLumens, "Y 0 750 0|V 0 0 0")]
        [InlineData(ProtocolName.PLumens747, "")]
        [InlineData(ProtocolName.PLumens728, "")]
        public void ConnectsWithTheOtherProtocols(ProtocolName protocol, string received)
        {
            // The lambda sets the unit's Protocol before it serves. Session.Next reads that value
            // to choose between fixed-size frames, echoed lines and Protocol 3000 text.
            using (Rig rig = new Rig("VS-88", u => u.Protocol = protocol.ToString()))
            {
                ConnectionDlg dlg = new ConnectionDlg();
                dlg.protocol = protocol;
                Ui.Expect<ConnectionDlg>(rig.TypeAddressAndConnect);
                Assert.Equal(DialogResult.OK, dlg.ShowDialog());
                Assert.True(dlg.connect.isConnected());
                Assert.False(dlg.securityActivated);
                // The result of WaitFor is ignored, because it only allows up to 1000 ms for the
                // sends to arrive. The Equal below does the check, and it also fails on any extra
                // entry.
                Ui.WaitFor(() => string.Join("|", rig.Unit.Received()) == received, 1000);
                Assert.Equal(received, string.Join("|", rig.Unit.Received()));
                dlg.connect.Disconnect();
            }
        }

        [Fact]
        public void PLumensPreStepGoesOverUsb()
        {
            string link = "/dev/serial/by-id/usb-Telvilor_VS-88_0002-if00";
            // Under PLumens the unit echoes each line that ends in a carriage return. The third
            // argument gives the rig the serial path that the link below points to.
            using (Rig rig = new Rig("VS-88", u => u.Protocol = "PLumens", true))
            {
                Directory.CreateDirectory("/dev/serial/by-id");
                // The -f flag replaces a link left over from an earlier run, where the USB test
                // above deletes its link first instead.
                System.Diagnostics.Process.Start("ln", "-sf " + rig.SerialPath + " " + link).WaitForExit();
                try
                {
                    ConnectionDlg dlg = new ConnectionDlg();
                    dlg.protocol = ProtocolName.PLumens;
                    Ui.Expect<ConnectionDlg>(d =>
                    {
                        Ui.Click(d.rbnUSB);
                        Ui.Press(d, "Refresh Ports");
                        d.cmbUSBPorts.Text = link;
                        Ui.Press(d, "Connect");
                    });
                    Assert.Equal(DialogResult.OK, dlg.ShowDialog());
                    // The serial switch to Protocol 3000 goes first, on the same line.
                    Assert.EndsWith("Y 0 750 0|V 0 0 0", string.Join("|", rig.Unit.Received()));
                    dlg.connect.Disconnect();
                }
                finally
                {
                    File.Delete(link);
                }
            }
        }

        [Fact]
        public void AnswersReachDataReceivedOnTheUiThread()
        {
            using (Rig rig = new Rig())
            {
                Connection connection = rig.ConnectDialog().connect;
                List<string> answers = new List<string>();
                // The UI thread is noted so that the handler can tag any answer that arrives on
                // another thread. A tagged answer then makes the Equal below fail.
                Thread ui = Thread.CurrentThread;
                ((Protocol3000)connection.protocol).dataReceived += (data, type, kid) =>
                    answers.Add(type + " " + kid + " " + string.Join("|", data) + (Thread.CurrentThread == ui ? "" : " off the UI thread"));
                // A query with no parameters: the unit answers NAME with Room-1, the name Start
                // sets, and that answer is raised as UNIT_NAME for machine 1.
                connection.SendCommand("UNIT_NAME");
                connection.SendCommand("NET_PORT", new string[] { "TCP" });
                connection.SendCommand("UNIT_NAME", new string[] { "Hall-2" }, false);
                connection.SendCommand("MODEL_NAME", false);
                // The answers to the dialog's handshake and security query may come first.
                Assert.True(Ui.WaitFor(() => answers.Count > 0 && answers.Last().StartsWith("MODEL_NAME")));
                // MODEL_NAME sent as a set with no parameters goes out as "#MODEL". The unit
                // rejects it with ERR 003 because MODEL cannot be set and the parameters are
                // empty. NET_PORT TCP reads the entry ETH-PORT:TCP, whose value "TCP,5000" is
                // split into the two items shown.
                Assert.Equal(new[] { "UNIT_NAME 1 Room-1", "NET_PORT 1 TCP|5000", "UNIT_NAME 1 Hall-2", "MODEL_NAME 1 ERR 003" }, answers.Skip(answers.Count - 4));
                // The handshake '#' reaches the unit's Answer with an empty word and gets " OK".
                // The SECUR? query comes from the dialog, and the log keeps every line in the
                // order it arrived.
                Assert.Equal(new[] { "#", "#SECUR?", "#NAME?", "#ETH-PORT? TCP", "#NAME Hall-2", "#MODEL" }, rig.Unit.Received());
                connection.Disconnect();
            }
        }
    }
}
