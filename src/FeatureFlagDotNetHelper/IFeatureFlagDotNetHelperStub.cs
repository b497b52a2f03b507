/*
 * Feature-flag lookup that reports its status through a ref argument, plus two integer
 * updater-channel queries.
 */
namespace FeatureFlagDotNetHelper
{
    public interface IFeatureFlagDotNetHelperStub
    {
        bool IsFeatureEnabled(string strFeatureKey, ref FeatureFlagDotNetHelper.FEATURE_FLAG_STATUS FeatureFlagStatus);
        int GetUpdaterChannelingConfig();
        int GetSelectedUpdaterChannelFromLD();
    }
}
