/*
 * Loads the application icon from the assembly's embedded resource stream, building a new Icon on
 * every read of the property.
 */
using System.Drawing;

namespace Dravilor.Biometria.Properties
{
    internal static class Resources
    {
        internal static Icon AppIcon
        {
            get { return new Icon(typeof(Resources).Assembly.GetManifestResourceStream("Dravilor.Biometria.AppIcon.ico")); }
        }
    }
}
