/*
 * Lists, stores and resolves the auto-update channel. GetAvailableChannels turns a bit mask from
 * CWAPlatformHelper into entries of the fixed Channels table. SaveAutoUpdateChannel writes the
 * user's choice under HKCU, and GetConfiguredAutoUpdateChannel reads it back, falling back to the
 * feature-flag selection and then to 1.
 */
using LibGacsClientService.Net;
using Microsoft.Win32;
using System.Collections.Generic;

namespace Obrotro.Settings.Handlers
{
    public class AutoUpdateChannel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public AutoUpdateChannel(UpdateChannel channel, string name, string description)
        {
            this.Id = (int)channel;
            this.Name = name;
            this.Description = description;
        }
    }
    public class AutoUpdateChannelingConfig : IAutoUpdateChannelingConfig
    {
        public const string AUTO_UPDATE_REG = @"Software\Obrotro\ICA Client\AutoUpdate";
        public const string AUTO_UPDATE_CHANNEL = "CWAAutoUpdateChannel";
        /// <summary>
        /// Order matters: bit i of the channel mask selects Channels[i], so PROD is bit 0 and
        /// CANARY is bit 3.
        /// </summary>
        public static readonly AutoUpdateChannel[] Channels = new AutoUpdateChannel[]
        {
            new AutoUpdateChannel(UpdateChannel.PROD, Properties.Resources.ChannelProd, Properties.Resources.ChannelProdDescription),
            new AutoUpdateChannel(UpdateChannel.EAR, Properties.Resources.ChannelEAR, Properties.Resources.ChannelEARDescription),
            new AutoUpdateChannel(UpdateChannel.ALPHA, Properties.Resources.ChannelAlpha, Properties.Resources.ChannelAlphaDescription),
            new AutoUpdateChannel(UpdateChannel.CANARY, Properties.Resources.ChannelCanary, Properties.Resources.ChannelCanaryDescription),
        };
        public void GetAvailableChannels(out List<AutoUpdateChannel> availableChannels)
        {
            availableChannels = new List<AutoUpdateChannel>();
            int channelId = 0;
            int channelsConfig = CWAPlatformHelper.GetAutoUpdateChannelsConfig();
            // Keeps only as many low bits as there are channels, here 4 (mask 15), which also
            // clears the sign bit so the loop ends; for example 27 (binary 11011) becomes 11
            // (1011) and yields PROD, EAR and CANARY.
            channelsConfig &= (1 << Channels.Length) - 1;
            while (channelsConfig != 0)
            {
                if (channelsConfig % 2 == 1)
                {
                    availableChannels.Add(Channels[channelId]);
                }
                channelId++;
                channelsConfig /= 2;
            }
        }

        public void SaveAutoUpdateChannel(int channel)
        {
            using RegistryKey autoUpdateChannelKey = Registry.CurrentUser.CreateSubKey(AUTO_UPDATE_REG, true)!;
            if (autoUpdateChannelKey == null)
            {
                return;
            }
            // Stores the id as a registry integer with no range check; the range is enforced only
            // when reading it back.
            autoUpdateChannelKey.SetValue(AUTO_UPDATE_CHANNEL, channel);
        }
        public int GetConfiguredAutoUpdateChannel()
        {
            int channel = -1;
            using (RegistryKey autoUpdateChannelKey = Registry.CurrentUser.OpenSubKey(AUTO_UPDATE_REG, false)!)
            {
                if (autoUpdateChannelKey != null)
                {
                    channel = (int)(autoUpdateChannelKey.GetValue(AUTO_UPDATE_CHANNEL, -1) ?? -1);
                }
            }
            // -1 means nothing is stored under HKCU, so the feature-flag selection is used, and
            // that is 0 when no stub is set.
            if (channel == -1)
            {
                channel = CWAPlatformHelper.GetSelectedUpdaterChannelFromLD();
            }
            // Anything outside 1 to 4, such as that 0, resolves to 1.
            if (channel < 1 || channel > 4)
            {
                channel = 1;
            }
            return channel;
        }
    }
}
