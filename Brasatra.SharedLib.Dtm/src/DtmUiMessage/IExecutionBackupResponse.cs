/*
 * Contract for a backup result with a message and a ready flag.
 */
namespace Brasatra.SharedLib.Dtm.DtmUiMessage
{
    public interface IExecutionBackupResponse
    {
        string Message { get; set; }
        bool IsReady { get; set; }
    }
}
