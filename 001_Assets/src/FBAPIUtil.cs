/*
 * Wraps Facebook Graph API requests for the current user's friends, invitable friends, and another
 * user's basic info or profile picture. Each request is sent as a GET through FB.API, and the raw
 * result goes to the caller's callback together with a success flag from IsValidResult.
 * IsValidResult is the shared check that logs and rejects null, errored, cancelled or empty
 * responses. Helpers also build picture query paths, read a picture URL out of a deserialized user
 * dictionary, and download an image as a Texture2D inside a coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Facebook.Unity;

public static class FBAPIUtil
{
    public static void GetFriends(Action<bool, IGraphResult> callback)
    {
        // Asks for each friend's id, first name and a 140 by 140 picture; the callback gets the
        // result even when success is false, so callers must check the flag before reading data.
        string query = "/me/friends?fields=id,first_name,picture.width(140).height(140)";

        FB.API(query, HttpMethod.GET, (IGraphResult result) =>
        {
            var success = IsValidResult(result);
            callback(success, result);
        });
    }

    public static void GetInvitableFriends(Action<bool, IGraphResult> callback) {
        string query = "/me/invitable_friends?fields=id,first_name,picture.width(140).height(140)";

        FB.API(query, HttpMethod.GET, (IGraphResult result) =>
        {
            var success = IsValidResult(result);
            callback(success, result);
        });
    }

    public static void GetInfoForFacebookId(string facebookId, Action<bool, IGraphResult> callback)
    {
        // The id goes straight into the path, so "123" yields "/123?fields=id,first_name,...".
        var query = string.Format("/{0}?fields=id,first_name,picture.width(140).height(140)", facebookId);

        FB.API(query, HttpMethod.GET, (IGraphResult result) =>
        {
            var success = IsValidResult(result);

            callback(success, result);
        });
    }

    public static void GetProfilePictureForFacebookId(string facebookId, Action<bool, IGraphResult> callback)
    {
        // Builds "/{id}/picture?g&width=256&height=256" for a fixed 256 by 256 picture.
        var query = GetPictureQuery(facebookId, 256, 256);

        FB.API(query, HttpMethod.GET, (IGraphResult result) =>
        {
            var success = IsValidResult(result);

            callback(success, result);
        });
    }

    /// <summary>
    /// Checks in a fixed order: null, then a non-empty Error, then Cancelled, then a non-empty
    /// RawResult; only the last case returns true, and each false case writes to the error log.
    /// </summary>
    public static bool IsValidResult(IResult result)
    {
        if (result == null)
        {
            Debug.LogError("Null Response\n");
            return false;
        }
        else if (!String.IsNullOrEmpty(result.Error))
        {
            Debug.LogError("Error Response:\n" + result.Error);
            Debug.LogError(result.RawResult);
            return false;
        }
        else if (result.Cancelled)
        {
            Debug.LogError("Cancelled Response:\n" + result.RawResult);
            return false;
        }
        else if (!String.IsNullOrEmpty(result.RawResult))
        {
            return true;
        }
        else
        {
            Debug.LogError("Empty Response\n");
            return false;
        }
    }

    /// <summary>
    /// Runs as a coroutine: yielding the WWW waits for the download, and the callback is called
    /// only on success, so on an error the caller is never called back.
    /// </summary>
    public static IEnumerator LoadImgEnumerator(string imgURL, System.Action<Texture2D> callback)
    {
        WWW www = new WWW(imgURL);
        yield return www;

        if (www.error != null)
        {
            Debug.LogError(www.error);
            www.Dispose();
            yield break;
        }

        Texture2D texture = www.texture;
        www.Dispose();
        callback(texture);
    }

    public static string DeserializePictureURL(object userObject)
    {
        var dict = userObject as Dictionary<string, object>;

        object pict_object;
        // Expects the nesting picture, then data, then url; returns null when there is no picture
        // key.
        if (dict.TryGetValue("picture", out pict_object))
        {
            var pict_data_object = (Dictionary<string, object>)((Dictionary<string, object>)pict_object)["data"];
            return (string)pict_data_object["url"];
        }

        return null;
    }

    public static string GetPictureQuery(string facebookID, int? width = null, int? height = null)
    {
        string query = string.Format("/{0}/picture", facebookID);

        // Each size is appended only when given, so with neither the bare "/{id}/picture" path is
        // returned.
        string additionalParams = width == null ? string.Empty : "&width=" + width.ToString();
        additionalParams += height == null ? string.Empty : "&height=" + height.ToString();
        if (additionalParams != string.Empty)            
            query += "?g" + additionalParams;
        
        return query;
    }
}
