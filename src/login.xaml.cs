/*
 * Login and registration page backed by secure storage. The constructor records itself in a static
 * field and puts the device id in a hidden user box. It switches the button to sign-up when no
 * user is stored, asks for permissions and clears temporary files. A button click either
 * registers, storing a SHA-256 hex hash of the trimmed password with the user id, or checks the
 * typed password against the stored hash. On success it writes a login timestamp, loads the main
 * page's file list and closes the modal. Changing the password is a two-tap toggle that reveals a
 * new-password box, then validates and replaces the stored hash.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using Plugin.SecureStorage;
using Plugin.Permissions;
using Plugin.InAppBilling;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.IO;
using System.Linq;

namespace Encrypt_Files
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class login : ContentPage
    {
        /// <summary>
        /// Static handle to the most recently constructed page; alerts and navigation go through it
        /// rather than through this.
        /// </summary>
        public static login loginPageObj;
        static public bool loginShown;


        public login()
        {
            InitializeComponent();

            loginPageObj = this;

            btnLogIn.Text = "Log in";

            // The user name is the device id and is never typed by the user, so the six-character
            // check on sign-up applies to whatever getDeviceId returns.
            txtUser.Text = DependencyService.Get<ICrossServices>().getDeviceId();
            txtUser.IsVisible = false;
            txtNewPassword.IsVisible = false;

            // The button text doubles as the mode flag: OnButtonClicked compares it to "Sign Up"
            // to choose registration over sign-in.
            if (CrossSecureStorage.Current.HasKey("userId")){

                 txtUser.IsVisible = false;

            }else{

                btnLogIn.Text = "Sign Up";
            }

            // Returning here skips the temp-file cleanup and the title change when permissions are
            // refused.
            if (DependencyService.Get<ICrossServices>().askForPermissions() == false){

                showAlert("Error", "Please, Grant write permissions in Setting to this application.");
                return;
            }

            MainPageobj.deleteTempFiles("Encrypt_Your_Files/Temp/");
            if (Device.RuntimePlatform == "iOS") {

                if (DependencyService.Get<ICrossServices>().isIphoneXorGreater() == false) {
                    return;
                }


            } else {

                login.loginPageObj.FindByName<Label>("txtTitle").Text = "Encrypted Files Manager";
            }

        }

        /// <summary>
        /// Logs out by removing the stored login timestamp and deleting temporary files; the stored
        /// user id and password hash remain.
        /// </summary>
        static public void clearSession() {

            if (CrossSecureStorage.Current.HasKey("login")) {
                CrossSecureStorage.Current.DeleteKey("login");
            }
            MainPageobj.deleteTempFiles("Encrypt_Your_Files/Temp/");
        }

        /// <summary>
        /// Writes each byte as two uppercase hex digits, so a 32-byte SHA-256 digest becomes 64
        /// characters; for example, bytes 0x0A and 0xFF give "0AFF".
        /// </summary>
        private string HashBytesToString(byte[] hash)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < hash.Length; i++)
            {
                sb.Append(hash[i].ToString("X2"));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Hashes the trimmed text the same way registration does. When no hash is stored, GetValue
        /// returns null and the comparison is false, because the computed string is never null.
        /// </summary>
        public bool checkPassword()
        {
            byte[] data = Encoding.UTF8.GetBytes(txtPassword.Text.Trim());
            data = SHA256.Create().ComputeHash(data);
            string passwordToCheck = HashBytesToString(data);
            string passwordFromStorage = CrossSecureStorage.Current.GetValue("password", null);
            return passwordToCheck == passwordFromStorage;
        }

        async void OnButtonClicked(object sender, EventArgs args)
        {
            // Null means the entry was never typed into; an empty string passes here but fails the
            // length check below.
            if (txtPassword.Text == null)
            {
                showAlert("Error!", "Input the user and password.");
                return;
            }
            // Disabled so repeated taps cannot start overlapping work; each return path below
            // turns it back on.
            btnLogIn.IsEnabled = false;

            txtPassword.Text = txtPassword.Text.Trim();

            // For example, "abc12 " trims to "abc12", which has length 5 and is rejected.
            if (txtPassword.Text.Trim().Length < 6) {

                showAlert("Invalid!", "incorrect password, min lenght is 6.");
                btnLogIn.IsEnabled = true;
                return;
            }

            //checar si es un registro
            if (btnLogIn.Text == "Sign Up"){

                if (txtUser.Text == null){
                    showAlert("Error!", "Input the user and password.");
                    btnLogIn.IsEnabled = true;
                    return;
                }

                if (txtUser.Text.Trim().Length < 6) {

                    showAlert("Invalid!", "incorrect user, min lenght is 6.");
                    btnLogIn.IsEnabled = true;
                    return;
                }

                //si existe el usuario, lo notifica
                if (CrossSecureStorage.Current.HasKey("userId")){

                    showAlert("User Exist!", "This device has already an account linked.");

                }else{
                    
                    //si no existe, registra
                    byte[] data = Encoding.UTF8.GetBytes(txtPassword.Text.Trim());
                    // Only the hex hash of the password is stored, and the "login" entry holds the
                    // sign-in time as text.
                    data = SHA256.Create().ComputeHash(data);
                    string hash = HashBytesToString(data);
                    CrossSecureStorage.Current.SetValue("password", hash);
                    CrossSecureStorage.Current.SetValue("userId", txtUser.Text.Trim());
                    CrossSecureStorage.Current.SetValue("login", DateTime.Now.ToString());
                    // The file list is loaded before the modal is popped.
                    fillMainPage();
                    btnLogIn.IsEnabled = true;
                    await login.loginPageObj.Navigation.PopModalAsync(true);

                }


            } else {

                if (checkPassword()){

                    CrossSecureStorage.Current.SetValue("login", DateTime.Now.ToString());
                    fillMainPage();
                    // The pop task is discarded, so the button is re-enabled without waiting for
                    // the animation.
                    _ = login.loginPageObj.Navigation.PopModalAsync(true);
                }else{
                     
                    showAlert("Incorrect Password!", "the password doesnt match.");
                }
            }

            btnLogIn.IsEnabled = true;

        }

        /// <summary>
        /// Creates the shared main page instance if none exists yet, then asks it to load the
        /// encrypted file list.
        /// </summary>
        public void fillMainPage() {
            if (MainPageobj.mainPageObj == null) {
                MainPageobj.mainPageObj = new MainPageobj();
            }
            MainPageobj.mainPageObj.fillEncriptedFiles();
        }

        /// <summary>
        /// Posts the alert to the main thread and returns at once, so callers continue before the
        /// user dismisses it.
        /// </summary>
        private async void showAlert(string tittle, string msg) {

            try {
                Device.BeginInvokeOnMainThread(()=>
                    login.loginPageObj.DisplayAlert(tittle, msg, "OK"));
            } catch (Exception ex) {}
        }

        /// <summary>
        /// The first tap enters edit mode: the button reads "Save", the new-password box shows and
        /// the login button hides. The second tap validates the old and new passwords, replaces the
        /// stored hash and restores the normal layout.
        /// </summary>
        async void changePassword(object sender, EventArgs args){

            if (!CrossSecureStorage.Current.HasKey("userId")){

                showAlert("User Doesnt Exist!", "create an account first.");
                return;
            }

            if (btnChangePassword.Text != "Save"){
                btnChangePassword.Text = "Save";
                txtNewPassword.IsVisible = true;
                btnLogIn.IsVisible = false;
                // Refills the user field from storage so the length check in the save step sees
                // the stored id.
                txtUser.Text = CrossSecureStorage.Current.GetValue("userId", null);

            }else{

                if (txtPassword.Text == null || txtNewPassword.Text == null){
                    showAlert("Error!", "input the passwords.");
                    return;
                }

                if (checkPassword() == false){
                    showAlert("Incorrect Password!", "the old password doesnt match.");
                    return;
                }

                // Both values are trimmed, so "secret1" and " secret1 " count as the same
                // password.
                if (txtNewPassword.Text.Trim() == txtPassword.Text.Trim()) {

                    showAlert("Incorrect Password!", "the new password must be different.");
                    return;
                }
                
                if (txtUser.Text.Trim().Length < 6) {

                    showAlert("Invalid!", "incorrect user, min lenght is 6.");
                    return;
                }

                if (txtNewPassword.Text.Trim().Length < 6) {
                    showAlert("Invalid!", "incorrect password, min lenght is 6.");
                    return;
                }

                // Only the password hash changes; the "login" and userId entries are left as they
                // were.
                byte[] data = Encoding.UTF8.GetBytes(txtNewPassword.Text.Trim());
                data = SHA256.Create().ComputeHash(data);
                string hash = HashBytesToString(data);
                CrossSecureStorage.Current.SetValue("password", hash);
                btnChangePassword.Text = "Change Password";
                txtNewPassword.IsVisible = false;
                btnLogIn.IsVisible = true;
                // After both boxes are cleared, the next Log in tap fails the length check instead
                // of reusing the old text.
                txtNewPassword.Text = string.Empty;
                txtPassword.Text = string.Empty;
            }
        }
    }
}
