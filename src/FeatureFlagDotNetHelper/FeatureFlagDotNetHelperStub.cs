/*
 * Forwards each interface call to the object returned by
 * FeatureFlagDotNetHelper.GetFeatureFlagHelper(), calling that accessor anew every time and
 * holding no state of its own.
 */
namespace FeatureFlagDotNetHelper
{
    /// <summary>
    /// Implementation of IFeatureFlagDotNetHelperStub.
    /// Provides a wrapper around the native FeatureFlagDotNetHelper.
    /// </summary>
    public class FeatureFlagDotNetHelperStub : IFeatureFlagDotNetHelperStub
    {
        /// <summary>
        /// Because the status is passed by ref, any value the helper assigns to it reaches the
        /// caller's variable along with the returned flag.
        /// </summary>
        public bool IsFeatureEnabled(string strFeatureKey, ref FeatureFlagDotNetHelper.FEATURE_FLAG_STATUS FeatureFlagStatus) {
            return FeatureFlagDotNetHelper.GetFeatureFlagHelper().isFeatureEnabled(strFeatureKey, ref FeatureFlagStatus);
        }
        public int GetUpdaterChannelingConfig() {
            // Always passes false to the helper, as does the method below; callers cannot choose
            // the other value.
            return FeatureFlagDotNetHelper.GetFeatureFlagHelper().GetUpdaterChannelingConfig(false);
        }

        public int GetSelectedUpdaterChannelFromLD() {
            return FeatureFlagDotNetHelper.GetFeatureFlagHelper().GetSelectedUpdaterChannelFromLD(false);
        }
    }
}
