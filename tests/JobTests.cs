using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Obrotro.Settings.Handlers.Tests
{
    /// <summary>
    /// One test a job, through the handlers as a caller joins them.
    /// </summary>
    public class JobTests : RegistryTestBase
    {
        [Fact]
        public void UpdateChannel_ListsFlaggedChannelsAndKeepsTheSavedOne()
        {
            UseFlags("{\"updaterChannelingConfig\": 5, \"selectedUpdaterChannel\": 2}");
            var config = new AutoUpdateChannelingConfig();

            config.GetAvailableChannels(out List<AutoUpdateChannel> channels);
            Assert.Equal(new[] { 1, 3 }, channels.Select(c => c.Id));
            Assert.Equal(new[] { "Production", "Alpha" }, channels.Select(c => c.Name));
            Assert.Equal(2, config.GetConfiguredAutoUpdateChannel());

            config.SaveAutoUpdateChannel(4);
            Assert.Equal(4, config.GetConfiguredAutoUpdateChannel());
        }
    }
}
