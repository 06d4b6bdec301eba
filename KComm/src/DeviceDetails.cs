/*
 * Builds the dialog from a fixed list of eight details, each holding a caption, a unit command and
 * whether it may be edited. The Load handler turns the requested groups into labelled rows and
 * fills each row by querying its command. OK walks the same list and sends a set command for each
 * changed editable field. Groups appear in the list's order, not in the order of the ids given.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using KMain;
using KMain.KControls;
using KComm.Connections;

namespace KComm.Dialogs
{
    /// <summary>
    /// Shows a unit's details, group by group: "Unit Info" (name, model, firmware version,
    /// serial number) and "Connectivity" (IP, mask, gateway, MAC). Only the groups set with
    /// SetGroupIdsToPresent are shown. The values are read from the unit when the dialog opens;
    /// when editable, OK sends the name, IP, mask and gateway that the user changed.
    /// </summary>
    public class DeviceDetails : KDialog
    {
        /// <summary>
        /// One row of the dialog. Its command reads the value as a query and, with the edited text
        /// as its one parameter, sets it.
        /// </summary>
        private class Detail
        {
            public string Group;
            public string Caption;
            public string Command;
            public bool Editable;
            public KEdit Edit;
        }

        /// <summary>
        /// The order set in the constructor fixes the order on screen. A group's details must stay
        /// next to each other, because a title is drawn each time the group changes.
        /// </summary>
        private readonly List<Detail> details = new List<Detail>();
        private Connection connection;
        /// <summary>
        /// Empty by default, so the dialog shows no rows unless SetGroupIdsToPresent is called
        /// before it loads.
        /// </summary>
        private List<string> groups = new List<string>();
        private bool editable;

        private KButton btn_ok;
        private KButton btn_cancel;

        public DeviceDetails()
        {
            Add("Unit Info", "Name", "UNIT_NAME", true, new KEdit());
            Add("Unit Info", "Model", "MODEL_NAME", false, new KEdit());
            Add("Unit Info", "Firmware", "UNIT_VERSION", false, new KEdit());
            Add("Unit Info", "Serial Number", "SERIAL_NUMBER", false, new KEdit());
            Add("Connectivity", "IP", "NET_IP", true, new KEditIp());
            Add("Connectivity", "Mask", "NET_MASK", true, new KEditIp());
            Add("Connectivity", "Gateway", "NET_GATEWAY", true, new KEditIp());
            Add("Connectivity", "MAC", "NET_MAC", false, new KEdit());
            InitializeComponent();
        }

        private void Add(string group, string caption, string command, bool canEdit, KEdit edit)
        {
            Detail detail = new Detail();
            detail.Group = group;
            detail.Caption = caption;
            detail.Command = command;
            detail.Editable = canEdit;
            detail.Edit = edit;
            details.Add(detail);
        }

        public void SetConnection(Connection connection)
        {
            this.connection = connection;
        }

        /// <summary>
        /// Only takes effect if called before the dialog is shown, because the rows are built once,
        /// in Load.
        /// </summary>
        public void SetGroupIdsToPresent(List<string> groupIds)
        {
            groups = groupIds;
        }

        public void SetEditable(bool editable)
        {
            this.editable = editable;
        }

        /// <summary>
        /// Lays out the groups asked for, one row a detail, and reads each value from the unit.
        /// </summary>
        private void DeviceDetails_Load(object sender, EventArgs e)
        {
            // Rows start at y = 45. A group title takes 25 pixels and each detail row 30. For
            // example, one group of four rows ends at 45 + 25 + 4·30 = 190, which puts the buttons
            // at 200 and makes the client height 235.
            int y = 45;
            string group = null;
            foreach (Detail detail in details)
            {
                if (!groups.Contains(detail.Group))
                    continue;
                if (detail.Group != group)
                {
                    group = detail.Group;
                    Label title = new Label();
                    title.AutoSize = true;
                    title.Font = new Font("Arial", 9F, FontStyle.Bold);
                    title.Location = new Point(15, y);
                    title.Text = group;
                    Controls.Add(title);
                    y += 25;
                }
                Label caption = new Label();
                caption.AutoSize = true;
                caption.Font = new Font("Arial", 9F);
                caption.Location = new Point(25, y + 3);
                caption.Text = detail.Caption;
                Controls.Add(caption);
                detail.Edit.Location = new Point(130, y);
                detail.Edit.Size = new Size(150, 23);
                // Each read is a blocking exchange of up to two seconds. A time-out raises
                // ConnectionError, and a time-out or an error reply leaves the field empty.
                if (connection != null)
                    detail.Edit.EditText = connection.SendCommandWaitResponse(detail.Command);
                detail.Edit.ControlEnable = editable && detail.Editable;
                Controls.Add(detail.Edit);
                y += 30;
            }
            btn_ok.Location = new Point(125, y + 10);
            btn_cancel.Location = new Point(205, y + 10);
            ClientSize = new Size(300, y + 45);
        }

        private void btn_ok_Click(object sender, EventArgs e)
        {
            foreach (Detail detail in details)
            {
                // Only changed, editable fields are sent, as set commands (query false) with the
                // text as their one parameter. No reply is awaited.
                if (editable && detail.Editable && detail.Edit.TextWasChanged && connection != null)
                    connection.SendCommand(detail.Command, new string[] { detail.Edit.EditText }, false);
            }
            DialogResult = DialogResult.OK;
        }

        private void btn_cancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        private void InitializeComponent()
        {
            this.btn_ok = new KButton();
            this.btn_cancel = new KButton();
            this.SuspendLayout();
            // 
            // btn_ok
            // 
            this.btn_ok.ButtonText = "OK";
            this.btn_ok.Name = "btn_ok";
            this.btn_ok.Size = new Size(75, 23);
            this.btn_ok.Click += new EventHandler(this.btn_ok_Click);
            // 
            // btn_cancel
            // 
            this.btn_cancel.ButtonText = "Cancel";
            this.btn_cancel.Name = "btn_cancel";
            this.btn_cancel.Size = new Size(75, 23);
            this.btn_cancel.Click += new EventHandler(this.btn_cancel_Click);
            // 
            // DeviceDetails
            // 
            this.ClientSize = new Size(300, 120);
            this.Controls.Add(this.btn_ok);
            this.Controls.Add(this.btn_cancel);
            this.Name = "DeviceDetails";
            this.ShowTitleIcon = false;
            this.Text = "Device Details";
            this.Load += new EventHandler(this.DeviceDetails_Load);
            this.ResumeLayout(false);
        }
    }
}
