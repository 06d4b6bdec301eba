using System;
using System.Drawing;
using System.Windows.Forms;

namespace KMain.KControls
{
    /// <summary>
    /// A text box. TextWasChanged turns true once the user edits the text and false again when
    /// code sets EditText, so a form can send only what the user changed. With ControlEnable
    /// false the box is read-only.
    /// </summary>
    public class KEdit : UserControl
    {
        protected TextBox textBox = new TextBox();
        private bool settingText;
        private bool controlEnable = true;

        public bool TextWasChanged { get; set; }
        public bool NumericOnly { get; set; }
        public bool MarkOnEdit { get; set; }

        public KEdit()
        {
            textBox.Dock = DockStyle.Fill;
            textBox.BorderStyle = BorderStyle.FixedSingle;
            textBox.Font = new Font("Arial", 9F);
            textBox.BackColor = Color.White;
            textBox.TextChanged += delegate
            {
                if (!settingText)
                    TextWasChanged = true;
            };
            textBox.KeyPress += delegate (object sender, KeyPressEventArgs e)
            {
                if (NumericOnly && !char.IsDigit(e.KeyChar) && !char.IsControl(e.KeyChar))
                    e.Handled = true;
            };
            Controls.Add(textBox);
            BackColor = Color.White;
        }

        public virtual string EditText
        {
            get { return textBox.Text; }
            set
            {
                settingText = true;
                textBox.Text = value ?? "";
                settingText = false;
                TextWasChanged = false;
            }
        }

        public bool ControlEnable
        {
            get { return controlEnable; }
            set
            {
                controlEnable = value;
                textBox.ReadOnly = !value;
                textBox.BackColor = value ? Color.White : Color.Gainsboro;
            }
        }

        public void setEnable(bool enable)
        {
            ControlEnable = enable;
        }

        public bool MultiLine
        {
            get { return textBox.Multiline; }
            set { textBox.Multiline = value; }
        }

        public int MaxLength
        {
            get { return textBox.MaxLength; }
            set { textBox.MaxLength = value; }
        }

        public HorizontalAlignment TextAligemet
        {
            get { return textBox.TextAlign; }
            set { textBox.TextAlign = value; }
        }
    }
}
