using System.Windows.Forms;

namespace JalbeLio
{
    /// <summary>
    /// Text box used by AutoMaker for its auto-complete inputs.
    /// </summary>
    public class clsCustomAutoCompleteTextbox : TextBox
    {
    }
}
