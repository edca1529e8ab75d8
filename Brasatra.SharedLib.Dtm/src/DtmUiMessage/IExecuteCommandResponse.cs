/*
 * Contract for a command result with a command number, an optional code and raw response bytes.
 */
namespace Brasatra.SharedLib.Dtm.DtmUiMessage
{
    public interface IExecuteCommandResponse
    {
        int Cmd { get; set; }
        int? Code { get; set; }
        byte[] ResposneBuffer { get; set; }
    }
}
