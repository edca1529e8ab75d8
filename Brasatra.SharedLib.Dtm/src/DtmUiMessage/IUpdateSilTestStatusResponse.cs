namespace Brasatra.SharedLib.Dtm.DtmUiMessage
{
    /// <summary>
    /// Marks a response that carries a SIL test status update for an ISilViewModel.
    /// </summary>
    public interface IUpdateSilTestStatusResponse
    {
    }
}
