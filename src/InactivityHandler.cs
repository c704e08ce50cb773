/*
 * Ends the session after inactivity. Start arms a four-minute System.Timers timer that repeats by
 * default. Its handler makes sure the main page exists, deletes the stored login marker, flags the
 * main page that the session ended by inactivity, and removes temporary files. Stop halts the
 * timer if one was created.
 */
using System.Timers;
using Plugin.SecureStorage;


namespace Encrypt_Files
{
    public static class InactivityHandler
    {
        static System.Timers.Timer inactivityTimer;

        public static void Start() {
            // Each call replaces the reference, so Stop only halts the most recently started
            // timer.
            inactivityTimer = new Timer();
            inactivityTimer.Interval = new System.TimeSpan(0, 4, 0).TotalMilliseconds;
            // Elapsed fires on a thread-pool thread, not the UI thread.
            inactivityTimer.Elapsed += (sender, e) => {
                if (MainPageobj.mainPageObj == null) {
                    MainPageobj.mainPageObj = new MainPageobj();
                }
                if (CrossSecureStorage.Current.HasKey("login")) {
                    CrossSecureStorage.Current.DeleteKey("login");
                }
                MainPageobj.sessionRemovedbyInactivity = true;
                MainPageobj.deleteTempFiles("Encrypt_Your_Files/Temp/");
            };
            inactivityTimer.Enabled = true;
        }

        public static void Stop() {
            if (inactivityTimer == null) return;
            inactivityTimer.Stop();
        }


    }
}
