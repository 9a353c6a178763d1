/*
 * Gives typed access to four bitmaps stored in the assembly's embedded resource set, all read
 * through one shared ResourceManager.
 */
using System.Drawing;
using System.Resources;

namespace invoice_directprint.Properties
{
    // Resources.resx の画像
    internal static class Resources
    {
        private static readonly ResourceManager resource_manager = new ResourceManager("invoice_directprint.Properties.Resources", typeof(Resources).Assembly);

        /// <summary>
        /// Each read calls GetObject anew and casts to Bitmap; a name missing from the set gives
        /// null.
        /// </summary>
        internal static Bitmap signal_green_on { get { return (Bitmap)resource_manager.GetObject("signal_green_on"); } }
        internal static Bitmap signal_green_off { get { return (Bitmap)resource_manager.GetObject("signal_green_off"); } }
        internal static Bitmap signal_red_on { get { return (Bitmap)resource_manager.GetObject("signal_red_on"); } }
        internal static Bitmap signal_red_off { get { return (Bitmap)resource_manager.GetObject("signal_red_off"); } }
    }
}
