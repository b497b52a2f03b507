/*
 * Fills an out list of channels, and stores or returns the configured channel as an int.
 */
using System.Collections.Generic;

namespace Obrotro.Settings.Handlers
{
    public interface IAutoUpdateChannelingConfig
    {
        void GetAvailableChannels(out List<AutoUpdateChannel> channels);
        void SaveAutoUpdateChannel(int channel);
        int GetConfiguredAutoUpdateChannel();
    }
}
