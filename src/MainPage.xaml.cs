/*
 * Manages the app's encrypted files. Files picked by the user are AES-encrypted into an
 * Encrypt_Your_Files folder under external storage and listed in listView. To open one, it is
 * decrypted into the folder's Temp subfolder and handed to a viewer. The key and IV are generated
 * once and kept Base64-encoded in secure storage under "key" and "ivkey"; DecryptFile trims them
 * exactly as EncryptFile does, so the two must change together. A "login" entry in secure storage
 * marks a session, and without it the login page is pushed modally. The static mainPageObj lets
 * MainActivity reach the live page, and fillEncriptedFiles is the refresh point after
 * construction, uploads and permission grants.
 */
using Plugin.FilePicker;
using Plugin.FilePicker.Abstractions;
using Plugin.InAppBilling;
using Plugin.SecureStorage;
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Encrypt_Files
{
    public partial class MainPageobj : ContentPage
    {
        /// <summary>
        /// Both constructors set this to the newest instance. MainActivity and showLoginPage
        /// navigate through it, so a page must have been constructed before they run.
        /// </summary>
        public static MainPageobj mainPageObj;
        /// <summary>
        /// Read and reset by MainActivity.OnResume; when it is true on resume, the login page is
        /// shown once.
        /// </summary>
        public static bool sessionRemovedbyInactivity = false;
        /// <summary>
        /// Static so that setNotch can run without an instance. It holds the txtNewLine label of
        /// the most recently constructed page.
        /// </summary>
        private static Label newlineLabel;
        /// <summary>
        /// Takes the storage permission result from the caller. With a session, false shows an
        /// alert and sends the user back to login instead of listing files.
        /// </summary>
        public MainPageobj(bool permissionsGranted)
        {
            InitializeComponent();
            newlineLabel = this.FindByName<Label>("txtNewLine");
            mainPageObj = this;
            if (checkSession())
            {
                if (permissionsGranted)
                {
                    fillEncriptedFiles();
                }
                else
                {
                    showAlert("Error", "Please, Grant write permissions in Setting to this application and restart it.");
                    showLoginPage();
                }

            }
        }

        /// <summary>
        /// A session exists only while secure storage holds a "login" key. If it is missing, the
        /// login page is pushed modally and the false return stops the caller from loading files.
        /// </summary>
        public bool checkSession()
        {
            bool session = CrossSecureStorage.Current.HasKey("login");
            if (!session)
            {
                showLoginPage();
            }
            return session;

        }

        /// <summary>
        /// Creates a fresh login page, stores it in login.loginPageObj and calls
        /// login.clearSession, then pushes the page modally over mainPageObj, which must already be
        /// set.
        /// </summary>
        public static async Task showLoginPage()
        {
            login.loginPageObj = new login();
            login.clearSession();
            await mainPageObj.Navigation.PushModalAsync(login.loginPageObj);
        }

        /// <summary>
        /// Deletes only the files directly inside the given folder under external storage; for
        /// example, "Encrypt_Your_Files/Temp/" becomes &lt;root&gt;/Encrypt_Your_Files/Temp/.
        /// Subfolders and the folder itself stay. A file that fails to delete is skipped and the
        /// rest continue.
        /// </summary>
        public static void deleteTempFiles(string path) {

            string externalDir = DependencyService.Get<ICrossServices>().getExternalDirectoryPath();
            externalDir = Path.Combine(externalDir, path);
            try { 
            if (Directory.Exists(externalDir))
            {
                string[] files = Directory.GetFiles(externalDir);
                foreach(string file in files)
                {
                    if (File.Exists(file))
                    {
                        try { 
                        File.Delete(file);
                            }
                        catch (Exception e)
                        {
                        }

                    }
                }

                }
            }
            catch (Exception e)
            {
            }

        }

        public void showAds()
        {
        }
        public MainPageobj()
        {
            InitializeComponent();
            // This must be set before checkSession, whose showLoginPage call navigates through
            // mainPageObj.
            mainPageObj = this;
            newlineLabel = this.FindByName<Label>("txtNewLine");
            if (checkSession())
            {
                fillEncriptedFiles();
            }
            mainPageObj = this;
            showAds();
        }

        public static void setNotch() {
            newlineLabel.Text = "\n";
        }
        public void fillEncriptedFiles()
        {
            // iOS tablets get an extra blank line through setNotch. Other platforms set the title
            // text and empty the spacer label.
            if (Device.RuntimePlatform == Device.iOS)
            {
                if (Device.Idiom == TargetIdiom.Tablet)
                {
                    setNotch();
                }

            }
            else { 
             this.FindByName<Label>("txtTitle").Text = "Encrypted Files Manager";
                this.FindByName<Label>("txtNewLine").Text = "";

            }
            // On Android M and later without the grant, askForPermissions starts a request and
            // returns false. The list is filled again from MainActivity once request code 1 is
            // granted.
            if (!DependencyService.Get<ICrossServices>().askForPermissions()) {
                showAlert("Error", "Please, Grant write permissions in Setting to this application.");
                return;
            }
            // Decrypted copies left from earlier viewing are cleared on every refresh.
            deleteTempFiles("Encrypt_Your_Files/Temp/");
            // Mirrors DecryptFile's credential check. When any entry is missing, the stored files
            // cannot be opened, so the files in the main folder are deleted.
            if (!CrossSecureStorage.Current.HasKey("password") || !CrossSecureStorage.Current.HasKey("key") || !CrossSecureStorage.Current.HasKey("ivkey"))
            {
                deleteTempFiles("Encrypt_Your_Files/");
            }
            string externalDir = DependencyService.Get<ICrossServices>().getExternalDirectoryPath();
            externalDir = Path.Combine(externalDir, "Encrypt_Your_Files");
            if (!Directory.Exists(externalDir))
            {
                Directory.CreateDirectory(externalDir);
            }
            try
            {
                if (Directory.Exists(externalDir))
                {

                    try
                    {
                        DirectoryInfo directoryInfo = new DirectoryInfo(externalDir);
                        directoryInfo.Attributes = FileAttributes.Hidden | FileAttributes.Directory;
                        directoryInfo.Refresh();
                    }
                    catch (Exception e)
                    {
                    }
                    // GetFiles is not recursive, so the Temp subfolder's contents are not listed.
                    // Name holds the full path and FileName only the leaf name.
                    string[] files = Directory.GetFiles(externalDir);
                    List<EFile> filesE = new List<EFile>();
                    foreach (string file in files)
                    {
                        filesE.Add(new EFile
                        {
                            Name = file,
                            FileName = Path.GetFileName(file)
                        });
                    }
                    listView.ItemsSource = filesE;
                }
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// If PickFile yields null, reading FilePath throws and the catch shows the selection
        /// error. Both paths re-enable btnAddFile. The picked file's full content is passed in
        /// memory to EncryptFile.
        /// </summary>
        private async Task OnUpload(object sender, EventArgs e)
        {
            FileData fileData = null;
            try
            {
                fileData = await CrossFilePicker.Current.PickFile();
                if (!string.IsNullOrEmpty(fileData.FilePath))
                {
                    EncryptFile(fileData.DataArray, fileData.FileName, fileData.FilePath);
                    fileData.Dispose();

                }
                btnAddFile.IsEnabled = true;

            }
            catch (Exception ex)
            {
                showAlert("Error", "Either you did not select a file or there was a problem with the file.");
                btnAddFile.IsEnabled = true;
            }
        }

        private async void OnButtonClicked(object sender, EventArgs args)
        {
            // Stays disabled until OnUpload finishes, so repeated taps do not start another pick
            // while one is pending.
            btnAddFile.IsEnabled = false;
            await OnUpload(sender, args);
        }
        private void EncryptFile(byte[] inputFile, string FileName, string FilePath)
        {
            try
            {
                string password = CrossSecureStorage.Current.GetValue("password", null);
                string vector = string.Empty;
                // RijndaelManaged defaults to a 256-bit key and a 128-bit block, so GenerateKey
                // gives 32 bytes and GenerateIV gives 16.
                RijndaelManaged RMCrypto = new RijndaelManaged();
                // The key is generated on the first encryption and reused for every later file, so
                // all files share one key and one IV.
                if (!CrossSecureStorage.Current.HasKey("key"))
                {
                    RMCrypto.GenerateKey();
                    var keyConvert = System.Convert.ToBase64String(RMCrypto.Key);
                    CrossSecureStorage.Current.SetValue("key", keyConvert);
                    password = CrossSecureStorage.Current.GetValue("key", null);
                }
                else {
                    password = CrossSecureStorage.Current.GetValue("key", null);
                }
                if (!CrossSecureStorage.Current.HasKey("ivkey"))
                {
                    RMCrypto.GenerateIV();
                    var vectorConvert = System.Convert.ToBase64String(RMCrypto.IV);
                    CrossSecureStorage.Current.SetValue("ivkey", vectorConvert);
                    vector = CrossSecureStorage.Current.GetValue("ivkey", null);
                }
                else {
                    vector = CrossSecureStorage.Current.GetValue("ivkey", null);
                }
                

                var key = Convert.FromBase64String(password);
                var vectorB = Convert.FromBase64String(vector);
                byte[] IVBytes = new byte[16];
                byte[] initialKey = new byte[16];
                // A stored 32-byte key takes this branch, and its leading bytes fill a 16-byte
                // buffer, which makes the cipher AES-128. The IV is cut the same way. A key of 16
                // bytes or fewer is used as stored. DecryptFile repeats this logic exactly.
                if (key.Length > 16)
                {
                    Array.Copy(key, 0, initialKey, 0, 15);
                    Array.Copy(vectorB, 0, IVBytes, 0, 15);

                }
                else {
                    IVBytes = vectorB;
                    initialKey = key;
                }

                

                string externalDir = DependencyService.Get<ICrossServices>().getExternalDirectoryPath();
                externalDir = Path.Combine(externalDir, "Encrypt_Your_Files");

                if (!Directory.Exists(externalDir))
                {
                    Directory.CreateDirectory(externalDir);
                }
                // The encrypted file keeps the picked file's name. FileMode.Create replaces an
                // earlier encrypted file with the same name.
                externalDir = Path.Combine(externalDir, FileName);
                using FileStream fsCrypt = new FileStream(externalDir, FileMode.Create);
                using CryptoStream cryptoStream = new CryptoStream(fsCrypt, RMCrypto.CreateEncryptor(initialKey, IVBytes), CryptoStreamMode.Write);
                foreach (byte element in inputFile) {
                    cryptoStream.WriteByte(element);
                }
                // Closing the CryptoStream writes the final padded block before the file is marked
                // read-only.
                cryptoStream.Close();
                cryptoStream.Dispose();
                fsCrypt.Close();
                fsCrypt.Dispose();

                try
                {
                    FileInfo fileinfo = new FileInfo(externalDir);
                    // Adds ReadOnly to the existing attributes. A failure here does not count as
                    // an encryption failure.
                    fileinfo.Attributes = fileinfo.Attributes | FileAttributes.ReadOnly;
                    fileinfo.Refresh();
                }
                catch (Exception e)
                {

                }
                // showAlert returns at once, so the list refresh runs while the alert is still
                // showing.
                showAlert("Success", "Encryption Succesfully!");
                fillEncriptedFiles();
            }
            catch (Exception ex)
            {
                showAlert("Error", "Encryption failed!");
            }
        }

        /// <summary>
        /// Queues DisplayAlert on the main thread and returns without awaiting it, so callers on
        /// any thread can use it and continue immediately.
        /// </summary>
        private async void showAlert(string tittle, string msg)
        {
            try
            {
            Device.BeginInvokeOnMainThread(() =>
            {
                    DisplayAlert(tittle, msg, "OK");
            });
                }
            catch(Exception e)
            {
                    
                
            }

        }
        /// <summary>
        /// Returns the path of a decrypted copy in Encrypt_Your_Files/Temp/, or an empty string
        /// after showing an alert on failure. The copy keeps the encrypted file's name, and the
        /// whole plaintext is held in memory before it is written.
        /// </summary>
        private async Task<string> DecryptFile(string inputFile)
        {

            try
            {
                if (!File.Exists(inputFile))
                {
                    showAlert("Error", "The file cant be opened!");
                    return string.Empty;
                }
                // A missing key or IV means this install no longer holds the credentials the files
                // were encrypted with.
                if (!CrossSecureStorage.Current.HasKey("password") || !CrossSecureStorage.Current.HasKey("key") || !CrossSecureStorage.Current.HasKey("ivkey"))
                {
                    showAlert("Error", "The file was encrypted with different credential! Maybe the application was uninstalled before? You have to readd the files.");
                    return string.Empty;
                }
                string password = CrossSecureStorage.Current.GetValue("password", null);
                byte[] IVBytes = new byte[16];
                byte[] initialKey = new byte[16];
                password = CrossSecureStorage.Current.GetValue("key", null);
                string vector = CrossSecureStorage.Current.GetValue("ivkey", null);
                var key = Convert.FromBase64String(password);
                var vectorB = Convert.FromBase64String(vector);

                if (key.Length > 16)
                {
                    Array.Copy(key, 0, initialKey, 0, 15);
                    Array.Copy(vectorB, 0, IVBytes, 0, 15);

                }
                else {
                    IVBytes = vectorB;
                    initialKey = key;
                }

                string externalDir = DependencyService.Get<ICrossServices>().getExternalDirectoryPath();
                externalDir = Path.Combine(externalDir, "Encrypt_Your_Files/Temp/");
                if (!Directory.Exists(externalDir))
                {
                    Directory.CreateDirectory(externalDir);
                }
                externalDir = Path.Combine(externalDir, Path.GetFileName(inputFile));

                using FileStream fsCrypt = new FileStream(inputFile, FileMode.Open);

                RijndaelManaged RMCrypto = new RijndaelManaged();

                using CryptoStream cryptoStream = new CryptoStream(fsCrypt, RMCrypto.CreateDecryptor(initialKey, IVBytes), CryptoStreamMode.Read);

                int data;
                List<byte> bytes = new List<byte>();
                // A wrong key that produces bad padding throws inside ReadByte at the last block,
                // and the error lands in the catch.
                while ((data = cryptoStream.ReadByte()) != -1)
                {
                    bytes.Add((byte)data);
                }
                // CreateNew throws if the file exists, so an earlier copy is deleted first.
                if (File.Exists(externalDir))
                {
                    File.Delete(externalDir);
                }
                using FileStream fsOut = new FileStream(externalDir, FileMode.CreateNew);
                foreach (byte element in bytes)
                {
                    fsOut.WriteByte(element);
                }

                fsOut.Close();
                fsOut.Dispose();
                cryptoStream.Close();
                cryptoStream.Dispose();
                fsCrypt.Close();
                fsCrypt.Dispose();

                return externalDir;
            }
            catch (Exception ex)
            {
                showAlert("Error", "The file cant be opened!");
            }
            return "";
        }
        private async void ClickCommand(object sender, EventArgs args)
        {
            try
            {
                // CommandParameter carries the encrypted file's path. DecryptFile turns it into
                // the Temp copy's path, and an empty string means DecryptFile already reported the
                // failure.
                string link = ((Button)sender).CommandParameter.ToString();
                link = await DecryptFile(link);
                if (link != "")
                {
                    // iOS opens the copy with Essentials' Launcher. Other platforms use the
                    // registered IDocumentViewer, which on Android sends a view intent.
                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        await Launcher.OpenAsync(new OpenFileRequest
                        {
                            File = new ReadOnlyFile(link)
                        });
                    }
                    else
                        DependencyService.Get<IDocumentViewer>().ShowDocumentFile(link);
                }
            }
            catch (Exception e)
            {
            }
        }

        private async void logOutOnButtonClicked(object sender, EventArgs args)
        {
            await showLoginPage();
        }

        private async void OnButtonDonateClicked(object sender, EventArgs args)
        {
            // Each store has its own product id. The payload is the current local time formatted
            // as a timestamp string.
            if (Device.RuntimePlatform == Device.iOS)
            {
                await PurchaseItem("encryptTipDev", DateTime.Now.ToString("yyyyMMddhhmmss"));
            }
            else
                await PurchaseItem("1dollardonation", DateTime.Now.ToString("yyyyMMddhhmmss"));
        }
        /// <summary>
        /// Returns true whenever no exception occurs, including when PurchaseAsync yields null and
        /// nothing is bought. Returns false after a failed connect or any exception. A purchase
        /// sets the "Donated" application property, and the finally block disconnects billing on
        /// every path.
        /// </summary>
        public async Task<bool> PurchaseItem(string productId, string payload)
        {
            try
            {
                var billing = CrossInAppBilling.Current;
                var connected = await billing.ConnectAsync();

                if (!connected)
                {
                    await DisplayAlert("No connection", "There was some problems trying to connect.", "OK");

                    return false;
                }

                var purchase = await billing.PurchaseAsync(productId, ItemType.InAppPurchase, null);

                //possibility that a null came through.
                if (purchase == null)
                {
                    //did not purchase
                }
                else
                {

                    await DisplayAlert("Succesfull", "The item was purchased succesfully.", "OK");
                    Application.Current.Properties["Donated"] = true;
                    var id = purchase.Id;
                    var token = purchase.PurchaseToken;
                    var state = purchase.State;
                }

                return true;
            }
            catch (InAppBillingPurchaseException purchaseEx)
            {
                await CrossInAppBilling.Current.DisconnectAsync();
                await DisplayAlert("Error2", "The purchase was cancelled:", "OK");
                return false;
            }
            catch (Exception ex)
            {
                await CrossInAppBilling.Current.DisconnectAsync();
                await DisplayAlert("Error", "The purchase was cancelled", "OK");
                return false;
            }
            finally
            {
                await CrossInAppBilling.Current.DisconnectAsync();

            }
        }


    }

    /// <summary>
    /// Declares no members of its own.
    /// </summary>
    class MyBanner : View
    {
    }
}
