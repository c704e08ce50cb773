/*
 * Implements ICrossServices for Android, registered with the Xamarin.Forms DependencyService by
 * the assembly attribute. It reports no notched iPhone, uses the build serial as the device id,
 * checks or requests storage write permission, and returns the external storage root that the
 * shared page builds its folders under.
 */
using System;
using Xamarin.Forms;

[assembly: Dependency(typeof(Encrypt_Files.Droid.CrossServices))]
namespace Encrypt_Files.Droid
{
    public class CrossServices : ICrossServices
    {
        public bool isIphoneXorGreater()
        {
            return false;
        }
        public string getDeviceId()
        {
            return Android.OS.Build.Serial;
        }
        public bool askForPermissions()
        {

            try { 
            if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.M)

            {
                    // Check if we have write permission

                    if (AndroidX.Core.Content.ContextCompat.CheckSelfPermission(Android.App.Application.Context, Android.Manifest.Permission.WriteExternalStorage) == Android.Content.PM.Permission.Granted)
                    {
                        return true;
                    }
                    else {
                        String[] permissions = {
                        Android.Manifest.Permission.WriteExternalStorage,
                        };

                        // Returns false right after asking. The answer reaches
                        // MainActivity.OnRequestPermissionsResult, which matches request code 1
                        // and reloads the file list on a grant.
                        AndroidX.Core.App.ActivityCompat.RequestPermissions(Xamarin.Forms.Forms.Context as Android.App.Activity, permissions, 1);
                        return false;
                }
            
            }
                else
                    return true;

            }
            catch (Exception e)
        {
                

            }
            return false;
        }
        public string getExternalDirectoryPath()
        {
            return Android.OS.Environment.ExternalStorageDirectory.AbsolutePath;
        }
    }
}
