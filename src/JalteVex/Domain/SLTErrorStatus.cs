/*
 * Error details, pairing a message text with a status code.
 */
namespace JalteVex.Domain
{
    public class SLTErrorStatus
    {
        public SLTErrorStatus()
        {

        }

        public string Message { get; set; }

        public SLTErrorStatusCode Code { get; set; }
    }
}
