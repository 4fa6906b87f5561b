/*
 * HTTP method of a WebRequest: GET sends the request's parameters in the query string, POST sends
 * the request as a JSON body.
 */
public enum HttpRequestMethod
{
    GET,
    POST
}
