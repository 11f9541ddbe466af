/*
 * Lists the HTTP methods an API call can use; only POST is defined.
 */
namespace JalteVex.ApiCall
{
    public enum ApiCallMethod
    {
        Post
    }
}
