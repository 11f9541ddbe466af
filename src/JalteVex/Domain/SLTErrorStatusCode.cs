/*
 * Error status codes for the API; only Unknown is defined.
 */
namespace JalteVex.Domain
{
    public enum SLTErrorStatusCode
    {
        Unknown
    }
}
