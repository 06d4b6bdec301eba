using System.Drawing;
using System.Windows.Forms;

namespace KMain.KControls
{
    public class KPanel : Panel
    {
        public Color BackgroundColor
        {
            get { return BackColor; }
            set { BackColor = value; }
        }
    }
}
