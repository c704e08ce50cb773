/*
 * Holds the ad unit identifiers for each platform and picks the one that matches the running
 * platform.
 */
using Xamarin.Forms;

namespace Encrypt_Files
{
    public static class GlobalVariables
    {
        public static string AdUnitIdTest 
        {
            get
            {
               // Chosen by Device.RuntimePlatform; any platform other than Android or iOS throws
               // InvalidOperationException.
               return (Device.RuntimePlatform) switch
                {
                    "Android" => admobUnitmainAndroid,
                    "iOS" => admobKeyIOS,
                    _ => throw new System.InvalidOperationException("Invalid Platform"),
                };
            }
            
        }

        public static string admobUnitmainAndroid = "YOUR_ANDROID_AD_UNIT_ID";
        public static string admobKeyIOS = "YOUR_IOS_AD_UNIT_ID";
    }
}
