using System.Drawing;
using System.Globalization;
using System.Resources;

namespace JalbeLio.Properties
{
    /// <summary>
    /// Typed access to Resources.resx. The banner and the icon there are blank placeholders.
    /// </summary>
    internal static class Resources
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("JalbeLio.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static CultureInfo Culture { get; set; }

        internal static Bitmap ExileWrath800_150trans => (Bitmap)ResourceManager.GetObject("ExileWrath800_150trans", Culture);

        internal static Icon skilltree => (Icon)ResourceManager.GetObject("skilltree", Culture);
    }
}
