/*
 * Checks four shared K controls on their own, without a running program: an edit's changed flag,
 * the IP edit's zero padding, a disabled button and the list dialog's result. Each test builds one
 * control, drives it through the Ui helpers and reads its state back.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using KMain;
using KMain.KControls;
using Xunit;

namespace Tests
{
    public class KMainTests : UiTest
    {
        [Fact]
        public void UserEditSetsTextWasChangedAndCodeClearsIt()
        {
            KEdit edit = new KEdit();
            // Text set from code must leave TextWasChanged false. Only writing the inner TextBox,
            // as typing would, sets the flag.
            edit.EditText = "Room1";
            Assert.False(edit.TextWasChanged);
            foreach (TextBox box in Ui.All<TextBox>(edit))
                box.Text = "Room2";
            Assert.True(edit.TextWasChanged);
            Assert.Equal("Room2", edit.EditText);
            // Setting EditText from code clears the flag again, so code can reset it after writing
            // the value back.
            edit.EditText = "Room3";
            Assert.False(edit.TextWasChanged);
        }

        [Fact]
        public void IpBoxReadsPaddedAddress()
        {
            KEditIp ip = new KEditIp();
            ip.EditText = "192.168.001.039";
            Assert.Equal("192.168.1.39", ip.getIpValue().ToString());
            Assert.Equal("192.168.1.39", ip.getText());
            ip.EditText = "10.0.0.7";
            Assert.Equal("010.000.000.007", ip.EditText);
        }

        [Fact]
        public void DisabledButtonSwallowsClick()
        {
            KButton button = new KButton();
            int clicks = 0;
            button.Click += delegate { clicks++; };
            Ui.Click(button);
            button.ButtonEnabled = false;
            // With ButtonEnabled false the second click raises no Click event, so the count stays
            // at 1.
            Ui.Click(button);
            Assert.Equal(1, clicks);
        }

        [Fact]
        public void ListDialogGivesBackChosenRow()
        {
            KListDlg dlg = new KListDlg(new List<string> { "Setup memory 1", "Setup memory 2", "Setup memory 3" }, "Recall Setup", "Select:", true);
            // The handler is queued before ShowDialog because ShowDialog blocks until OK closes
            // the dialog. Row 2 is the third entry of the list.
            Ui.Expect<KListDlg>(d =>
            {
                foreach (ListBox list in Ui.All<ListBox>(d))
                    list.SelectedIndex = 2;
                Ui.Press(d, "OK");
            });
            Assert.Equal(DialogResult.OK, dlg.ShowDialog());
            Assert.Equal(2, dlg.GetSelectedIndex());
        }
    }
}
