/*
 * The three HTTP verbs the Facebook Unity code can name.
 */
namespace Facebook.Unity
{
    public enum HttpMethod
    {
        GET,
        POST,
        DELETE
    }
}
