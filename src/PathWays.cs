/*
 * Holds per-store settings. In Awake it copies the set for the platform chosen in the inspector
 * into read-only properties: share text, rate-us URL, app key, analytics key and API key. Because
 * the values are selected only in Awake, reading a property before Awake runs returns null. A
 * platform value the switch does not cover also leaves them null.
 */
using UnityEngine;

public class PathWays : MonoBehaviour
{
    public string shareText { get; private set; }
    public string rateUsURL { get; private set; }

    public string appKey { get; private set; }
    public string flurryKey { get; private set; }
    public string api_key { get; private set; }

    /// <summary>
    /// Read only in Awake; changing it later does not update the properties.
    /// </summary>
    public Platforms platform;

    string shareText_googlePlay = "\nhttps://goo.gl/7243qb";
    string shareText_amazon = string.Empty;
    string shareText_ios = "\nhttps://goo.gl/vdfdKe";

    string rateUsURL_googlePlay = "https://play.google.com/store/apps/details?id=com.belmeto.coloring.adult";
    string rateUsURL_amazon = "https://www.amazon.com/Coloring-book-2018-with-mandalas/dp/B078YRCKFM/ref=sr_1_1?s=mobile-apps&ie=UTF8&qid=1522837443&sr=1-1&keywords=coloring+book+2018";
    string rateUsURL_ios = "https://itunes.apple.com/app/id1262026106";

    string appKey_googlePlay = "YOUR_APP_KEY_GOOGLEPLAY";
    string appKey_amazon = "YOUR_APP_KEY_AMAZON";
    string appKey_ios = "YOUR_APP_KEY_IOS";

    string flurryKey_googlePlay = "YOUR_FLURRY_KEY_GOOGLEPLAY";
    string flurryKey_amazon = "YOUR_FLURRY_KEY_AMAZON";
    string flurryKey_ios = "YOUR_FLURRY_KEY_IOS";

    /// <summary>
    /// Google Play and Amazon use the same API key value, and only iOS differs.
    /// </summary>
    string api_googlePlay = "API_ANDROID";
    string api_amazon = "API_ANDROID";
    string api_ios = "API_IOS";

    void Awake()
    {
        switch (platform)
        {
            case Platforms.GooglePlay:
                shareText = shareText_googlePlay;
                rateUsURL = rateUsURL_googlePlay;
                appKey = appKey_googlePlay;
                flurryKey = flurryKey_googlePlay;
                api_key = api_googlePlay;
                break;
            case Platforms.IOS:
                shareText = shareText_ios;
                rateUsURL = rateUsURL_ios;
                appKey = appKey_ios;
                flurryKey = flurryKey_ios;
                api_key = api_ios;
                break;
            case Platforms.Amazon:
                shareText = shareText_amazon;
                rateUsURL = rateUsURL_amazon;
                appKey = appKey_amazon;
                flurryKey = flurryKey_amazon;
                api_key = api_amazon;
                break;
        }
    }
}
