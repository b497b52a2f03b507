// Stand-in for CtxUtils.CLI.ICtxErrorCLI, the error out-parameter of the GACS client's writes,
// which no package registry serves. The handlers never read it, so it has no members.
namespace CtxUtils.CLI
{
    public interface ICtxErrorCLI
    {
    }
}
