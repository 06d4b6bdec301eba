/*
 * Wraps the upload control in a dialog and turns its upload outcome into the dialog result, which
 * closes the dialog when shown modally. The caller supplies the model name at construction and the
 * connection through setConnection.
 */
using System;

using System.Windows.Forms;

using KComm.Connections;

using KMain;

namespace kUpload
{
	public partial class FirmwareUpdate : KForm
	{
		public FirmwareUpdate(string modelName)
		{
			// Must run first, since it creates kUpdateControl1, which the next line uses.
			InitializeComponent();

      this.kUpdateControl1.connectedModelName = modelName;
		}

    public void setConnection(Connection connection)
    {
      this.kUpdateControl1.SetConnection(connection);
    }

		private void btn_close_Click(object sender, EventArgs e)
		{
			DialogResult = System.Windows.Forms.DialogResult.Cancel;
		}
    
    /// <summary>
    /// Any other status leaves DialogResult unchanged, so the dialog stays open.
    /// </summary>
    void kUpdateControl1_statusChanged(object sender, kUpdateControl.EVENT_STATUS status)
    {
      if (status == kUpdateControl.EVENT_STATUS.UPLOAD_OK)
      {
        DialogResult = System.Windows.Forms.DialogResult.OK;
      }
      if (status == kUpdateControl.EVENT_STATUS.UPLOAD_ERROR)
      {
        DialogResult = System.Windows.Forms.DialogResult.Abort;
      }
      if (status == kUpdateControl.EVENT_STATUS.UPLOAD_CANCEL)
      {
        DialogResult = System.Windows.Forms.DialogResult.Cancel;
      }
    }
	}
}
