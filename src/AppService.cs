/*
 * Requests the server's current app version. It builds the endpoint URL from ServerConfig,
 * attaches the version token as an API-key header, and hands the typed AppVersionResponse to the
 * caller through Connection.Call.
 */
using System;
using System.Collections.Generic;
using BestHTTP;
using Data.Responses;
using SyneLix;
using UnityEngine;
using Zenject;

public class AppService : BaseService
{
    [Inject]
    private ServerConfig _config;

    public void GetServerVersion(Action<AppVersionResponse> handler = null, Action onFailure = null)
    {
        var url = _config.ApiUrl + "/core/app_version/";
        // Stage uses the server root with a different path segment instead of ApiUrl.
        if (_config.ApiType == ServerConfig.Type.Stage)
        {
            url = _config.ServerUrl + "/api_core/app_version/";
        }
        Log.Info(url);

        var auth = new Dictionary<string, string>();
        auth.Add("x-api-key", _config.VersionToken);
        
        // The wrapper lambda tolerates a null handler; onFailure is passed through unchanged, and
        // showLoadingScreen is passed as false.
        Connection.Call(null, url, null, null, auth, HTTPMethods.Get, (AppVersionResponse response) =>
        {
            handler?.Invoke(response);
        }, onFailure, showLoadingScreen: false, useMainResponseCallback: true);
    }
}
