/*
 * Supplies the Android native view for the shared ad control. The assembly attribute maps that
 * control to this renderer. On first attachment the renderer builds a standard banner ad view with
 * the Android ad unit id, starts loading an ad and installs the view as the native control.
 */
using Encrypt_Files;
using System;
using Android.Gms.Ads;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Encrypt_Files.Controls.AdControlView), typeof(Android.CustomRenders.CustomBannerRenderer))]
namespace Android.CustomRenders
{
    class CustomBannerRenderer : ViewRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.View> e)
        {
            base.OnElementChanged(e);
            // A null old element means this is the first attachment, so the ad view is built once
            // per renderer rather than again on each element change.
            if (e.OldElement == null)
            {
                try
                {
                    AdView adView = new AdView(this.Context);
                    adView.AdSize = AdSize.Banner;
                    adView.AdUnitId = GlobalVariables.admobUnitmainAndroid;
                    var requestbuilder = new AdRequest.Builder();
                    adView.LoadAd(requestbuilder.Build());
                    SetNativeControl(adView);
                }
                catch(Exception ex)
                {

                }
            }
        }
    }
}
