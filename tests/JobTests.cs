/*
 * Runs each user-facing job once through the handler classes or the factory: loading a default and
 * then a user value, changing a setting with its events and disposal, and the SSO, CEIP,
 * auto-update, DPI and download handlers. The last two tests cover the update-channel config and
 * the platform helper's feature-flag queries, fed from a flags file written by UseFlags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using Xunit;

namespace Obrotro.Settings.Handlers.Tests
{
    /// <summary>
    /// One test a job, through the handlers as a caller joins them.
    /// </summary>
    public class JobTests : RegistryTestBase
    {
        private const string DpiPath = @"Software\Obrotro\ICA Client\DPI";

        [Fact]
        public void LoadSetting_GivesTheDefaultThenTheUserValue()
        {
            // The integer handler over DPIConfig reads Enable_DPI under DpiPath; with nothing
            // stored it gives -1, and a user DWord 1 is picked up by the next Initialize.
            var handler = SettingsHandlerFactory.CreateIntegerHandler(Gacs(), SettingsHandlerFactory.DPIConfig);
            handler.Initialize();
            Assert.Equal((-1, true), handler.GetSetting());

            Write(Registry.CurrentUser, DpiPath, "Enable_DPI", 1, RegistryValueKind.DWord);
            handler.Initialize();
            Assert.Equal((1, true), handler.GetSetting());
        }

        [Fact]
        public void ChangeSetting_WritesHkcuRaisesEvents_AndEndsOnDispose()
        {
            var handler = SettingsHandlerFactory.CreateBooleanHandler(Gacs(), SettingsHandlerFactory.CEIPConfig);
            handler.Initialize();
            var events = new List<string>();
            handler.SettingChangeRequested += (s, e) => events.Add("requested " + e.NewValue);
            handler.SettingChanged += (s, e) => events.Add("changed " + e.NewValue);

            handler.RequestSettingChange(true);
            // The request raises SettingChangeRequested before SettingChanged, each carrying the
            // new value true, and writes DWord 1 to HKCU.
            Assert.Equal(new[] { "requested True", "changed True" }, events);
            Assert.Equal(1, Read(Registry.CurrentUser, @"Software\Obrotro\ICA Client\CEIP", "Enable_CEIP"));

            handler.Dispose();
            // After Dispose each of the three calls is expected to throw ObjectDisposedException.
            Assert.Throws<ObjectDisposedException>(() => handler.GetSetting());
            Assert.Throws<ObjectDisposedException>(() => handler.SetSetting(false));
            Assert.Throws<ObjectDisposedException>(() => handler.RequestSettingChange(false));
        }

        [Fact]
        public void SingleSignOn_SetsAndRaisesSSOSettingChanged()
        {
            var handler = new AuthenticationSettingsHandler(Gacs());
            handler.Initialize();
            Assert.Equal((true, true), handler.GetSSOSetting());
            SSOSettingChangedEventArgs? raised = null;
            handler.SSOSettingChanged += (s, e) => raised = e;

            Assert.True(handler.SetSSOSetting(false));
            // SSOSettingChanged carries old true and new false, and the value is stored as the
            // string "False", unlike CEIP's DWord checked below.
            Assert.Equal((true, false), (raised!.OldValue, raised.NewValue));
            Assert.Equal("False", Read(Registry.CurrentUser, @"Software\Obrotro\AuthManager", "AllowSSOForEdgeWebview"));

            // The reload confirms that the request stored true.
            handler.RequestSSOChange(true);
            handler.Initialize();
            Assert.Equal((true, true), handler.GetSSOSetting());
        }

        [Fact]
        public void Ceip_IsStoredAsADword()
        {
            var handler = new CEIPSettingsHandler(Gacs());
            handler.Initialize();
            // CEIP defaults to false, modifiable.
            Assert.Equal((false, true), handler.GetCEIPSetting());

            handler.RequestCEIPChange(true);
            handler.Initialize();
            Assert.Equal((true, true), handler.GetCEIPSetting());
            // GetValueKind checks the stored type, not just the value.
            Assert.Equal(RegistryValueKind.DWord, Registry.CurrentUser.OpenSubKey(@"Software\Obrotro\ICA Client\CEIP")!.GetValueKind("Enable_CEIP"));
        }

        [Fact]
        public void AutoUpdate_TurnsOff()
        {
            var handler = new AutoUpdateSettingsHandler(Gacs());
            handler.Initialize();
            // Auto-update defaults to true; the request turns it off and the reload shows false.
            Assert.Equal((true, true), handler.GetAutoUpdateSetting());

            handler.RequestAutoUpdateChange(false);
            handler.Initialize();
            Assert.Equal((false, true), handler.GetAutoUpdateSetting());
        }

        [Fact]
        public void DpiScaling_SetsDescribesAndRaisesDPISettingChanged()
        {
            var handler = new DPISettingsHandler(Gacs());
            handler.Initialize();
            Assert.Equal((DPIScalingOption.Disable, true), handler.GetDPISetting());

            Assert.True(handler.SetDPISetting(DPIScalingOption.Enable));
            // The new option reads back at once and again after a reload.
            Assert.Equal((DPIScalingOption.Enable, true), handler.GetDPISetting());
            handler.Initialize();
            Assert.Equal((DPIScalingOption.Enable, true), handler.GetDPISetting());
            Assert.Equal("Enable DPI scaling", handler.GetDPIOptionDescription(DPIScalingOption.Enable));

            DPISettingChangedEventArgs? raised = null;
            handler.DPISettingChanged += (s, e) => raised = e;
            // The handler also accepts the option as an int; DPISettingChanged still reports old
            // and new as DPIScalingOption values.
            handler.RequestSettingChange((int)DPIScalingOption.Disable);
            Assert.Equal((DPIScalingOption.Enable, DPIScalingOption.Disable), (raised!.OldValue, raised.NewValue));
        }

        [Fact]
        public void DownloadLocation_DefaultsToStarAndChanges()
        {
            var handler = new DownloadPreferencesHandler(Gacs());
            handler.Initialize();
            // With no stored value the download path reads as "*".
            Assert.Equal(("*", true), handler.GetDownloadPath());
            DownloadPathChangedEventArgs? raised = null;
            handler.DownloadPathChanged += (s, e) => raised = e;

            Assert.True(handler.SetDownloadPath("Downloads"));
            // The event reports the previous path "*" and the new one.
            Assert.Equal(("*", "Downloads"), (raised!.OldPath, raised.NewPath));
            handler.Initialize();
            Assert.Equal(("Downloads", true), handler.GetDownloadPath());
        }

        [Fact]
        public void UpdateChannel_ListsFlaggedChannelsAndKeepsTheSavedOne()
        {
            UseFlags("{\"updaterChannelingConfig\": 5, \"selectedUpdaterChannel\": 2}");
            var config = new AutoUpdateChannelingConfig();

            config.GetAvailableChannels(out List<AutoUpdateChannel> channels);
            // 5 is binary 101, bits 0 and 2, listed as channels 1 and 3, Production and Alpha.
            Assert.Equal(new[] { 1, 3 }, channels.Select(c => c.Id));
            Assert.Equal(new[] { "Production", "Alpha" }, channels.Select(c => c.Name));
            // The selected channel 2 reads back unchanged, as does 4 after SaveAutoUpdateChannel.
            Assert.Equal(2, config.GetConfiguredAutoUpdateChannel());

            config.SaveAutoUpdateChannel(4);
            Assert.Equal(4, config.GetConfiguredAutoUpdateChannel());
        }

        [Fact]
        public void FeatureFlags_AnswerFromTheFlagsFile()
        {
            UseFlags("{\"rfwin21475cwaconfigmanagerenable\": true, \"autoUpdate\": false, \"updaterChannelingConfig\": 1, \"selectedUpdaterChannel\": 3}");

            // The flag that ConfigManagerOn also sets turns on both config-manager queries,
            // autoUpdate false turns auto-update off, and selected channel 3 is expected as
            // "preview", while the fallback in the channel tests is "production".
            Assert.True(CWAPlatformHelper.IsEnabledLdFeatureConfigManager());
            Assert.True(CWAPlatformHelper.IsConfigManagerEnabled());
            Assert.False(CWAPlatformHelper.IsAutoUpdateEnabled());
            Assert.Equal("preview", CWAPlatformHelper.GetAutoUpdateChannel());
            Assert.NotNull(CWAPlatformHelper.GetFeatureFlagHelper());
        }
    }
}
