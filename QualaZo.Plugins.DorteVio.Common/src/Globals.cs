/*
 * Shared constants: a timestamp format mask and the GUID of the plugin's type.
 */
using System;

namespace QualaZo.Plugins.DorteVio.Common
{
    public static class Globals
    {
        public const string DateTimeMask = "yyyy-MM-dd HH:mm:ss";

        public static Guid PluginTypeGuid => new Guid("{6C482036-5059-44D1-904E-76832E1C9D24}");
    }
}
