// Stand-in for the CheckBoxComboBox control of the PresentationControls library, which no
// package registry serves. AutoMaker only declares a field of this type, so a plain ComboBox
// is all that is needed here.
using System.Windows.Forms;

namespace PresentationControls
{
    public class CheckBoxComboBox : ComboBox
    {
    }
}
