/*
 * Checks how the DPI handler reads its option from the Enable_DPI and DpiAware values and a GACS
 * bool, which source wins, and what SetDPISetting writes to the registry and to GACS. Each test
 * builds its own GACS client and starts from keys the base class clears.
 */
using Microsoft.Win32;
using Xunit;

namespace Obrotro.Settings.Handlers.Tests
{
    /// <summary>
    /// DPI's own loader and writer: two registry values, and a bool in GACS.
    /// </summary>
    public class DPISettingsHandlerTests : RegistryTestBase
    {
        private const string UserPath = @"Software\Obrotro\ICA Client\DPI";

        private static (DPIScalingOption, bool) Load(string gacsJson = "{}")
        {
            var handler = new DPISettingsHandler(Gacs(gacsJson));
            handler.Initialize();
            return handler.GetDPISetting();
        }

        [Fact]
        public void Load_ReadsEnableDpi_ElseDpiAware()
        {
            // DpiAware 2 alone reads as OSResolution; once Enable_DPI is present it decides
            // instead.
            Write(Registry.CurrentUser, UserPath, "DpiAware", 2, RegistryValueKind.DWord);
            Assert.Equal((DPIScalingOption.OSResolution, true), Load());

            Write(Registry.CurrentUser, UserPath, "Enable_DPI", 1, RegistryValueKind.DWord);
            Assert.Equal((DPIScalingOption.Enable, true), Load());
        }

        [Fact]
        public void Load_PolicyBeforeGacsBeforeHkcu()
        {
            ConfigManagerOn();
            Write(Registry.CurrentUser, UserPath, "Enable_DPI", 0, RegistryValueKind.DWord);
            // After C# and JSON unescaping the key reads ICA Client\DPI, the category the GACS
            // client's GetBoolSettingAttribute forms from "ICA Client" and "DPI"; overridable
            // false on the parent category locks the result, and the GACS true beats the HKCU 0.
            string gacs = "{\"ICA Client\\\\DPI\": {\"settings\": {\"enable_DPI\": true}}, \"ICA Client\": {\"overridable\": false}}";
            Assert.Equal((DPIScalingOption.Enable, false), Load(gacs));

            // A machine policy DpiAware 2 then beats the GACS true, and the value stays locked.
            Write(Registry.LocalMachine, @"Software\Policies\Obrotro\ICA Client\DPI", "DpiAware", 2, RegistryValueKind.DWord);
            Assert.Equal((DPIScalingOption.OSResolution, false), Load(gacs));
        }

        [Fact]
        public void SetDPISetting_SwitchesValues_AndOSResolutionRemovesTheGacsOverride()
        {
            ConfigManagerOn();
            var gacs = Gacs();
            var handler = new DPISettingsHandler(gacs);
            handler.Initialize();

            handler.SetDPISetting(DPIScalingOption.Enable);
            Assert.Equal(1, Read(Registry.CurrentUser, UserPath, "Enable_DPI"));
            Assert.True(gacs.GetBoolSettingAttribute("ICA Client", "DPI", "enable_DPI").SettingValue.Value);

            // OSResolution is expected to delete Enable_DPI, write DpiAware 2 and drop the GACS
            // override, so the read below fails.
            handler.SetDPISetting(DPIScalingOption.OSResolution);
            Assert.Null(Read(Registry.CurrentUser, UserPath, "Enable_DPI"));
            Assert.Equal(2, Read(Registry.CurrentUser, UserPath, "DpiAware"));
            Assert.False(gacs.GetBoolSettingAttribute("ICA Client", "DPI", "enable_DPI").IsSuccess);

            Write(Registry.LocalMachine, @"Software\Policies\Obrotro\ICA Client\DPI", "Enable_DPI", 0, RegistryValueKind.DWord);
            handler.Initialize();
            // With a policy Enable_DPI of 0 the change is refused, the option reads as Disable and
            // locked, and DpiAware keeps the 2 written before.
            Assert.False(handler.SetDPISetting(DPIScalingOption.Enable));
            Assert.Equal((DPIScalingOption.Disable, false), handler.GetDPISetting());
            Assert.Equal(2, Read(Registry.CurrentUser, UserPath, "DpiAware"));
        }
    }
}
