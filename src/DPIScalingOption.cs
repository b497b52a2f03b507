/*
 * Lists the three DPI scaling choices, each with Description text: Disable 0, Enable 1,
 * OSResolution 2.
 */
using System.ComponentModel;

namespace Obrotro.Settings.Handlers
{
    public enum DPIScalingOption
    {
        [Description("Disable DPI scaling")]
        Disable = 0,
        [Description("Enable DPI scaling")]
        Enable = 1,
        [Description("Use OS resolution (default)")]
        OSResolution = 2
    }
}
