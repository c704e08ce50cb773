/*
 * Drives the app's MainActivity through Stubs.Phone.Run, feeding each run a Script, a TextReader
 * that gives the listed lines and then null, and collecting all printed text in a StringWriter. A
 * run ends when its script runs out, so a test chains runs and checks the alerts, viewer lines and
 * the last screen that Screen cuts from the output. What one run leaves for the next lives in the
 * files of the test's device folder and in the app's static members, which is how a second run
 * finds the password, files or session of the first. The constructor points the storage and serial
 * variables at that folder before any run, and Dispose removes it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Encrypt_Files;
using Encrypt_Files.Droid;
using Plugin.InAppBilling;
using Plugin.SecureStorage;
using Xamarin.Forms;
using Xunit;

// Each job of the design, run through the stand-in phone as a user runs it, on a new device of its own.
// One class, so that the tests run one at a time: the app keeps static state.
public class JobsTests : IDisposable
{
    /// <summary>
    /// xUnit makes a new instance for each test, so each test gets its own temporary device folder.
    /// </summary>
    readonly string device = Directory.CreateTempSubdirectory("device").FullName;
    readonly string note;
    /// <summary>
    /// The y answers the storage prompt queued at start; with no password kept yet, the login
    /// button signs up with secret1, which has the six characters the app asks for.
    /// </summary>
    readonly string[] signUp = { "y", "type txtPassword secret1", "tap btnLogIn" };

    public JobsTests()
    {
        // Set before any run so that the stub's storage, secure storage and permission files all
        // land under this test's folder; emulator-5554 has 13 characters, more than the six the
        // app takes from the serial.
        Environment.SetEnvironmentVariable("EXTERNAL_STORAGE", Path.Combine(device, "sdcard"));
        Environment.SetEnvironmentVariable("ANDROID_DATA", Path.Combine(device, "data"));
        Environment.SetEnvironmentVariable("ANDROID_SERIAL", "emulator-5554");
        note = Path.Combine(device, "note.txt");
        File.WriteAllText(note, "my secret note");
    }

    public void Dispose() => Directory.Delete(device, true);

    /// <summary>
    /// For example, Folder("Temp/note.txt") gives the device folder plus
    /// sdcard/Encrypt_Your_Files/Temp/note.txt, where the app keeps its files.
    /// </summary>
    string Folder(string path) => Path.Combine(device, "sdcard", "Encrypt_Your_Files", path);

    static SecureStorageImplementation Storage => CrossSecureStorage.Current;

    // One run of the app, from its start to the end of the script; the process ends with it, and no finalizer runs.
    static string Run(IEnumerable<string> lines)
    {
        var output = new StringWriter();
        Stubs.Phone.Run(new MainActivity(), new Script(lines), output);
        GC.SuppressFinalize(Xamarin.Forms.Application.Current);
        return output.ToString();
    }

    static string Run(params string[] lines) => Run(lines.AsEnumerable());

    /// <summary>
    /// Cuts from the last screen header, so earlier screens are left out; output with no header
    /// gives -1 and Substring throws.
    /// </summary>
    static string Screen(string output) => output.Substring(output.LastIndexOf("=== "));

    sealed class Script : TextReader
    {
        readonly IEnumerator<string> lines;
        public Script(IEnumerable<string> lines) { this.lines = lines.GetEnumerator(); }
        /// <summary>
        /// The null after the last line ends Phone.Run, and a prompt reading it gets null too, so a
        /// picker cancels and a permission dialog answers nothing.
        /// </summary>
        public override string ReadLine() => lines.MoveNext() ? lines.Current : null;
    }

    [Fact]
    public void NewDeviceOffersSignUpAndAsksForStorage()
    {
        // With no lines, the permission prompt reads null and grants nothing, and the next read
        // ends the run on the login page.
        string output = Run();
        Assert.Contains("[permission] Allow the app to use android.permission.WRITE_EXTERNAL_STORAGE", output);
        Assert.StartsWith("=== login ===", Screen(output));
        Assert.Contains("btnLogIn <Sign Up>", Screen(output));
    }

    [Fact]
    public void SignUpKeepsTheHashAndOpensTheMainPage()
    {
        // The first tap has both fields empty; abc12 then has five characters, one short of six,
        // so nothing is stored.
        string refused = Run("y", "tap btnLogIn", "type txtPassword abc12", "tap btnLogIn");
        Assert.Contains("[alert] Error!: Input the user and password.", refused);
        Assert.Contains("[alert] Invalid!: incorrect password, min lenght is 6.", refused);
        Assert.False(Storage.HasKey("password"));

        string output = Run(signUp);
        // Convert.ToHexString gives uppercase hex, so the stored hash must match that case as
        // well.
        Assert.Equal(Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes("secret1"))), Storage.GetValue("password"));
        Assert.True(Storage.HasKey("login"));
        Assert.StartsWith("=== MainPageobj ===", Screen(output));
    }

    [Fact]
    public void LogInOnASecondRunChecksThePassword()
    {
        // This first run signs up, picks the note by its path and logs out, so the next run starts
        // on the login page with one file kept.
        Run(signUp.Concat(new[] { "tap btnAddFile", note, "tap btnLogOut" }));
        string wrong = Run("type txtPassword secret2", "tap btnLogIn");
        Assert.Contains("[alert] Incorrect Password!: the password doesnt match.", wrong);
        Assert.StartsWith("=== login ===", Screen(wrong));
        Assert.Contains("1. <note.txt>", Screen(Run("type txtPassword secret1", "tap btnLogIn")));
    }

    [Fact]
    public void ChangePasswordChecksTheOldOneAndTheNewOne()
    {
        Run(signUp.Append("tap btnLogOut"));
        // The third tap succeeds only because txtPassword still holds secret1 from the second
        // attempt; the screen then shows the login page's button again.
        string output = Run("tap btnChangePassword",
            "type txtPassword wrong12", "type txtNewPassword secret2", "tap btnChangePassword",
            "type txtPassword secret1", "type txtNewPassword secret1", "tap btnChangePassword",
            "type txtNewPassword secret2", "tap btnChangePassword");
        Assert.Contains("[alert] Incorrect Password!: the old password doesnt match.", output);
        Assert.Contains("[alert] Incorrect Password!: the new password must be different.", output);
        Assert.Contains("btnChangePassword <Change Password>", Screen(output));
        Assert.Contains("Incorrect Password!", Run("type txtPassword secret1", "tap btnLogIn"));
        Assert.StartsWith("=== MainPageobj ===", Screen(Run("type txtPassword secret2", "tap btnLogIn")));
    }

    [Fact]
    public void AddFileKeepsItEncryptedAndListsIt()
    {
        // The empty line cancels the first pick, which gives the error alert; the second pick
        // reads the note.
        string output = Run(signUp.Concat(new[] { "tap btnAddFile", "", "tap btnAddFile", note }));
        Assert.Contains("[alert] Error: Either you did not select a file or there was a problem with the file.", output);
        Assert.Contains("[alert] Success: Encryption Succesfully!", output);
        Assert.Contains("1. <note.txt>", Screen(output));
        byte[] kept = File.ReadAllBytes(Folder("note.txt"));
        // The note is 14 bytes, so comparing the 16 kept bytes with those bytes plus two zero
        // bytes shows the note is not kept as plain text padded out.
        Assert.Equal(16, kept.Length);
        Assert.NotEqual(File.ReadAllBytes(note).Concat(new byte[2]), kept);
    }

    [Fact]
    public void OpenHandsTheDecryptedFileToTheViewer()
    {
        // A file added again under the same name replaces the longer one before it.
        string older = Path.Combine(Directory.CreateDirectory(Path.Combine(device, "older")).FullName, "note.txt");
        File.WriteAllText(older, "an older and longer version of my note");
        // Both picks keep the file as note.txt, so the list holds one entry and tap 1 opens the
        // newer one.
        string output = Run(signUp.Concat(new[] { "tap btnAddFile", older, "tap btnAddFile", note, "tap 1" }));
        Assert.Contains($"[viewer] file://{Folder("Temp/note.txt")} (text/plain)\nmy secret note\n", output);
        Assert.Equal("my secret note", File.ReadAllText(Folder("Temp/note.txt")));
    }

    [Fact]
    public void LogOutEndsTheSessionAndEmptiesTemp()
    {
        string output = Run(signUp.Concat(new[] { "tap btnAddFile", note, "tap 1", "tap btnLogOut" }));
        Assert.StartsWith("=== login ===", Screen(output));
        Assert.False(Storage.HasKey("login"));
        Assert.Empty(Directory.GetFiles(Folder("Temp")));
    }

    [Fact]
    public void DonateAnswersAsTheStoreDoes()
    {
        Assert.Contains("The purchase was cancelled", Run(signUp.Append("tap btnDonate")));
        // Set after the first run so that it fails as unpaid; the store is static and shared by
        // every test, hence the reset in finally.
        CrossInAppBilling.Current.Purchase = new InAppBillingPurchase { Id = "1dollardonation", State = PurchaseState.Purchased };
        try
        {
            Assert.Contains("[alert] Succesfull: The item was purchased succesfully.", Run("tap btnDonate"));
        }
        finally
        {
            CrossInAppBilling.Current.Purchase = null;
        }
    }

    [Fact]
    public void DeniedStorageBringsTheLoginPageBackAndGrantedListsTheFiles()
    {
        // n denies the first prompt, the app asks again and y grants; splitting on the marker
        // gives one part more than there are prompts.
        string output = Run("n", "y");
        Assert.Equal(2, output.Split("[permission]").Length - 1);
        Assert.StartsWith("=== login ===", Screen(output));
        // The main page is kept in a static field, so the test can read its list after the run
        // ends.
        Assert.NotNull(MainPageobj.mainPageObj.FindByName<ListView>("listView").ItemsSource);
    }

    [Fact]
    public void InactivityEndsTheSession()
    {
        IEnumerable<string> PausedOverTheLimit()
        {
            yield return "pause";
            // The iterator is lazy, so this runs only when the phone reads past pause, after
            // OnPause; an interval of 1 ms lets the private timer fire within the five seconds
            // SpinUntil waits.
            var timer = (System.Timers.Timer)typeof(InactivityHandler).GetField("inactivityTimer", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            timer.Interval = 1;
            Assert.True(SpinWait.SpinUntil(() => MainPageobj.sessionRemovedbyInactivity, 5000));
            yield return "resume";
        }

        string output = Run(signUp.Concat(PausedOverTheLimit()));
        Assert.StartsWith("=== login ===", Screen(output));
        Assert.False(Storage.HasKey("login"));
    }

    [Fact]
    public void BackLogsOutOnTheMainPageAndClosesTheAppOnTheLoginPage()
    {
        // Back on the main page logs out, so the login key is removed.
        Run(signUp.Append("back"));
        Assert.False(Storage.HasKey("login"));
        // The app closes on the first back, so the typing line is never read and the last screen
        // still shows an empty password field.
        Assert.EndsWith("=== login ===\ntxtTitle: Encrypted Files Manager\ntxtPassword []\nbtnLogIn <Log in>\nbtnChangePassword <Change Password>\n[the app is closed]\n", Run("back", "type txtPassword secret1"));
    }

    /// <summary>
    /// The banner's renderer prints its control, and the stub AdView prints its unit id.
    /// </summary>
    [Fact]
    public void MainPageShowsTheAndroidAdBanner() =>
        Assert.Contains($"AdControlView: {GlobalVariables.admobUnitmainAndroid}\n", Screen(Run(signUp)));
}
