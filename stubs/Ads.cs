// Stand-in for the ad service, which is not on these machines: it shows no ad, and only writes each
// call to the console.
using UnityEngine;

public static class AdCalling
{
    public static void showAd(string placement)
    {
        Debug.Log("Ad: show " + placement);
    }
}

public class AdCallingHelper
{
    public static AdCallingHelper AdCallingHelper_ins = new AdCallingHelper();
    public void HideBigBanner()
    {
        Debug.Log("Ad: hide big banner");
    }
}
