/*
 * Defines an about view that gets machine, authorization and usage text in one call.
 */
namespace TelsaDex.ViewInterface
{
    public interface IAboutView : IView
    {
        void SetInfo(string machineId, string authState, string usageInfo);
    }
}
