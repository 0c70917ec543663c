/*
 * Keeps one persistent object that carries the external-service components and exposes them
 * through static properties. Start makes the first copy the singleton, caches its AdMobService and
 * keeps it across scene loads. Any later copy destroys itself. The properties read instance, so
 * they need the first copy's Start to have run.
 */
using UnityEngine;

public class ExternalServices : MonoBehaviour
{
    public static ExternalServices instance;
    AdMobService _adMobService;

    void Start()
    {
        if (instance == null)
        {
            instance = this;
            _adMobService = instance.GetComponent<AdMobService>();
            DontDestroyOnLoad(gameObject);
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }        
    }

    public static FacebookService Facebook
    {
        get
        {
            return instance.GetComponent<FacebookService>();
        }
    }

    public static AdMobService AdMob
    {
        get
        {
            // Returns the reference cached in Start, while the other properties look up their
            // component on each call.
            return instance._adMobService;               
        }
    }

    public static AppsFlyerService Appsflyer
    {
        get
        {
            return instance.GetComponent<AppsFlyerService>();
        }
    }

    public static ApplogsService Applogs
    {
        get
        {
            return instance.GetComponent<ApplogsService>();
        }
    }
}
