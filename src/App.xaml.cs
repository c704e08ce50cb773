/*
 * Starts the app on the main page. Dispose and the finalizer both remove the stored "login"
 * session marker, so a timestamp left in secure storage does not keep the session open.
 */
using Plugin.SecureStorage;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace Encrypt_Files
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Xamarin.Forms.Application
    {
        public App()
        {
            InitializeComponent();

            MainPage = new MainPageobj();
        }

        protected override void OnStart()
        {
            
        }

        protected override void OnSleep()
        {
            
        }

        protected override void OnResume()
        {
            
        }

        public void Dispose()
        {
            // Deletion is attempted only when the key exists.
            if (CrossSecureStorage.Current.HasKey("login")) {
                CrossSecureStorage.Current.DeleteKey("login");
            }
        }

        /// <summary>
        /// Runs when the garbage collector finalizes the object, at a time the runtime chooses, and
        /// repeats the same cleanup as Dispose.
        /// </summary>
        ~App()
        {
            if (CrossSecureStorage.Current.HasKey("login")) {
                CrossSecureStorage.Current.DeleteKey("login");
            }
        }
    }
}
