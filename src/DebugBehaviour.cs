/*
 * Backs a debug panel that starts deactivated. Its buttons toggle the button list and an on-screen
 * console, delete the save file and restart, fetch definition sheets over HTTP into the
 * definitions store, or throw a test exception. SetLog writes text into the console's TextMeshPro
 * label.
 */
using UnityEngine;
using Application = UnityEngine.Application;

public class DebugBehaviour : ViewBehaviour
{
    public Belvolix.Model.IDebugModel DebugModel;

    public GameObject ToggleButton;
    public GameObject ButtonList;

    public static bool ToggleContourStatic = false;

    public GameObject OnScreenConsole;

    private bool _wasReset = false;

    private void Start()
    {
        gameObject.SetActive(false);
    }

    public void OnToggle()
    {
        ButtonList.SetActive(!ButtonList.activeSelf);
    }

    public void OnReset()
    {
        _wasReset = true;

        // Deletes the save file only if it exists, then restarts the app with false passed to
        // MainApp.Restart.
        if (System.IO.File.Exists(Application.persistentDataPath + "/save_v1.dat"))
        {
            System.IO.File.Delete(Application.persistentDataPath + "/save_v1.dat");
        }

        MainApp.Restart(false);
    }

    public void OnCoins()
    {
    }

    public void OnReloadDefinitions()
    {
        var GoogleAPIURL = "<script-deployment-id>/exec";
        var SpreadsheetID = "<spreadsheet-id>";
        var Password = "<password>";

        var definitions = new[] { Belvolix.Model.Definitions.DEF_GENERAL, Belvolix.Model.Definitions.DEF_LEVELS, Belvolix.Model.Definitions.DEF_STAGES, Belvolix.Model.Definitions.DEF_SHAPES };

        // Sends one GET request per definition sheet. The requests run at the same time and each
        // completion loads its own sheet, so sheets can finish in any order.
        foreach (var definition in definitions)
        {
            var fullURL = $"https://script.google.com/macros/s/{GoogleAPIURL}?ssid={SpreadsheetID}&sheet={definition}&pass={Password}&action=GetData";

            var web = UnityEngine.Networking.UnityWebRequest.Get(fullURL);

            var asyncOp = web.SendWebRequest();

            asyncOp.completed += (asyncOperation) =>
            {
                var webOperation = (UnityEngine.Networking.UnityWebRequestAsyncOperation) asyncOperation;

                // Each callback uses the sheet name captured from its own foreach iteration. It
                // disposes the request only after the response text has been loaded.
                _definitions.LoadFromJSON(definition, webOperation.webRequest.downloadHandler.text);
                webOperation.webRequest.Dispose();
            };
        }
    }

    public void OnUnlockAll()
    {
        OnScreenConsole.SetActive(!OnScreenConsole.activeSelf);
    }

    public void ToggleContour()
    {
        throw new System.Exception("Debug exception");
    }

    /// <summary>
    /// Looks up the first TextMeshProUGUI under the console object on every call.
    /// </summary>
    public void SetLog(string logString)
    {
        OnScreenConsole.GetComponentInChildren<TMPro.TextMeshProUGUI>().text = logString;
    }
}
