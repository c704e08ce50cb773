// Stand-ins for the plug-ins that no registry serves here (Plugin.CurrentActivity, Plugin.Permissions,
// Plugin.SecureStorage, Plugin.FilePicker, Plugin.InAppBilling): only the members that the app calls.
using System;
using System.IO;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Stubs;

namespace Plugin.CurrentActivity
{
    public static class CrossCurrentActivity
    {
        public static CurrentActivityImplementation Current { get; } = new CurrentActivityImplementation();
    }

    public sealed class CurrentActivityImplementation
    {
        public Activity Activity { get; set; }
        /// <summary>
        /// Only stores the activity, unlike the plug-in, which also follows later activities
        /// through lifecycle callbacks.
        /// </summary>
        public void Init(Activity activity, Bundle bundle) => Activity = activity;
    }
}

namespace Plugin.Permissions
{
    public sealed class PermissionsImplementation
    {
        public static PermissionsImplementation Current { get; } = new PermissionsImplementation();
        /// <summary>
        /// Does nothing in this stub, unlike Plugin.Permissions, which completes its pending
        /// permission requests with these results.
        /// </summary>
        public void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults) { }
    }
}

namespace Plugin.SecureStorage
{
    public static class CrossSecureStorage
    {
        public static SecureStorageImplementation Current { get; } = new SecureStorageImplementation();
    }

    // Kept in the app's private data, a file a key.
    public sealed class SecureStorageImplementation
    {
        static string PathOf(string key) => Path.Combine(Phone.Data("secure_storage"), key);
        public bool HasKey(string key) => File.Exists(PathOf(key));
        public string GetValue(string key, string defaultValue = null) => HasKey(key) ? File.ReadAllText(PathOf(key)) : defaultValue;
        public bool SetValue(string key, string value) { File.WriteAllText(PathOf(key), value); return true; }
        public bool DeleteKey(string key) { File.Delete(PathOf(key)); return true; }
    }
}

namespace Plugin.FilePicker
{
    public static class CrossFilePicker
    {
        public static FilePickerImplementation Current { get; } = new FilePickerImplementation();
    }

    public sealed class FilePickerImplementation
    {
        // The device's picker: the path typed on the next line; an empty line cancels.
        public Task<Abstractions.FileData> PickFile()
        {
            string path = Phone.Ask("[file picker] path of the file (empty cancels):");
            if (string.IsNullOrEmpty(path))
                return Task.FromResult<Abstractions.FileData>(null);
            return Task.FromResult(new Abstractions.FileData(path, Path.GetFileName(path), File.ReadAllBytes(path)));
        }
    }
}

namespace Plugin.FilePicker.Abstractions
{
    public class FileData : IDisposable
    {
        public FileData(string filePath, string fileName, byte[] dataArray) { FilePath = filePath; FileName = fileName; DataArray = dataArray; }
        public string FilePath { get; }
        public string FileName { get; }
        public byte[] DataArray { get; }
        public void Dispose() { }
    }
}

namespace Plugin.InAppBilling
{
    public enum ItemType { InAppPurchase, Subscription }

    public enum PurchaseState { Purchased, Canceled }

    public class InAppBillingPurchase
    {
        public string Id { get; set; }
        public string PurchaseToken { get; set; }
        public PurchaseState State { get; set; }
    }

    public class InAppBillingPurchaseException : Exception
    {
        public InAppBillingPurchaseException(string message) : base(message) { }
    }

    public static class CrossInAppBilling
    {
        public static InAppBillingImplementation Current { get; } = new InAppBillingImplementation();
    }

    // The store: nothing is paid here. Only a test's own call sets a purchase.
    public sealed class InAppBillingImplementation
    {
        public InAppBillingPurchase Purchase { get; set; }
        /// <summary>
        /// Always reports a connection in this stub, unlike the store, which can fail to connect.
        /// </summary>
        public Task<bool> ConnectAsync() => Task.FromResult(true);
        public Task DisconnectAsync() => Task.CompletedTask;

        public Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, string payload) =>
            Purchase != null ? Task.FromResult(Purchase) : Task.FromException<InAppBillingPurchase>(new InAppBillingPurchaseException("The purchase was not paid."));
    }
}
