// Stand-in for the AdMob ads plugin: a plain stand-in of the ad network that prints what it would
// show. The interstitial is ready after a request and is shown once.

public enum AdMobBanner { Phone_320x50, Tablet_300x250, Tablet_468x60, Tablet_728x90, SmartBanner }

public enum AdMobLocation { TopLeft, TopCenter, TopRight, Centered, BottomLeft, BottomCenter, BottomRight }

public static class AdMob
{
    private static bool interstitialReady;

    public static bool bannerShown { get; private set; }

    public static void setTestDevices(string[] testDevices)
    {
        UnityEngine.Debug.Log("AdMob: test devices " + string.Join(", ", testDevices ?? new string[0]));
    }

    public static void createBanner(string iosAdUnitId, string androidAdUnitId, AdMobBanner type, AdMobLocation location)
    {
        bannerShown = true;
        UnityEngine.Debug.Log("AdMob: banner " + type + " at " + location);
    }

    public static void destroyBanner()
    {
        bannerShown = false;
        UnityEngine.Debug.Log("AdMob: banner removed");
    }

    public static void requestInterstital(string iosAdUnitId, string androidAdUnitId)
    {
        interstitialReady = true;
        UnityEngine.Debug.Log("AdMob: interstitial requested");
    }

    public static bool isInterstitalReady() { return interstitialReady; }

    public static void displayInterstital()
    {
        if (!interstitialReady) return;
        interstitialReady = false;
        UnityEngine.Debug.Log("AdMob: interstitial shown");
    }

    internal static void Reset()
    {
        interstitialReady = false;
        bannerShown = false;
    }
}
