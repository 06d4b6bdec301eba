/*
 * Provides a WinForms control that lets the user pick a file and send it to a connected unit over
 * a KComm connection, either as a single file or as each file listed in a PACKET. The upload click
 * checks the connection, the file and the model, fills the parallel fileList/fileTypes arrays and
 * calls sendFile for index fileToSend. sendFile reads the file, computes its CRC and sends a
 * header command chosen by file type; if the reply holds no "ERR", a BackgroundWorker streams the
 * bytes while the connection's packet callback drives the progress bar. On completion,
 * bw_RunWorkerCompleted calls sendNextFile, which starts the next file or raises statusChanged
 * with the final result.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using KMain;
using System.Threading;
using KMain.KForms;
using kPacketRead;
using KComm.Connections;
using System.IO;


namespace kUpload
{
    public partial class kUpdateControl : UserControl
    {
        /// <summary>
        /// Captured once when the control is constructed; packet file paths are built under this
        /// directory.
        /// </summary>
        private string workingDirectory = Directory.GetCurrentDirectory();
        public bool unitConnected = true;
        private int fileCount = 1;
        /// <summary>
        /// Starts at the UDP size and is replaced by the packet's own packet_size when a PACKET
        /// file is uploaded.
        /// </summary>
        private int packetSize = UDP_PACKET_SIZE;
        public string connectedModelName = "";
        public string errorMessage = "";
        private const int SERIAL_PACKET_SIZE = 50;
        private const int UDP_PACKET_SIZE = 150;
        /// <summary>
        /// Outcomes reported through statusChanged; UPLOAD_OK_NO_RESET is chosen when the last file
        /// sent was of type LDFWS.
        /// </summary>
        public enum EVENT_STATUS
        {
            UPLOAD_OK,
            UPLOAD_OK_NO_RESET,
            UPLOAD_ERROR,
            UPLOAD_CANCEL,
            CONNECTION_LOST,
            NEED_TO_RESTART
        };
        /// <summary>
        /// Must be set through SetConnection before Upload is clicked, because the click handler
        /// calls ping on it outside its try block.
        /// </summary>
        private KComm.Connections.Connection currentConnection;
        /// <summary>
        /// fileList and fileTypes are parallel arrays of length fileCount, indexed by fileToSend.
        /// </summary>
        private string[] fileList;
        private string[] fileTypes;
        private int fileToSend;
        /// <summary>
        /// Set by model checks and by unit replies containing "ERR"; when true, a completed worker
        /// does not go on to the next file.
        /// </summary>
        private bool errorOcurred;
        /// <summary>
        /// Static, so every instance of this control shares the most recently created worker.
        /// </summary>
        private static BackgroundWorker _bw;
        DoWorkEventArgs doWorkEventArgs;
        /// <summary>
        /// Set only by the packet callback when the connection reports an error; the completion
        /// handler turns it into "Unit is not responding".
        /// </summary>
        private bool _ErrorWasOcurred;
        private bool _UserCancel;
        /// <summary>
        /// Type of the file in flight, read by the completion handler to pick the follow-up
        /// command.
        /// </summary>
        private string filetype = "";
        private string ans = "";
        /// <summary>
        /// Whole file contents, read on the UI thread in sendFile and sent by the worker thread.
        /// </summary>
        private byte[] fileArray;
        /// <summary>
        /// Reset to true for each file and cleared only for LDFWS, so the type of the last file
        /// sent decides between UPLOAD_OK and UPLOAD_OK_NO_RESET.
        /// </summary>
        private bool needToReset;
        /// <summary>
        /// Reinitialised before each file so every checksum starts from the same state.
        /// </summary>
        kPacketRead.KCRC crc = new KCRC(0);

        public kUpdateControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Raised on the UI thread with the final outcome of an upload, or CONNECTION_LOST when the
        /// ping fails.
        /// </summary>
        [Description("Fires when a event was ocurred."), Category("kUpdateControl")]
        public event statusChangedHandler statusChanged;
        public delegate void statusChangedHandler(object sender, EVENT_STATUS status);

        private bool enableControl = true;
        /// <summary>
        /// The setter goes through setEnable, so the flag and the two buttons stay in step.
        /// </summary>
        public bool EnableControl
        {
            get { return enableControl; }
            set { setEnable(value); }
        }

        /// <summary>
        /// Only the Browse and Upload buttons are toggled; the file name box and the CRC checkbox
        /// stay usable.
        /// </summary>
        public void setEnable(bool enable)
        {
            enableControl = enable;
            btn_browse.ButtonEnabled = enable;
            btn_upload.ButtonEnabled = enable;
        }

        #region GUI Events
        /// <summary>
        /// Browse for Packet file
        /// </summary>
        private void btn_browse_Click(object sender, EventArgs e)
        {
            // A disconnected unit disables both buttons instead of opening the dialog.
            if (!unitConnected)
            {
                EnableControl = false;
                return;
            }
            openFileDialog1.FileName = "";
            openFileDialog1.Filter = "Telvilor Files|*.kfw;*.rbf;*.kpt;*.kfws;*.fct|All files (*.*)|*.*";
            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                ed_fileName.EditText = openFileDialog1.FileName;
                // The returned text is stored in the label, and the upload logic branches on it
                // ("PACKET", "FIRMWARE", "FPGA" and others).
                lb_fileType.Text = kPacketReader.getFileType(ed_fileName.EditText);
            }
        }

        private void btn_upload_Click(object sender, EventArgs e)
        {
            errorOcurred = false;
            if (!unitConnected)
            {
                EnableControl = false;
                return;
            }
            // The ping runs before any file checks, so a dead link is reported as CONNECTION_LOST
            // without showing the confirmation dialog.
            if (!currentConnection.ping())
            {
                EnableControl = false;
                if (statusChanged != null)
                    statusChanged(this, EVENT_STATUS.CONNECTION_LOST);
                return;
            }
            
            try
            {
                if (!File.Exists(ed_fileName.EditText))
                {
                    ErrorDialog dialog = new ErrorDialog("The file do not exist", true);
                    dialog.BringToFront();
                    dialog.ShowDialog();
                    return;
                }
                ConfirmDialog conf = new ConfirmDialog();
                conf.setText("Warning",
                    "Click OK to upgrade your device firmware.\r\nDo not interrupt the file transfer before completion.\r\nDoing so may damage the device.");
                conf.Dialog_icon = ConfirmDialog.DIALOG_ICON.CONFIRMATION;
                if (conf.ShowDialog() != DialogResult.OK)
                    return;
                lb_sendStatus.Text = "Preparing to upload...";
                
                // When the button reads "CANCEL", the connection's cancelFileSend flag and
                // _UserCancel are set and the worker is asked to stop; the completion handler then
                // reports UPLOAD_CANCEL.
                if (btn_upload.ButtonText == "CANCEL")
                {
                    btn_upload.ButtonText = "UPDATE";
                    currentConnection.cancelFileSend = true;
                    _UserCancel = true;
                    _bw.CancelAsync();
                    MessageDialog md = new MessageDialog("Attention", "Operation was canceled");
                    md.backgroundColor = Color.White;
                    md.setTextColor(KStyle.K_STYLE_ERROR_COLOR);
                    md.ShowKDialog();
                    errorOcurred = true;
                }
                else
                {
                    bool goFile = true;
                    fileToSend = 0;
                    _ErrorWasOcurred = false;
                    //Get kpt file list
                    if (lb_fileType.Text == "PACKET")
                    {
                        // The packet's listed files are addressed under the kpt_temp folder of the
                        // working directory, and the packet's model list is checked against the
                        // connected model.
                        kPacketReader pr = new kPacketReader(ed_fileName.EditText, workingDirectory + "\\");

                        fileCount = pr.fileCount;
                        if (!pr.checkModel(connectedModelName))
                        {
                            ErrorDialog dialog = new ErrorDialog("This driver is not a valid\r\ndriver for this unit", true);
                            dialog.BringToFront();
                            dialog.ShowDialog();
                            goFile = false;
                            errorOcurred = true;
                        }
                        else
                        {

                            fileList = new string[fileCount];
                            fileTypes = new string[fileCount];
                            for (int i = 0; i < fileCount; i++)
                            {
                                fileList[i] = workingDirectory + "\\kpt_temp\\" + pr.files[i];
                                fileTypes[i] = pr.types[i];
                            }
                            // int.Parse throws on a non-numeric value, which lands in the catch
                            // below and shows the generic error dialog.
                            packetSize = int.Parse(pr.packet_size);
                            string t = currentConnection.GetType().FullName;
                            // UDP connections take the packet's size, while serial connections are
                            // always set to 50 bytes whatever the packet says.
                            if (t == "KComm.Connections.ConnectionUDP")
                                ((ConnectionUDP)currentConnection).PacketSize = packetSize;
                            else if (t == "KComm.Connections.ConnectionSerial")
                                ((ConnectionSerial)currentConnection).PacketSize = SERIAL_PACKET_SIZE;
                        }
                    }
                    else
                    {
                        // Dashes become underscores in both names before the Contains test, e.g.
                        // model "KX-100" matches "fw_KX_100.kfw" and "fw_KX-100.kfw" alike; the
                        // test is case-sensitive.
                        string driverFile = Path.GetFileName(ed_fileName.EditText).Replace('-','_');
                        string modelName = connectedModelName.Replace('-', '_');
                        fileList = new string[1];
                        fileTypes = new string[1];
                        fileList[0] = ed_fileName.EditText;
                        fileTypes[0] = lb_fileType.Text;
                        fileCount = 1;
                        // Only FIRMWARE and FPGA files are matched against the model name; other
                        // single files are sent without this test.
                        if (lb_fileType.Text == "FIRMWARE" || lb_fileType.Text == "FPGA")
                        {
                            if (!driverFile.Contains(modelName))
                            {
                                ErrorDialog dialog = new ErrorDialog("This driver is not a valid\r\ndriver for this unit", true);
                                dialog.BringToFront();
                                dialog.ShowDialog();
                                goFile = false;
                                errorOcurred = true;
                            }
                        }
                       
                    }
                    if (goFile)
                        sendFile();
                }
            }
            catch (Exception ex)
            {
                MessageDialog md = new MessageDialog("Error", "Unspecific error was ocurred");
                md.backgroundColor = Color.White;
                md.setTextColor(KStyle.K_STYLE_ERROR_COLOR);
                md.ShowKDialog();
                Console.Write(ex.Message);
            }
        }

        #endregion 
        #region Control

        public void SetConnection(KComm.Connections.Connection connection)
        {
            currentConnection = connection;
            string t = currentConnection.GetType().FullName;
            if (t == "KComm.Connections.ConnectionUDP")
                ((ConnectionUDP)currentConnection).PacketSize = packetSize;
            else if (t == "KComm.Connections.ConnectionSerial")
                ((ConnectionSerial)currentConnection).PacketSize = SERIAL_PACKET_SIZE;
            currentConnection.FilePacketWasSend += new Connection.FilePacketWasSendHandler(connect_FilePacketWasSend);
            _ErrorWasOcurred = false;
            _UserCancel = false;
        }
        /// <summary>
        /// Sends the entry at fileToSend, so callers advance fileToSend first.
        /// </summary>
        private void sendFile()
        {
            sendFile(fileList[fileToSend], fileTypes[fileToSend]);
        }
        private void sendFile(string fileName, string type)
        {
            // Shows a 1-based counter, e.g. "Progress (2/3)" for index 1 of three files.
            lb_progress.Text = "Progress (" + (fileToSend + 1) + "/" + fileCount + ")";
            if (currentConnection != null)
            {
                filetype = type;
                // Buttons stay disabled until the completion handler or sendNextFile enables them
                // again.
                EnableControl = false;
                _bw = new BackgroundWorker();
                _bw.WorkerReportsProgress = true;
                _bw.WorkerSupportsCancellation = true;
                _bw.DoWork += new DoWorkEventHandler(bw_DoWork);
                _bw.ProgressChanged += new ProgressChangedEventHandler(bw_ProgressChanged);
                _bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bw_RunWorkerCompleted);
                //Retrieve file from hard drive
                FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read);
                // The whole file is held in memory; the length is cast to int.
                int fileSize = (int)fs.Length;
                fileArray = new byte[fileSize];
                fs.Read(fileArray, 0, fileSize);
                fs.Close();
                crc.initCrc();
                int checksum = crc.ComputeChecksum(fileArray);
                // The label shows lowercase hex with at least two digits, e.g. 5 as "05" and 6719
                // as "1a3f", while the FPGA command sends the same value in decimal.
                lb_fileCRC.Text = String.Format("{0:x2}", checksum);
                string buffer = "";
                needToReset = true;
                if (type == "ARM9")
                {
                    // The erase command is followed by a fixed three-minute wait on the UI thread;
                    // DoEvents keeps the window painting and updating the countdown.
                    DateTime readyTime = DateTime.Now.AddMinutes(3);
                    buffer = "#FCT-ARM9-ERASE\r";
                    Console.WriteLine(buffer);

                    currentConnection.SendWaitResponse(buffer);
                    Thread.Sleep(200);
                    while (DateTime.Now < readyTime)
                    {
                        Application.DoEvents();
                        Thread.Sleep(2);
                        Console.WriteLine(readyTime - DateTime.Now);
                        // The format keeps nine characters of the TimeSpan text, for example
                        // "00:02:59." from "00:02:59.1234567", and "00:02:29." from a whole second.
                        lb_progress.Text = ("ARM9 Factory - Please Wait ..." + (readyTime - DateTime.Now).ToString(@"hh\:mm\:ss\."));
                    }
                    lb_progress.Text = "Progress";
                }
         
                if (type == "FPGA")
                {
                    // The checkbox reads "Do not check CRC", so the last field is 1 when it is
                    // unchecked; e.g. 4096 bytes with checksum 12345 gives "#LDFPGA
                    // 4096,12345,1,1\r".
                    int overrideCRC = 0;
                    if (!cb_force.Checked)
                        overrideCRC = 1;
                    buffer = "#LDFPGA " + fileSize + "," + checksum + ",1," + overrideCRC + "\r";
                }
                else if (type == "FIRMWARE")
                {
                    buffer = "#LDFW " + fileSize + "\r";
                }
                else if (type == "LDFWS")
                {
                    buffer = "#LDFWS " + fileSize + "\r";                 
                    needToReset = false;
                }
                else if (type == "ARM9")
                {
                    buffer = "#FCT-ARM9-LOAD " + fileSize + "\r";
                }
                else if (type == "MEMFILE")
                {
                    buffer = "#LDMF " + fileSize + "\r";
                }
                else if (type == "MEMFILE_S")
                {
                    buffer = "#LDMFS " + fileSize + "\r";
                }
                else
                {
                    // Only the part after the last backslash is sent; with no backslash
                    // LastIndexOf gives -1, so the whole name is used.
                    string fileNameLoad = fileName.Substring(fileName.LastIndexOf("\\") + 1);
                    buffer = "#LOAD " + fileNameLoad + "," + fileSize + "\r";
                }
                Console.WriteLine(buffer);
                // Waits for the unit's reply to the header; the bytes themselves are sent only
                // when this reply lacks "ERR".
                ans = currentConnection.SendWaitResponse(buffer, 60);
                if (ans.Contains("ERR"))
                {
                    errorOcurred = true;
                       
                    // A reply that also contains "09" (the unit already holds this CRC) is no
                    // failure: errorOcurred is cleared and the upload moves on to the next file.
                    if (ans.Contains("09"))
                    {
                        errorOcurred = false;
                        errorMessage = "Same CRC";
                        Console.WriteLine("SAME CRC");
                        sendNextFile();
                    }
                    else
                    {
                        errorMessage = ans;
                        // Any other error code keeps the raw reply as errorMessage.
                        if (ans.Contains("02"))
                            errorMessage = "This file is not supported";
                        //UNIT ERROR
                        Console.WriteLine("Error " + ans);
                        if (statusChanged != null)
                            statusChanged(this, EVENT_STATUS.UPLOAD_ERROR);
                    }
               }
                else
                    _bw.RunWorkerAsync("Start Send file");
            }
        }

        delegate void connect_FilePacketWasSendDelegate(int currentPacket, int totalPackets, string error);
        /// <summary>
        /// Raised by the connection for each packet, possibly off the UI thread, so it re-posts
        /// itself with BeginInvoke before touching controls.
        /// </summary>
        void connect_FilePacketWasSend(int currentPacket, int totalPackets, string error)
        {
            //Invoke event on main thread
            if (this.InvokeRequired)
            {
                connect_FilePacketWasSendDelegate d = new connect_FilePacketWasSendDelegate(connect_FilePacketWasSend);
                this.BeginInvoke(d, currentPacket,totalPackets, error);
                return;
            }
            if (error == null)
            {
                progressBar1.Minimum = 0;
                progressBar1.Maximum = totalPackets;
                // Clamps the bar at its maximum, since the connection can report more packets than
                // the total.
                if (currentPacket <= totalPackets)
                    progressBar1.Value = currentPacket;
                else
                    progressBar1.Value = totalPackets;
                
                try
                {
                    // Integer division, e.g. 75 of 150 gives 50%, while 160 of 150 gives 106 and
                    // switches to "Updating". A total of zero throws, and the empty catch leaves
                    // the label unchanged.
                    int percentage = currentPacket * 100 / totalPackets;
                    if (percentage > 100)
                        lb_sendStatus.Text = "Updating. Please wait ...";
                    else
                        lb_sendStatus.Text = "Sending (" + percentage + "%)...";
                }
                catch
                {
                }
            }
            else
            {
                lb_sendStatus.Text = error;
                _ErrorWasOcurred = true;
                _bw.CancelAsync();
                // Resets only the progress row, leaving the chosen file and CRC shown.
                initControl(true);
                
            }
        }
        private void bw_DoWork(object sender, DoWorkEventArgs e)
        {
            // Kept so bw_ProgressChanged can set Cancel on the running job.
            doWorkEventArgs = e;
            // Cancellation is checked once, before the send; once SendFileWaitResponse starts it
            // runs to its end.
            if (_bw.CancellationPending)
            {
                e.Cancel = true;
                return;
            }
            ans = currentConnection.SendFileWaitResponse(fileArray);
            // Runs on the worker thread after the send, delaying completion by two seconds.
            Thread.Sleep(2000);
        }
        private void bw_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (_bw.CancellationPending)
                if (doWorkEventArgs != null)
                    doWorkEventArgs.Cancel = true;
        }
        /// <summary>
        /// Checks run in a fixed order, so a worker exception takes priority over a packet error,
        /// and a packet error over a user cancel.
        /// </summary>
        private void bw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Cancelled)
            {
                Console.WriteLine("You canceled!");
                EnableControl = true;
            }
            else if (e.Error != null)
            {
                Console.WriteLine("Worker exception: " + e.Error.ToString());
                EnableControl = true;
                errorMessage = e.Error.Message;
                if (statusChanged != null)
                    statusChanged(this, EVENT_STATUS.UPLOAD_ERROR);
            }
            else if (_ErrorWasOcurred)
            {
                EnableControl = true;
                errorMessage = "Unit is not responding";
                if (statusChanged != null)
                    statusChanged(this, EVENT_STATUS.UPLOAD_ERROR);
            }
            else if (_UserCancel)
            {
                EnableControl = true;
                if (statusChanged != null)
                    statusChanged(this, EVENT_STATUS.UPLOAD_CANCEL);
            }
            else
            {
                if (!errorOcurred)
                {
                    // FIRMWARE and LDFWS uploads need a follow-up command after the bytes are
                    // sent; other types go straight to the next file.
                    if (filetype == "FIRMWARE")
                    {
                        ans = currentConnection.SendWaitResponse("#UPGRADE\r");
                    }
                    else if (filetype == "LDFWS")
                    {
                        ans = currentConnection.SendWaitResponse("#UPGRADES\r");
                    }
                    Thread.Sleep(2000);
                    sendNextFile();
                }
            }
            // Runs after every outcome, so a dropped link leaves the buttons disabled even after a
            // success.
            if (!currentConnection.isConnected())
                EnableControl = false;
        }
        public void sendNextFile()
        {
            // fileToSend is zero-based, so with three files the result is reported after index 2
            // finishes.
            if (fileToSend == fileCount - 1)
            {
                lb_sendStatus.Text = "Ready";
                btn_upload.Text = "UPLOAD";
                EnableControl = true;
                if (statusChanged != null)
                    if (needToReset)
                        statusChanged(this, EVENT_STATUS.UPLOAD_OK);
                    else
                        statusChanged(this, EVENT_STATUS.UPLOAD_OK_NO_RESET);
            }
            else
            {
                fileToSend++;
                sendFile();
            }
        }

        /// <summary>
        /// With progressOnly true only the progress label and bar are reset; false also clears the
        /// file name, type, CRC label and checkbox.
        /// </summary>
        public void initControl(bool progressOnly)
        {
            lb_progress.Text = "Progress";
            progressBar1.Value = 0;
            if (!progressOnly)
            {
                lb_sendStatus.Text = "0%";
                ed_fileName.EditText = "";
                lb_fileType.Text = "UNKNOWN";
                lb_fileCRC.Text = "UNKNOWN";
                cb_force.Checked = false;
            }
        }
        #endregion
    }
}
