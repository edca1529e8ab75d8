/*
 * Contract for a view model that refreshes itself from a SIL test status response.
 */
namespace Brasatra.SharedLib.Dtm.DtmUiMessage
{
    public interface ISilViewModel
    {
        void UpdateSilTestViewModel(IUpdateSilTestStatusResponse response);
    }
}
