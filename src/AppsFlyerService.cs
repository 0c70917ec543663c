/*
 * Holds an install identifier, a conversion data string, and a readiness flag.
 */
using UnityEngine;

public class AppsFlyerService : MonoBehaviour
{
    public string AppsFlyerId;
    public string ConversionData;

    public bool ConversionDataReady;
}
