/*
 * Hosts the Xamarin.Forms app on Android and connects platform lifecycle events to the shared
 * page's static state. OnCreate initializes Essentials, Forms, Mobile Ads and the current-activity
 * plugin before LoadApplication, so the pages App creates can use them. Permission results are
 * passed to both permission plugins. For request code 1, a grant reloads the encrypted file list
 * and a denial returns to login. Pausing starts InactivityHandler and resuming stops it, showing
 * the login page if MainPageobj.sessionRemovedbyInactivity was set in the meantime.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Ads;
using Android.OS;
using Plugin.CurrentActivity;
using Plugin.Permissions;
using Plugin.SecureStorage;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
namespace Encrypt_Files.Droid
{
    [Activity(Label = "Protected Folder", Icon = "@drawable/icon", MainLauncher = true, ConfigurationChanges = (global::Android.Content.PM.ConfigChanges.ScreenSize | global::Android.Content.PM.ConfigChanges.Orientation))]
    public class MainActivity : FormsApplicationActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            Xamarin.Essentials.Platform.Init(this, bundle);
            global::Xamarin.Forms.Forms.Init(this, bundle);
            MobileAds.Initialize(ApplicationContext, "YOUR_ADMOB_APP_ID");

            CrossCurrentActivity.Current.Activity = this;
            CrossCurrentActivity.Current.Init(this, bundle);
            LoadApplication(new App());
        }
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
        }

        public override async void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            Plugin.Permissions.PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            try
            {
                // Runtime permissions exist only from Android M, so older versions skip the
                // app-specific handling.
                if (Android.OS.Build.VERSION.SdkInt < Android.OS.BuildVersionCodes.M)
                {
                    return;
                }

                if (requestCode == 1)
                {
                    // Code 1 is the storage request from CrossServices.askForPermissions. Only the
                    // first result is read because a single permission was asked for. An empty
                    // array throws, and the catch swallows it.
                    Android.Content.PM.Permission permission = grantResults[0];
                    if (permission == Android.Content.PM.Permission.Granted)
                    {
                        MainPageobj.mainPageObj.fillEncriptedFiles();

                    }
                    else
                    {
                        await MainPageobj.showLoginPage();
                    }
                }
            }
            catch (Exception e)
            {

            }
        }
        protected override void OnPause()
        {
            base.OnPause();
            InactivityHandler.Start();
        }
        protected override void OnResume()
        {
            base.OnResume();
            InactivityHandler.Stop();
            if (MainPageobj.sessionRemovedbyInactivity)
            {
                MainPageobj.showLoginPage();
                // The flag is cleared so that later resumes do not show the login page again.
                MainPageobj.sessionRemovedbyInactivity = false;
            }

        }

        public override void OnBackPressed()
        {
            try
            {
                var navPage = MainPageobj.mainPageObj;

                if (navPage.Navigation != null)
                {
                    var modelPages = navPage.Navigation.ModalStack;

                    // When the top modal page's type name is "login", back closes the activity.
                    // Execution still continues with the checks below.
                    if (modelPages.Count > 0 && modelPages[modelPages.Count - 1].GetType().Name == "login")
                    {
                        this.Finish();
                    }
                }
            }
            catch (Exception e) { }
            // Without a "login" entry in secure storage, the back press is swallowed: neither the
            // login page nor the base handling runs. Otherwise the login page is pushed before the
            // default back handling.
            if (!CrossSecureStorage.Current.HasKey("login"))
                return;
            MainPageobj.showLoginPage();
            base.OnBackPressed();
        }
    }
}
