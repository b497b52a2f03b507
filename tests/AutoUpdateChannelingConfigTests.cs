/*
 * Checks the channel list built from the updaterChannelingConfig bitmask, the range kept on the
 * configured channel, and the platform helper's answers when no flag helper is set.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Obrotro.Settings.Handlers.Tests
{
    /// <summary>
    /// The channel bitmask, the configured channel's range, and the flag queries' fallbacks.
    /// </summary>
    public class AutoUpdateChannelingConfigTests : RegistryTestBase
    {
        [Fact]
        public void AvailableChannels_IgnoreBitsPastTheArray()
        {
            // 50 is binary 110010, bits 1, 4 and 5; only EAR is expected, so the two high bits
            // yield no channel.
            UseFlags("{\"updaterChannelingConfig\": 50}");

            new AutoUpdateChannelingConfig().GetAvailableChannels(out List<AutoUpdateChannel> channels);

            Assert.Equal(new[] { (int)UpdateChannel.EAR }, channels.Select(c => c.Id));
        }

        [Fact]
        public void ConfiguredChannel_OutOfRangeGivesOne()
        {
            UseFlags("{\"selectedUpdaterChannel\": 9}");
            var config = new AutoUpdateChannelingConfig();
            Assert.Equal(1, config.GetConfiguredAutoUpdateChannel());

            // Saving 0 is expected to leave the reading at 1 as well.
            config.SaveAutoUpdateChannel(0);
            Assert.Equal(1, config.GetConfiguredAutoUpdateChannel());
        }

        [Fact]
        public void PlatformHelper_WithNoHelperSet_FallsBack()
        {
            // The base class clears the helper, so these are the fallback answers.
            Assert.False(CWAPlatformHelper.IsEnabledLdFeatureConfigManager());
            Assert.True(CWAPlatformHelper.IsAutoUpdateEnabled());
            Assert.Equal("production", CWAPlatformHelper.GetAutoUpdateChannel());
            new AutoUpdateChannelingConfig().GetAvailableChannels(out List<AutoUpdateChannel> channels);
            Assert.Empty(channels);
        }
    }
}
