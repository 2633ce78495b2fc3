// Working replacement for the maker's POS button: a Button whose CImage is the image it shows.
using System.Drawing;
using System.Windows.Forms;

namespace ZENMETOR.UI.Window
{
    public class POSButton : Button
    {
        public Image CImage
        {
            get { return Image; }
            set { Image = value; }
        }

        public bool IMGLOCK { get; set; }
    }
}
