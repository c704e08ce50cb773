// The start: the stand-in phone launches the app's MainActivity, as Android does, for a user at the console.
Stubs.Phone.Run(new Encrypt_Files.Droid.MainActivity(), System.Console.In, System.Console.Out);
