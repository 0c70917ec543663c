/*
 * Forwards Unity warnings, errors, exceptions and asserts to a remote HTTP endpoint as JSON. Start
 * reads the service settings and, only when they are enabled, builds the target URL and subscribes
 * HandleLog to Unity's log callback. Log lets other code push a message down the same path.
 * HandleLog turns the log type into a code and packs player and client details into a dictionary.
 * SendData then posts that dictionary in a coroutine.
 */
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// https://manual.applogs.ru/settings/android-unity.html
/// </summary>
public class ApplogsService : MonoBehaviour
{
    private string Url;
    /// <summary>
    /// When true, SendData writes the server's reply or the request error to the Unity log.
    /// </summary>
    private bool LogResult = false;
    private bool _enabled = false;

    private void Start()
    {
        var settings = MainApp.GameSettingsData.ExternalServicesData.ApplogsSettings;
        _enabled = settings.Enabled;

        if (_enabled)
        {
            // With endpoint E, project P and type T this gives "E/?PROJECT=P&TYPE=T". The values
            // are inserted without escaping.
            Url = string.Format("{0}/?PROJECT={1}&TYPE={2}", settings.UrlEndpoint, settings.Project, settings.Type);
            // Only enabled builds subscribe, so disabled ones never receive engine log callbacks.
            Application.logMessageReceived += HandleLog;
        }
    }    

    public void Log(string logString, string stackTrace, LogType type = LogType.Warning)
    {
        if (!_enabled) return;
        HandleLog(logString, stackTrace, type);
    }

    private void HandleLog(string logString, string stackTrace, LogType type)
    {
        if (!_enabled) return;

        var isSendData = false;

        var code = "info";

        // LogType.Log matches no case, so it keeps "info" and isSendData stays false, and plain
        // Debug.Log messages are dropped.
        switch (type)
        {
            case LogType.Error:
            case LogType.Exception:
            case LogType.Assert:                
                code = "error";
                isSendData = true;                
                break;
            case LogType.Warning:
                code = "warning";
                isSendData = true;
                break;
        }
        
        if (isSendData)
        {            
            var data = new Dictionary<string, object>();
            data.Add("platform", SystemInfo.operatingSystemFamily);
            data.Add("playerId", MainApp.Model.GameModel.Id);
            data.Add("clientVersion", Application.version);
            data.Add("info", logString);
            data.Add("description", stackTrace);
            data.Add("name", "");
            data.Add("code", code);
            data.Add("created", ServerTime.GetTimestamp());

            // Each message that qualifies starts its own coroutine and web request.
            StartCoroutine(SendData(JsonConvert.SerializeObject(data)));
        }
    }
    
    private IEnumerator SendData(string data)
    {
        if (!_enabled)
        {
            yield return null;
        }

        var form = new WWWForm();
        form.AddField("LOG", data);
        
        // The serialized JSON travels in the POST body as the form field LOG.
        var webRequest = UnityWebRequest.Post(Url, form);
        
        yield return webRequest.SendWebRequest();
        
        // Debug.Log raises LogType.Log, which HandleLog does not send, so printing the result
        // starts no further request.
        if (LogResult)
        {
            if (webRequest.isNetworkError || webRequest.isHttpError)
            {
                Debug.Log(webRequest.error);
            }
            else
            {
                Debug.Log(webRequest.downloadHandler.text);
            }
        }

        // Disposing after the result is read frees the request's native resources.
        webRequest.Dispose();
    }
}
