/*
 * Drives kUploadMain and DeviceDetails through their dialogs against a Rig whose unit can have
 * security switched on, and checks what the unit receives and what the UI shows. Each Ui.Expect
 * and Ui.Answer registers a handler for a dialog that a later click or ShowDialog opens, so the
 * handlers must be queued before the action that opens the dialog. Ui.WaitFor polls until a
 * condition holds, because the values read from the unit reach the controls asynchronously.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using KComm.Dialogs;
using KMain;
using KMain.KControls;
using kUpload;
using Xunit;

namespace Tests
{
    /// <summary>LogInDialog as kUpload opens it, and DeviceDetails, against a stand-in with security on.</summary>
    public class SecurityTests : UiTest
    {
        /// <summary>
        /// Fills the user and password fields of the login dialog and presses OK; the dialog closes
        /// only if the unit accepts the pair.
        /// </summary>
        private static void LogIn(LogInDialog d, string user, string password)
        {
            Ui.Find<KEdit>(d, "ed_user").EditText = user;
            Ui.Find<TextBox>(d, "tb_password").Text = password;
            Ui.Press(d, "OK");
        }

        [Fact]
        public void KUploadLogsInBeforeReadingTheUnit()
        {
            // The unit is created with security on, so every connection has to pass the login
            // dialog.
            using (Rig rig = new Rig("VS-88", u => u.Security = true))
            using (kUploadMain main = new kUploadMain())
            {
                main.Show();
                KButton connect = Ui.Field<KButton>(main, "btn_connect");
                KEdit name = Ui.Field<KEdit>(main, "ed_unitname");
                Label adminOnly = Ui.Field<Label>(main, "lb_adminuser");

                // A wrong password is refused and the dialog stays; the admin then gets in.
                Ui.Expect<ConnectionDlg>(rig.TypeAddressAndConnect);
                Ui.Expect<LogInDialog>(d =>
                {
                    LogIn(d, "Admin", "wrong");
                    // After the refused password the same dialog is still open, so the second
                    // LogIn call fills the same instance.
                    Assert.True(d.Visible);
                    LogIn(d, "Admin", "33333");
                });
                Ui.Answer<ErrorDialog>("OK");
                Ui.Click(connect);
                Assert.True(Ui.WaitFor(() => name.EditText == "Room-1"));
                // The admin may edit the unit name, and the label reserved for non-admin users
                // stays hidden.
                Assert.True(name.ControlEnable);
                Assert.False(adminOnly.Visible);
                Assert.Contains(Ui.Shown, s => s.Contains("Login failed"));
                Ui.Click(connect);

                // A plain user reads the unit but may not change it.
                Ui.Expect<ConnectionDlg>(rig.TypeAddressAndConnect);
                Ui.Expect<LogInDialog>(d => LogIn(d, "User", "11111"));
                Ui.Click(connect);
                Assert.True(Ui.WaitFor(() => name.EditText == "Room-1"));
                // A plain user gets the same values, but the name field is disabled and the
                // admin-only label is shown.
                Assert.False(name.ControlEnable);
                Assert.True(adminOnly.Visible);
                Ui.Click(connect);

                // Cancel: nothing is read.
                Ui.Expect<ConnectionDlg>(rig.TypeAddressAndConnect);
                Ui.Expect<LogInDialog>(d => Ui.Press(d, "Cancel"));
                Ui.Expect<ErrorDialog>(e =>
                {
                    Assert.Contains(Ui.All<Label>(e), l => l.Text == "Security is activated on this device.");
                    Ui.Press(e, "OK");
                });
                // Marks how many commands the unit has received so far, so that only this round's
                // commands are compared.
                int asked = rig.Unit.Received().Length;
                Ui.Click(connect);
                // Every queued dialog handler has run, so both the login and the error dialog did
                // appear.
                Assert.False(Ui.Pending);
                Assert.Equal("", name.EditText);
                // After the cancelled login the unit receives only "#" and "#SECUR?" and no read
                // commands, which is why the name field stays empty.
                Assert.Equal(new[] { "#", "#SECUR?" }, rig.Unit.Received().Skip(asked));
            }
        }

        [Fact]
        public void DeviceDetailsShowsTheGroupsAskedForAndSavesEdits()
        {
            using (Rig rig = new Rig("PIP-4"))
            {
                ConnectionDlg connection = rig.ConnectDialog();
                DeviceDetails details = new DeviceDetails();
                details.SetConnection(connection.connect);
                details.SetGroupIdsToPresent(new List<string> { "Unit Info", "Connectivity" });
                details.SetEditable(true);
                Ui.Expect<DeviceDetails>(d =>
                {
                    List<KEdit> edits = Ui.All<KEdit>(d).ToList();
                    // Eight fields for the two requested groups, in order: four for Unit Info and
                    // four for Connectivity.
                    Assert.Equal(new[] { "Room-1", "PIP-4", "1.12.0034", "11403012345678", "192.168.001.039", "255.255.000.000", "192.168.000.001", "00-1D-56-01-23-45" },
                        edits.Select(e => e.EditText));
                    // Even when editable, only the name, IP address, mask and gateway are enabled;
                    // model, version, serial and the last Connectivity field stay read-only.
                    Assert.Equal(new[] { true, false, false, false, true, true, true, false }, edits.Select(e => e.ControlEnable));
                    Ui.Type(edits[0], "Stage-3");
                    Ui.Type(edits[4], "10.1.2.3");
                    Ui.Press(d, "OK");
                });
                // ShowDialog blocks, and the handler queued above runs inside it; OK writes the
                // edits to the unit.
                Assert.Equal(DialogResult.OK, details.ShowDialog());
                Assert.True(Ui.WaitFor(() => rig.Unit["NAME"] == "Stage-3"));
                Assert.True(Ui.WaitFor(() => rig.Unit["NET-IP"] == "010.001.002.003"));

                DeviceDetails readOnly = new DeviceDetails();
                readOnly.SetConnection(connection.connect);
                readOnly.SetGroupIdsToPresent(new List<string> { "Unit Info" });
                readOnly.SetEditable(false);
                Ui.Expect<DeviceDetails>(d =>
                {
                    Assert.Equal(new[] { "Stage-3", "PIP-4", "1.12.0034", "11403012345678" }, Ui.All<KEdit>(d).Select(e => e.EditText));
                    // With SetEditable(false) no field is enabled, and only the requested Unit
                    // Info group is built.
                    Assert.DoesNotContain(Ui.All<KEdit>(d), e => e.ControlEnable);
                    Assert.DoesNotContain(Ui.All<Label>(d), l => l.Text == "Connectivity");
                    Ui.Press(d, "OK");
                });
                readOnly.ShowDialog();
                connection.connect.Disconnect();
            }
        }
    }
}
