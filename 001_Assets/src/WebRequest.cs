/*
 * One call to the game's server, sent at construction and answered asynchronously; callers poll
 * IsDone each frame and then read GetResponse. The server's base address comes from the
 * environment variable GAME_SERVER_URL, and the path is appended to it. GET sends the request's
 * GetUrlParameterString as the query, POST its JSON (BaseRequest.GetDataString) as the body. The
 * player's login token is filled in when the request carries none. The server answers a
 * RawResponse: its error (with error_description) becomes the response's Error, otherwise its
 * content and message are handed on.
 * Errors made here: "no_network" (no address set, server not reachable, timeout), "aborted"
 * (Abort was called), "invalid_response" (the answer is not a RawResponse) and "http_error"
 * (a failure status without an error in the body).
 * useCache has no effect: every request is sent to the server.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Pribelor.Event.WebRequest.Response;
using UnityEngine;

public class WebRequest<T> where T : class
{
    public const string ServerUrlVariable = "GAME_SERVER_URL";
    public const string ErrorNoNetwork = "no_network";
    public const string ErrorAborted = "aborted";
    public const string ErrorInvalidResponse = "invalid_response";
    public const string ErrorHttp = "http_error";

    private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

    private readonly CancellationTokenSource cancellation = new CancellationTokenSource();

    // Written by the sending task before isDone is set, read on the main thread after.
    private volatile bool isDone;
    private volatile bool isAborted;
    private long responseCode;
    private string responseText;
    private string failure;
    private string failureDescription;

    private WebResponse<T> response;

    public WebRequest(string path, HttpRequestMethod method, BaseRequest data, bool useCache = false)
    {
        string baseUrl = Environment.GetEnvironmentVariable(ServerUrlVariable);
        if (string.IsNullOrEmpty(baseUrl))
        {
            Fail(ErrorNoNetwork, ServerUrlVariable + " is not set");
            return;
        }

        BaseRequest request = data != null ? data : new BaseRequest();
        if (string.IsNullOrEmpty(request.LoginToken))
        {
            PlayerData playerData = GameController.PlayerData;
            if (playerData != null && !string.IsNullOrEmpty(playerData.LoginToken))
            {
                request.LoginToken = playerData.LoginToken;
            }
        }

        string url = baseUrl.TrimEnd('/') + "/" + (path ?? string.Empty).TrimStart('/');
        HttpRequestMessage message;
        if (method == HttpRequestMethod.GET)
        {
            message = new HttpRequestMessage(HttpMethod.Get, url + request.GetUrlParameterString(method));
        }
        else
        {
            message = new HttpRequestMessage(HttpMethod.Post, url);
            message.Content = new StringContent(BaseRequest.GetDataString(method, request), Encoding.UTF8, "application/json");
        }

        Task.Run(() => SendAsync(message));
    }

    public bool IsDone()
    {
        return isDone;
    }

    /// <summary>
    /// Null until IsDone; then the same response on every call.
    /// </summary>
    public WebResponse<T> GetResponse()
    {
        if (!isDone)
        {
            return null;
        }
        if (response == null)
        {
            response = CreateResponse();
        }
        return response;
    }

    public void Abort()
    {
        if (isDone)
        {
            return;
        }
        isAborted = true;
        cancellation.Cancel();
    }

    private async Task SendAsync(HttpRequestMessage message)
    {
        try
        {
            using (HttpResponseMessage reply = await client.SendAsync(message, cancellation.Token).ConfigureAwait(false))
            {
                responseCode = (long)reply.StatusCode;
                responseText = await reply.Content.ReadAsStringAsync(cancellation.Token).ConfigureAwait(false);
            }
        }
        catch (OperationCanceledException e)
        {
            if (isAborted)
            {
                failure = ErrorAborted;
                failureDescription = "The request was aborted";
            }
            else
            {
                failure = ErrorNoNetwork;
                failureDescription = "The server did not answer in time: " + e.Message;
            }
        }
        catch (Exception e)
        {
            failure = ErrorNoNetwork;
            failureDescription = e.Message;
        }
        finally
        {
            message.Dispose();
            isDone = true;
        }
    }

    private void Fail(string error, string description)
    {
        failure = error;
        failureDescription = description;
        isDone = true;
    }

    private WebResponse<T> CreateResponse()
    {
        if (failure != null)
        {
            return new WebResponse<T>(responseCode, failure, failureDescription);
        }

        RawResponse<T> raw = null;
        try
        {
            raw = JsonUtility.FromJson<RawResponse<T>>(responseText);
        }
        catch (Exception e)
        {
            Debug.LogWarning("WebRequest: unable to read the server's answer: " + e.Message);
        }

        if (raw == null)
        {
            return new WebResponse<T>(responseCode, ErrorInvalidResponse, "HTTP " + responseCode);
        }
        if (!string.IsNullOrEmpty(raw.error))
        {
            return new WebResponse<T>(responseCode, raw.error, raw.error_description);
        }
        if (responseCode < 200 || responseCode >= 300)
        {
            return new WebResponse<T>(responseCode, ErrorHttp, "HTTP " + responseCode);
        }
        return new WebResponse<T>(responseCode, raw.content, raw.message);
    }
}
