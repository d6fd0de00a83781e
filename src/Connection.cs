using System;
using System.Collections.Generic;
using BestHTTP;
using Newtonsoft.Json;

public static class Connection
{
    /// <summary>
    /// Sends the request with the default and the given headers; a successful body is parsed into
    /// T for the callback, anything else calls onFailure.
    /// </summary>
    public static void Call<T>(string token, string url, string body, string query, Dictionary<string, string> headers,
        HTTPMethods method, Action<T> callback, Action onFailure = null, bool showLoadingScreen = true,
        bool useMainResponseCallback = false)
    {
        var request = new HTTPRequest(new Uri(url), method, (req, response) =>
        {
            if (req.State == HTTPRequestStates.Finished && response.IsSuccess)
            {
                callback?.Invoke(JsonConvert.DeserializeObject<T>(response.DataAsText));
                return;
            }

            Log.Error($"{url} failed: {req.State} {response?.StatusCode}");
            onFailure?.Invoke();
        });

        foreach (var header in BaseService.DefaultRequestHeaders)
        {
            request.AddHeader(header.Key, header.Value);
        }

        foreach (var header in headers)
        {
            request.AddHeader(header.Key, header.Value);
        }

        request.Send();
    }
}
