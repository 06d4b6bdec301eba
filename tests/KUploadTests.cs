/*
 * Drives the K-UPLOAD main form end to end through its own controls. A Rig answers as the unit: it
 * is connected through the real ConnectionDlg and is then inspected through rig.Unit, both its
 * stored properties and the commands it Received. Every test starts the form, connects, works its
 * fields or the nested kUpdateControl, and then waits for the unit or the labels to settle. Dialog
 * handlers are queued with Ui.Expect or Ui.Answer before the click that opens them, because the
 * modal dialog blocks that click. Files and packets are written into a fresh temporary folder that
 * is also made the working directory.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using KComm.Dialogs;
using KMain;
using KMain.KControls;
using KMain.KForms;
using kPacketRead;
using kUpload;
using Xunit;

namespace Tests
{
    /// <summary>K-UPLOAD as Program starts it, worked through its own controls against the stand-in.</summary>
    public class KUploadTests : UiTest
    {
        /// <summary>
        /// A new GUID per test instance keeps files from different runs apart. This matters because
        /// ZipFile.CreateFromDirectory will not overwrite an existing archive.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "kupload-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Set by Start. Dispose closes the form only if one was started.
        /// </summary>
        private kUploadMain main;

        public KUploadTests()
        {
            // Packets unpack under the working directory.
            Directory.CreateDirectory(folder);
            Directory.SetCurrentDirectory(folder);
        }

        public override void Dispose()
        {
            if (main != null)
                main.Dispose();
            base.Dispose();
        }

        /// <summary>
        /// Reads a named field of the main form, such as btn_save or ed_kid, so the tests can use
        /// the controls the designer created.
        /// </summary>
        private T Get<T>(string name)
        {
            return Ui.Field<T>(main, name);
        }

        /// <summary>
        /// Reads a named field of the kUpdateControl1 panel inside the main form, which holds the
        /// browse and upload controls.
        /// </summary>
        private T Upload<T>(string name)
        {
            return Ui.Field<T>(Get<kUpdateControl>("kUpdateControl1"), name);
        }

        private kUploadMain Start()
        {
            main = new kUploadMain();
            main.Show();
            return main;
        }

        /// <summary>
        /// The ConnectionDlg handler must be queued before btn_connect is clicked. Connection
        /// counts as done once the unit name and TCP port are filled in. Because &amp;&amp; binds
        /// tighter than ||, a unit without Ethernet, whose TCP field stays empty, counts as
        /// connected once its serial number is shown.
        /// </summary>
        private void Connect(Rig rig)
        {
            Ui.Expect<ConnectionDlg>(rig.TypeAddressAndConnect);
            Ui.Click(Get<KButton>("btn_connect"));
            Assert.True(Ui.WaitFor(() => Get<KEdit>("ed_unitname").EditText != "" && Get<KEdit>("ed_tcp_local").EditText != ""
                || !rig.Unit.Ethernet && Get<KEdit>("ed_serial_number").EditText != ""));
        }

        /// <summary>
        /// Writes a file of size copies of one byte. A different fill gives different content,
        /// while the same fill and size give the same content.
        /// </summary>
        private string MakeFile(string name, int size, byte fill = 7)
        {
            string path = Path.Combine(folder, name);
            File.WriteAllBytes(path, Enumerable.Repeat(fill, size).ToArray());
            return path;
        }

        /// <summary>
        /// Builds a zip packet whose root holds copies of the given files and a manifest.txt. The
        /// manifest has a models line, a packet_size line, then one name=type line per file, with
        /// the type taken from kPacketReader.getFileType. CreateFromDirectory leaves out the
        /// .content folder itself, so these entries sit at the archive root. For example, models
        /// VS-88 and one VS_88.kfw give "models=VS-88", "packet_size=150" and "VS_88.kfw=" followed
        /// by that file's type.
        /// </summary>
        private string MakePacket(string name, string models, params string[] files)
        {
            string content = Path.Combine(folder, name + ".content");
            Directory.CreateDirectory(content);
            string manifest = "models=" + models + "\npacket_size=150\n";
            foreach (string file in files)
            {
                File.Copy(file, Path.Combine(content, Path.GetFileName(file)));
                manifest += Path.GetFileName(file) + "=" + kPacketReader.getFileType(file) + "\n";
            }
            File.WriteAllText(Path.Combine(content, "manifest.txt"), manifest);
            string packet = Path.Combine(folder, name);
            ZipFile.CreateFromDirectory(content, packet);
            return packet;
        }

        /// <summary>Browses to the file and presses Upload, confirming the warning.</summary>
        private void UploadFile(string path)
        {
            // The chosen path must be queued before btn_browse opens the file dialog. The assert
            // confirms that browsing filled ed_fileName. The ConfirmDialog answer is queued before
            // btn_upload for the same reason.
            Ui.ChooseFile(path);
            Ui.Click(Upload<KButton>("btn_browse"));
            Assert.Equal(path, Upload<KEdit>("ed_fileName").EditText);
            Ui.Answer<ConfirmDialog>("OK");
            Ui.Click(Upload<KButton>("btn_upload"));
        }

        /// <summary>
        /// Joins the text of every Label on the dialog with spaces, so asserts can look for a
        /// message anywhere on it.
        /// </summary>
        private static string Text(Form dialog)
        {
            return string.Join(" ", Ui.All<Label>(dialog).Select(l => l.Text));
        }

        [Fact]
        public void StartsWithSplashAndNotConnected()
        {
            // Queued before Start, because the splash is shown while the form is being built.
            // Ui.Pending being false afterwards proves that it appeared.
            Ui.Expect<SplashScreen>(s => Assert.Contains("K-UPLOAD", Text(s)));
            Start();
            Assert.False(Ui.Pending);
            Assert.Equal("K-UPLOAD", main.Text);
            Assert.Equal("Not connected", Get<Label>("lb_connection").Text);
            // With no unit, the property fields and the update panel start disabled.
            Assert.False(Get<KEdit>("ed_unitname").ControlEnable);
            Assert.False(Get<KEditIp>("ed_ipaddress").ControlEnable);
            Assert.False(Get<kUpdateControl>("kUpdateControl1").EnableControl);
        }

        [Fact]
        public void ConnectFillsTheUnitsProperties()
        {
            using (Rig rig = new Rig())
            {
                Start();
                Ui.Expect<ConnectionDlg>(rig.TypeAddressAndConnect);
                // Connecting from the menu item must work as well as the button. The wait ends
                // when the TCP port reads 5000, the last of the fields to be filled.
                Get<ToolStripMenuItem>("connectToolStripMenuItem").PerformClick();
                Assert.True(Ui.WaitFor(() => Get<KEdit>("ed_tcp_local").EditText == "5000"));
                Assert.Equal("Room-1", Get<KEdit>("ed_unitname").EditText);
                Assert.Equal("VS-88", Get<KEdit>("ed_unitmodel").EditText);
                Assert.Equal("1.12.0034", Get<KEdit>("ed_version").EditText);
                Assert.Equal("11403012345678", Get<KEdit>("ed_serial_number").EditText);
                // IP-like values show three digits per octet, as the unit keeps them.
                Assert.Equal("192.168.001.039", Get<KEditIp>("ed_ipaddress").EditText);
                Assert.Equal("00-1D-56-01-23-45", Get<KEdit>("ed_netmac").EditText);
                Assert.Equal("192.168.000.001", Get<KEditIp>("ed_gateway").EditText);
                Assert.Equal("255.255.000.000", Get<KEditIp>("ed_netmask").EditText);
                // The UDP port shown is the Rig's own port, so it is compared with rig.Port and
                // not a fixed number.
                Assert.Equal(rig.Port.ToString(), Get<KEdit>("ed_udp_local").EditText);
                Assert.Equal("01", Get<KEdit>("ed_kid").EditText);
                Assert.Equal("UDP on 127.000.000.001", Get<Label>("lb_connection").Text);
                Assert.True(Get<KEdit>("ed_unitname").ControlEnable);
                Assert.True(Get<KEditIp>("ed_ipaddress").ControlEnable);
                Assert.Equal("Disconnect", Get<KButton>("btn_connect").ButtonText);
            }
        }

        [Fact]
        public void UnitWithoutEthernetGreysTheNetworkFields()
        {
            // The lambda switches Ethernet off on the unit before connecting. The network fields
            // then stay disabled and UDP stays empty, while the name field is still enabled.
            using (Rig rig = new Rig("VS-88", u => u.Ethernet = false))
            {
                Start();
                Connect(rig);
                Assert.True(Ui.WaitFor(() => Get<KEdit>("ed_unitname").EditText == "Room-1"));
                Assert.True(Get<KEdit>("ed_unitname").ControlEnable);
                foreach (string field in new[] { "ed_udp_local", "ed_tcp_local", "ed_ipaddress", "ed_gateway", "ed_netmac", "ed_netmask" })
                    Assert.False(Get<KEdit>(field).ControlEnable, field);
                Assert.Equal("", Get<KEdit>("ed_udp_local").EditText);
            }
        }

        [Fact]
        public void SaveSendsTheChangedProperties()
        {
            using (Rig rig = new Rig())
            {
                Start();
                Connect(rig);
                Ui.Type(Get<KEdit>("ed_unitname"), "Hall-2");
                Ui.Type(Get<KEditIp>("ed_ipaddress"), "10.0.0.7");
                Ui.Type(Get<KEditIp>("ed_gateway"), "10.0.0.1");
                Ui.Type(Get<KEditIp>("ed_netmask"), "255.0.0.0");
                Ui.Type(Get<KEdit>("ed_udp_local"), "50001");
                Ui.Type(Get<KEdit>("ed_tcp_local"), "5001");
                // The K-NET ID is typed as 5. Waiting until it reads 05 shows that the values were
                // read back from the unit after the save.
                Ui.Type(Get<KEdit>("ed_kid"), "5");
                Ui.Click(Get<KButton>("btn_save"));
                Assert.True(Ui.WaitFor(() => Get<KEdit>("ed_kid").EditText == "05"));
                Assert.Equal("Hall-2", rig.Unit["NAME"]);
                // Typed unpadded, the addresses reach the unit with three-digit octets. Each port
                // is stored with its protocol in front, as in UDP,50001.
                Assert.Equal("010.000.000.007", rig.Unit["NET-IP"]);
                Assert.Equal("010.000.000.001", rig.Unit["NET-GATE"]);
                Assert.Equal("255.000.000.000", rig.Unit["NET-MASK"]);
                Assert.Equal("UDP,50001", rig.Unit["ETH-PORT:UDP"]);
                Assert.Equal("TCP,5001", rig.Unit["ETH-PORT:TCP"]);
            }
        }

        [Fact]
        public void SaveRefusesBadInput()
        {
            using (Rig rig = new Rig())
            {
                Start();
                Connect(rig);
                // Three bad values are entered: a space in the name, UDP port 70000, which is
                // above 65535, and K-NET ID 120. The TCP field is left valid on purpose, so its
                // error icon must stay hidden.
                Ui.Type(Get<KEdit>("ed_unitname"), "Hall 2");
                Ui.Type(Get<KEdit>("ed_udp_local"), "70000");
                Ui.Type(Get<KEdit>("ed_kid"), "120");
                Ui.Expect<ErrorDialog>(e =>
                {
                    Assert.Contains("Unit Name have some invalid characters", Text(e));
                    Assert.Contains("Invald UDP local port", Text(e));
                    Assert.Contains("Invald K-NET ID", Text(e));
                    Ui.Press(e, "OK");
                });
                Ui.Click(Get<KButton>("btn_save"));
                Assert.True(Get<PictureBox>("pb_unitName_error").Visible);
                Assert.True(Get<PictureBox>("pb_udp_error").Visible);
                Assert.True(Get<PictureBox>("pb_knet_error").Visible);
                Assert.False(Get<PictureBox>("pb_tcp_error").Visible);
                // The wait always runs its full 500 ms, so any command that save might have sent
                // has time to arrive before the unit is checked.
                Ui.WaitFor(() => false, 500);
                Assert.Equal("Room-1", rig.Unit["NAME"]);
                Assert.Equal("UDP," + rig.Port, rig.Unit["ETH-PORT:UDP"]);
                // The refused ID must not have been sent to the unit, and the field keeps what was
                // typed.
                Assert.DoesNotContain("#MACH-NUM 120", rig.Unit.Received());
                Assert.Equal("120", Get<KEdit>("ed_kid").EditText);
            }
        }

        [Fact]
        public void CancelReadsTheValuesBack()
        {
            using (Rig rig = new Rig())
            {
                Start();
                Connect(rig);
                Ui.Type(Get<KEdit>("ed_unitname"), "Typed");
                // Cancel discards the typed name by reading the value back from the unit, which
                // also clears TextWasChanged.
                Ui.Click(Get<KButton>("btn_cancel"));
                Assert.True(Ui.WaitFor(() => Get<KEdit>("ed_unitname").EditText == "Room-1"));
                Assert.False(Get<KEdit>("ed_unitname").TextWasChanged);
            }
        }

        [Fact]
        public void BrowseShowsTheFileType()
        {
            using (Rig rig = new Rig())
            {
                Start();
                Connect(rig);
                // A .rbf file is shown as FPGA in lb_fileType once it is browsed.
                Ui.ChooseFile(MakeFile("VS_88.rbf", 10));
                Ui.Click(Upload<KButton>("btn_browse"));
                Assert.Equal("FPGA", Upload<Label>("lb_fileType").Text);
            }
        }

        [Fact]
        public void FirmwareUploadsThenRestartsTheUnit()
        {
            using (Rig rig = new Rig())
            {
                Start();
                Connect(rig);
                // The handler runs when RestartUnit appears, so the progress bar must already be
                // full. 7 equals 1000 bytes over 150 rounded up, and that is also the number of
                // PACKET commands asserted below.
                Ui.Expect<RestartUnit>(r =>
                {
                    ProgressBar bar = Upload<ProgressBar>("progressBar1");
                    Assert.Equal(7, bar.Maximum);
                    Assert.Equal(7, bar.Value);
                    Ui.Press(r, "OK");
                });
                UploadFile(MakeFile("fw_VS_88_v2.kfw", 1000));
                // Pressing OK resets the unit, which drops the connection. The 20 s limit covers
                // the transfer, and afterwards the fields are cleared.
                Assert.True(Ui.WaitFor(() => Get<Label>("lb_connection").Text == "Not connected", 20000));
                string[] received = rig.Unit.Received();
                Assert.Contains("#LDFW 1000", received);
                Assert.Equal(7, received.Count(r => r.StartsWith("PACKET")));
                // #RESET is the last command sent, and it comes after #UPGRADE.
                Assert.Equal("#RESET", received.Last());
                Assert.Contains("#UPGRADE", received);
                Assert.Equal("", Get<KEdit>("ed_unitname").EditText);
            }
        }

        [Fact]
        public void FilesForAnotherModelAreRefused()
        {
            using (Rig rig = new Rig())
            {
                Start();
                Connect(rig);
                // The same handler serves both refusals, each queued again just before its upload.
                Action<ErrorDialog> refused = e =>
                {
                    Assert.Equal("This driver is not a valid\r\ndriver for this unit", Text(e));
                    Ui.Press(e, "OK");
                };
                Ui.Expect(refused);
                // The file name names another model, so the upload is refused.
                UploadFile(MakeFile("fw_PIP_4.kfw", 300));
                Ui.Expect(refused);
                // The packet's manifest names only PIP-4, so it is refused even though the file
                // inside it is named for VS-88.
                UploadFile(MakePacket("pip4.kpt", "PIP-4", MakeFile("VS_88.kfw", 300)));
                Ui.WaitFor(() => false, 500);
                // After both refusals no load command of any kind, #LD-anything, has reached the
                // unit.
                Assert.DoesNotContain(rig.Unit.Received(), r => r.StartsWith("#LD"));
            }
        }

        [Fact]
        public void PacketSendsEachFileAlsoAfterASameCrcFpga()
        {
            using (Rig rig = new Rig())
            {
                Start();
                Connect(rig);
                // Fill 1 gives this FPGA file fixed content, and the packet below carries the
                // identical file.
                string fpga = MakeFile("VS_88.rbf", 200, 1);
                // Answering Cancel to RestartUnit leaves the unit running, so the packet can be
                // sent over the same connection next.
                Ui.Answer<RestartUnit>("Cancel");
                UploadFile(fpga);
                Assert.True(Ui.WaitFor(() => !Ui.Pending, 20000));
                Assert.Single(rig.Unit.Received(), r => r.StartsWith("#LDFPGA"));

                Ui.Answer<RestartUnit>("Cancel");
                UploadFile(MakePacket("vs88.kpt", "VS-88,VS-88N", fpga, MakeFile("VS_88.kfw", 400)));
                Assert.True(Ui.WaitFor(() => !Ui.Pending, 20000));
                string[] received = rig.Unit.Received();
                // The identical FPGA file is loaded again from the packet, giving two #LDFPGA
                // commands in total. The packets add up to 2 + 3: 200 and 400 bytes in pieces of
                // 150, rounded up.
                Assert.Equal(2, received.Count(r => r.StartsWith("#LDFPGA")));
                Assert.Contains("#LDFW 400", received);
                // With the restart cancelled, #UPGRADE stays the last command.
                Assert.Equal("#UPGRADE", received.Last());
                Assert.Equal(2 + 3, received.Count(r => r.StartsWith("PACKET")));
            }
        }

        [Fact]
        public void LdfwsNeedsNoResetAndShowsTheWaitDialog()
        {
            using (Rig rig = new Rig())
            {
                Start();
                Connect(rig);
                // The empty handler only accepts the WaitDialog that a .kfws upload shows.
                Ui.Expect<WaitDialog>(w => { });
                UploadFile(MakeFile("VS_88.kfws", 300));
                Assert.True(Ui.WaitFor(() => !Ui.Pending, 20000));
                // A .kfws upload ends with #UPGRADES, and no Restart Unit dialog is shown.
                Assert.True(Ui.WaitFor(() => rig.Unit.Received().Last() == "#UPGRADES", 10000));
                Assert.DoesNotContain(Ui.Shown, s => s.StartsWith("Restart Unit"));
            }
        }

        [Fact]
        public void UnitStoppedBeforeUploadDisconnects()
        {
            using (Rig rig = new Rig())
            {
                Start();
                Connect(rig);
                // The unit is stopped while the form still counts as connected. The upload click
                // then meets a dead link.
                rig.Unit.Stop();
                Ui.Expect<ErrorDialog>(e => Ui.Press(e, "OK"));
                Ui.Expect<ErrorDialog>(e => Ui.Press(e, "OK"));
                // Two error dialogs are expected, then a reconnect offer, which is cancelled so
                // the form stays disconnected.
                Ui.Expect<ConnectionDlg>(d => Ui.Press(d, "Cancel"));
                Ui.Click(Upload<KButton>("btn_upload"));
                Assert.True(Ui.WaitFor(() => !Ui.Pending));
                Assert.Contains(Ui.Shown, s => s.Contains("Connection was lost"));
                Assert.Equal("Not connected", Get<Label>("lb_connection").Text);
            }
        }

        [Fact]
        public void UnitStoppedDuringUploadDisconnects()
        {
            using (Rig rig = new Rig())
            {
                Start();
                Connect(rig);
                Ui.Expect<ErrorDialog>(e =>
                {
                    Assert.Contains("Unit is not responding", Text(e));
                    Ui.Press(e, "OK");
                });
                // The unit stops as soon as the first packet has come.
                new Thread(delegate ()
                {
                    while (!rig.Unit.Received().Any(r => r.StartsWith("PACKET")))
                        Thread.Sleep(1);
                    rig.Unit.Stop();
                }).Start();
                // 1,500,000 bytes in pieces of 150 would take 10000 packets. Fewer than that
                // arriving proves the transfer stopped early.
                UploadFile(MakeFile("fw_VS_88.kfw", 1500000));
                Assert.True(Ui.WaitFor(() => Get<Label>("lb_connection").Text == "Not connected", 20000));
                Assert.True(rig.Unit.Received().Count(r => r.StartsWith("PACKET")) < 10000);
            }
        }

        [Fact]
        public void DisconnectAboutAndExit()
        {
            using (Rig rig = new Rig())
            {
                Start();
                Connect(rig);
                // Clicking btn_connect while connected disconnects: the fields are emptied and
                // disabled again.
                Ui.Click(Get<KButton>("btn_connect"));
                Assert.Equal("Not connected", Get<Label>("lb_connection").Text);
                Assert.Equal("", Get<KEdit>("ed_unitmodel").EditText);
                Assert.False(Get<KEdit>("ed_unitname").ControlEnable);
                Ui.Expect<About>(a =>
                {
                    Assert.Contains("K-UPLOAD", Text(a));
                    Assert.Contains("Version " + Application.ProductVersion, Text(a));
                    Ui.Press(a, "OK");
                });
                Get<ToolStripMenuItem>("aboutKUPLOADToolStripMenuItem").PerformClick();
                Get<ToolStripMenuItem>("exitToolStripMenuItem").PerformClick();
                // Exit either disposes the form or hides it, and both outcomes are accepted.
                Assert.True(main.IsDisposed || !main.Visible);
            }
        }
    
        [Fact]
        public void ValidateFieldsChecksEachEditableField()
        {
            Start();
            // Enables the fields without any unit connected, so validateFields can be checked
            // against values set from code alone.
            main.enableControls(true);
            Get<KEdit>("ed_unitname").EditText = "";
            Get<KEdit>("ed_udp_local").EditText = "port";
            Get<KEdit>("ed_tcp_local").EditText = "65536";
            Get<KEdit>("ed_kid").EditText = "";
            Assert.True(main.validateFields(false));
            Assert.True(Get<PictureBox>("pb_unitName_error").Visible);
            Assert.True(Get<PictureBox>("pb_udp_error").Visible);
            Assert.True(Get<PictureBox>("pb_tcp_error").Visible);
            // The messages are joined in field order: name, UDP, TCP and K-NET ID. The exact text,
            // separators included, is compared.
            Assert.Equal("Unit Name can not be emptyInvald UDP local port (0-65535)\n\rInvald TCP local port (0-65535)\n\rK-NET ID can not be empty\n\r",
                Ui.Field<string>(main, "ErrorMessage"));

            Get<KEdit>("ed_unitname").EditText = "Hall-2";
            // 65535 and 0 are the edges of the accepted port range, and 99 is accepted as a K-NET
            // ID.
            Get<KEdit>("ed_udp_local").EditText = "65535";
            Get<KEdit>("ed_tcp_local").EditText = "0";
            Get<KEdit>("ed_kid").EditText = "99";
            Assert.True(main.validateFields(true));
            Assert.Equal("", Ui.Field<string>(main, "ErrorMessage"));
            Assert.False(Get<PictureBox>("pb_knet_error").Visible);

            // A unit without Ethernet: the ports are not checked.
            Get<KEdit>("ed_udp_local").EditText = "port";
            // Disabling the IP field marks the unit as having no Ethernet.
            Get<KEditIp>("ed_ipaddress").setEnable(false);
            Assert.True(main.validateFields(true));
        }
    }
}
