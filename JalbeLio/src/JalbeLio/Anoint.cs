/*
 * Holds one shared static map from string arrays to strings.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace JalbeLio
{
    class Anoint
    {
        /// <summary>
        /// Array keys compare by reference, so lookups need the same array instance.
        /// </summary>
        public static Dictionary<string[], string> anointName;

        public Anoint()
        {
        }
    }
}
