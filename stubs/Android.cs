// Stand-in for Android (Mono.Android), AndroidX.Core and Google Play services' ads, which no registry serves here:
// only the members that the app calls, doing on this machine what the device does. Phone.cs plays the screen.
using System;
using System.IO;
using Stubs;

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
        }
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public bool MainLauncher { get; set; }
        public Content.PM.ConfigChanges ConfigurationChanges { get; set; }
    }

    public enum Result { Canceled = 0, Ok = -1 }

    public static class Application
    {
        public static Content.Context Context { get; } = new Content.Context();
    }

    public class Activity : Content.Context
    {
        public bool IsFinishing { get; private set; }
        public Content.Context ApplicationContext => Application.Context;
        protected internal virtual void OnCreate(OS.Bundle savedInstanceState) { }
        protected internal virtual void OnActivityResult(int requestCode, Result resultCode, Content.Intent data) { }
        protected internal virtual void OnPause() { }
        protected internal virtual void OnResume() { }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Content.PM.Permission[] grantResults) { }
        public virtual void OnBackPressed() => Finish();
        public void Finish() => IsFinishing = true;
    }
}

namespace Android.Content
{
    public class Context
    {
        // The device's viewer: what it would show of the file.
        public void StartActivity(Intent intent)
        {
            Phone.Out.WriteLine($"[viewer] {intent.Data} ({intent.Type})");
            if (intent.Type == "text/plain")
                Phone.Out.WriteLine(File.ReadAllText(new System.Uri(intent.Data.ToString()).LocalPath));
        }
    }

    [Flags]
    public enum ActivityFlags { NewDocument = 0x80000, NewTask = 0x10000000 }

    public class Intent
    {
        public const string ActionView = "android.intent.action.VIEW";
        /// <summary>
        /// The action is ignored in this stub, unlike Android, where the intent keeps it.
        /// </summary>
        public Intent(string action) { }
        public Net.Uri Data { get; private set; }
        public string Type { get; private set; }
        public Intent SetDataAndType(Net.Uri data, string type) { Data = data; Type = type; return this; }
        /// <summary>
        /// Flags are dropped in this stub, unlike Android, which stores them on the intent.
        /// </summary>
        public Intent SetFlags(ActivityFlags flags) => this;
        /// <summary>
        /// Gives back the target itself in this stub, unlike Android, which wraps it in a new
        /// chooser intent.
        /// </summary>
        public static Intent CreateChooser(Intent target, string title) => target;
    }
}

namespace Android.Content.PM
{
    public enum Permission { Denied = -1, Granted = 0 }

    [Flags]
    public enum ConfigChanges { Orientation = 0x80, ScreenSize = 0x400 }
}

namespace Android.Net
{
    public class Uri
    {
        readonly string uri;
        Uri(string uri) { this.uri = uri; }
        public static Uri Parse(string uriString) => new Uri(uriString);
        public static Uri FromFile(Java.IO.File file) => new Uri("file://" + file.AbsolutePath);
        public override string ToString() => uri;
    }
}

namespace Android.OS
{
    public class Bundle { }

    public enum BuildVersionCodes { M = 23, N = 24, Q = 29 }

    public static class Build
    {
        // A device serial after the machine's name: the app takes it as the user id, of six characters or more.
        public static string Serial => System.Environment.GetEnvironmentVariable("ANDROID_SERIAL") ?? "phone-" + System.Environment.MachineName;

        public static class VERSION
        {
            /// <summary>
            /// Always Q in this stub, unlike a device, which reports its own API level.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Q;
        }
    }

    public static class Environment
    {
        public static Java.IO.File ExternalStorageDirectory => new Java.IO.File(Phone.Folder("EXTERNAL_STORAGE", "sdcard"));
    }

    public static class StrictMode
    {
        /// <summary>
        /// Does nothing in this stub, unlike Android, which installs the policy for the process.
        /// </summary>
        public static void SetVmPolicy(VmPolicy policy) { }

        public sealed class VmPolicy
        {
            public sealed class Builder
            {
                public VmPolicy Build() => new VmPolicy();
            }
        }
    }
}

namespace Java.IO
{
    public class File
    {
        public File(string path) { AbsolutePath = Path.GetFullPath(path); }
        public string AbsolutePath { get; }
        /// <summary>
        /// Changes nothing and reports true in this stub, unlike Java, which sets the permission
        /// and can return false.
        /// </summary>
        public bool SetReadable(bool readable) => true;
    }
}

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        public static Android.Content.PM.Permission CheckSelfPermission(Android.Content.Context context, string permission) =>
            System.IO.File.Exists(Path.Combine(Phone.Data("permissions"), permission)) ? Android.Content.PM.Permission.Granted : Android.Content.PM.Permission.Denied;
    }
}

namespace AndroidX.Core.App
{
    public static class ActivityCompat
    {
        public static void RequestPermissions(Android.App.Activity activity, string[] permissions, int requestCode) =>
            Phone.RequestPermissions(activity, permissions, requestCode);
    }
}

// The ad service serves nothing here: the banner shows its unit id.
namespace Android.Gms.Ads
{
    public static class MobileAds
    {
        public static void Initialize(Android.Content.Context context, string applicationCode) { }
    }

    public sealed class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
    }

    public sealed class AdRequest
    {
        public sealed class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class AdView
    {
        public AdView(Android.Content.Context context) { }
        public AdSize AdSize { get; set; }
        public string AdUnitId { get; set; }
        public void LoadAd(AdRequest request) { }
        public override string ToString() => AdUnitId;
    }
}
