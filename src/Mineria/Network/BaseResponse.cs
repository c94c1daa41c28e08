namespace Mineria.Network
{
    /// <summary>
    /// The payload of a reply; Error is set when the server refused the command.
    /// </summary>
    public class BaseResponse
    {
        public ResponseError Error;

        public static bool SUCCESS(BaseResponse response)
        {
            return response != null && response.Error == null;
        }
    }
}
