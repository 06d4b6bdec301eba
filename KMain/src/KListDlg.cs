/*
 * Shows a list of strings in a dialog built by DialogLayout.Build. It enlarges the form, moves
 * every control except the prompt label to the bottom row, and adds the list above them. After the
 * dialog closes, the caller reads the chosen row's index.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace KMain
{
    /// <summary>
    /// Lets the user pick one row of a list; OK or Cancel closes it.
    /// </summary>
    public class KListDlg : KDialog
    {
        private ListBox list = new ListBox();

        public KListDlg(List<string> items, string title, string prompt, bool selectFirst)
        {
            Label label = DialogLayout.Build(this, title, prompt, "OK", DialogResult.OK, "Cancel", DialogResult.Cancel);
            label.Size = new Size(340, 20);
            ClientSize = new Size(380, 330);
            // At this point only the controls Build added are in Controls, so the list added below
            // is not moved. Putting them at y 292 places them under the list, which ends at 70 +
            // 210 = 280.
            foreach (Control control in Controls)
            {
                if (control != label)
                    control.Top = 292;
            }
            list.Location = new Point(20, 70);
            list.Size = new Size(340, 210);
            list.Items.AddRange(items.ToArray());
            // With an empty list nothing is selected.
            if (selectFirst && items.Count > 0)
                list.SelectedIndex = 0;
            // Setting DialogResult on a modal dialog closes it, so a double-click acts as OK.
            list.DoubleClick += delegate { DialogResult = DialogResult.OK; };
            Controls.Add(list);
        }

        public int GetSelectedIndex()
        {
            // Returns -1 when no row is selected.
            return list.SelectedIndex;
        }
    }
}
