/*
 * Exercises the shared handler rules through a boolean test setting and the CEIP handler: policy
 * beats every other source and locks, GACS counts only when the config-manager flag is on and
 * locks when its category is not overridable, and system then user values take over from an
 * overridable GACS value. Further tests cover construction checks, refused changes on a locked
 * setting, where writes land and when they reach GACS.
 */
using System;
using Microsoft.Win32;
using Xunit;

namespace Obrotro.Settings.Handlers.Tests
{
    /// <summary>
    /// The load order, lock and write rules that every handler rests on.
    /// </summary>
    public class GenericSettingsHandlerTests : RegistryTestBase
    {
        private const string Path = @"Software\Obrotro\Test";
        private const string PolicyPath = @"Software\Policies\Obrotro\Test";

        /// <summary>
        /// System and user paths name the same key, so only the hive tells them apart; both lie
        /// under keys the base class clears.
        /// </summary>
        private static RegistrySettingConfig TestConfig() => new RegistrySettingConfig
        {
            SettingName = "Test",
            PolicyRegistryPath = PolicyPath,
            SystemRegistryPath = Path,
            UserRegistryPath = Path,
            RegistryValueName = "Value",
            CtxSettingsCategory = "Test",
            CtxSettingsName = "value",
            ValueType = typeof(bool),
            DefaultValue = false,
            RegistryValueKind = RegistryValueKind.DWord
        };

        private static IGenericSettingsHandler<bool> Load(RegistrySettingConfig config, string gacsJson = "{}")
        {
            var handler = SettingsHandlerFactory.CreateBooleanHandler(Gacs(gacsJson), config);
            handler.Initialize();
            return handler;
        }

        [Fact]
        public void Policy_WinsOverEverySourceAndLocks()
        {
            ConfigManagerOn();
            Write(Registry.CurrentUser, Path, "Value", 1, RegistryValueKind.DWord);
            Write(Registry.LocalMachine, Path, "Value", 1, RegistryValueKind.DWord);
            Write(Registry.LocalMachine, PolicyPath, "Value", 0, RegistryValueKind.DWord);

            string gacs = "{\"Test\": {\"overridable\": true, \"settings\": {\"value\": true}}}";

            // The policy 0 beats the 1s in both hives and the overridable GACS true, and the pair
            // shows it locked.
            Assert.Equal((false, false), Load(TestConfig(), gacs).GetSetting());

            // A policy value that does not convert counts as absent.
            Write(Registry.LocalMachine, PolicyPath, "Value", "yes");
            // Every other source holds true, so whichever of them is used yields the expected
            // true, now modifiable.
            Assert.Equal((true, true), Load(TestConfig(), gacs).GetSetting());
        }

        [Fact]
        public void Gacs_CountsOnlyWithTheFlagOn_AndLocksWhenNotOverridable()
        {
            var handler = new CEIPSettingsHandler(Gacs("{\"ICA Client\\\\CEIP\": {\"overridable\": false, \"settings\": {\"enable_CEIP\": true}}}"));
            handler.Initialize();
            // With the flag off the GACS value is not used, giving the default false, modifiable
            // despite overridable false.
            Assert.Equal((false, true), handler.GetCEIPSetting());

            // Turning the flag on and loading again picks up the GACS true, locked by overridable
            // false.
            ConfigManagerOn();
            handler.Initialize();
            Assert.Equal((true, false), handler.GetCEIPSetting());

            // An older user value does not replace the enforced GACS value.
            Write(Registry.CurrentUser, @"Software\Obrotro\ICA Client\CEIP", "Enable_CEIP", 0, RegistryValueKind.DWord);
            handler.Initialize();
            Assert.Equal((true, false), handler.GetCEIPSetting());
        }

        [Fact]
        public void SystemThenUser_TakeOverFromGacs_WithoutLocking()
        {
            ConfigManagerOn();
            // No "overridable" answer for the category keeps the setting modifiable.
            string gacs = "{\"Test\": {\"settings\": {\"value\": true}}}";
            Assert.Equal((true, true), Load(TestConfig(), gacs).GetSetting());

            // GACS alone gives true above; a system value 0 then outranks it, and the string
            // "True" in HKCU outranks the system value, so a user bool is also read from a string.
            Write(Registry.LocalMachine, Path, "Value", 0, RegistryValueKind.DWord);
            Assert.Equal((false, true), Load(TestConfig(), gacs).GetSetting());

            Write(Registry.CurrentUser, Path, "Value", "True");
            Assert.Equal((true, true), Load(TestConfig(), gacs).GetSetting());
        }

        [Fact]
        public void BadConfig_IsRefusedAtConstruction()
        {
            var noName = TestConfig();
            noName.SettingName = "";

            // Both calls are expected to throw: the first for the empty SettingName, the second
            // for passing a config whose ValueType is bool to the string factory.
            Assert.Throws<ArgumentException>(() => SettingsHandlerFactory.CreateBooleanHandler(Gacs(), noName));
            Assert.Throws<ArgumentException>(() => SettingsHandlerFactory.CreateStringHandler(Gacs(), TestConfig()));
        }

        [Fact]
        public void LockedSetting_RefusesChanges_AndWritesNothing()
        {
            Write(Registry.LocalMachine, PolicyPath, "Value", 1, RegistryValueKind.DWord);
            var handler = Load(TestConfig());
            int requested = 0, changed = 0;
            handler.SettingChangeRequested += (s, e) => requested++;
            handler.SettingChanged += (s, e) => changed++;

            // The refused set returns false; the request still raises SettingChangeRequested once
            // but never SettingChanged, and no user value is written.
            Assert.False(handler.SetSetting(false));
            handler.RequestSettingChange(false);

            Assert.Equal((1, 0), (requested, changed));
            Assert.Equal((true, false), handler.GetSetting());
            Assert.Null(Read(Registry.CurrentUser, Path, "Value"));
        }

        [Fact]
        public void Writes_GoToTheUserPath_ElseTheSystemPath()
        {
            Assert.True(Load(TestConfig()).SetSetting(true));
            Assert.Equal(1, Read(Registry.CurrentUser, Path, "Value"));
            Assert.Null(Read(Registry.LocalMachine, Path, "Value"));

            var systemOnly = TestConfig();
            // With no user path the write lands in HKLM instead.
            systemOnly.UserRegistryPath = "";
            Assert.True(Load(systemOnly).SetSetting(true));
            Assert.Equal(1, Read(Registry.LocalMachine, Path, "Value"));
        }

        [Fact]
        public void Writes_SetTheGacsOverride_OnlyWithTheFlagOn()
        {
            var gacs = Gacs();
            var handler = SettingsHandlerFactory.CreateBooleanHandler(gacs, TestConfig());
            handler.Initialize();

            handler.SetSetting(true);
            // With the flag off the write sets no GACS override, so the read fails; the GACS
            // client checks overrides before delivered values, so once the flag is on the same
            // write reads back true.
            Assert.False(gacs.GetBoolSetting("Test", "value").IsSuccess);

            ConfigManagerOn();
            handler.SetSetting(true);
            Assert.True(gacs.GetBoolSetting("Test", "value").SettingValue.Value);
        }
    }
}
