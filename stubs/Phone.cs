// The stand-in phone: it plays the device for the app's MainActivity on this machine. It starts the activity as
// Android does, shows the top page as text after each step, passes the user's commands on and holds the device's
// dialogs, reading from one TextReader and writing to one TextWriter (Console's in the start, a script's in the tests).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Android.Content.PM;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Stubs
{
    public static class Phone
    {
        internal static TextReader In = TextReader.Null;
        internal static TextWriter Out = TextWriter.Null;
        static readonly Queue<Action> dialogs = new Queue<Action>();
        static readonly ConditionalWeakTable<View, ViewRenderer> renderers = new ConditionalWeakTable<View, ViewRenderer>();
        static readonly object alerts = new object();

        static Phone()
        {
            MessagingCenter.Subscribe<Page, AlertArguments>(alerts, Page.AlertSignalName, (page, alert) =>
            {
                Out.WriteLine($"[alert] {alert.Title}: {alert.Message}");
                // Each alert is answered at once with true, where Android keeps the dialog up
                // until the user picks a button.
                alert.SetResult(true);
            });
        }

        public static void Run(FormsApplicationActivity activity, TextReader input, TextWriter output)
        {
            In = input;
            Out = output;
            dialogs.Clear();
            // Only OnCreate and OnResume are called, where Android also calls OnStart between
            // them.
            activity.OnCreate(null);
            activity.OnResume();
            while (true)
            {
                while (dialogs.Count > 0)
                    dialogs.Dequeue()();
                if (activity.IsFinishing)
                {
                    Out.WriteLine("[the app is closed]");
                    return;
                }
                var screen = Show(activity.Application);
                string line = In.ReadLine();
                if (line == null || line == "quit")
                    return;
                Do(activity, screen, line);
            }
        }

        static void Do(FormsApplicationActivity activity, Dictionary<string, View> screen, string line)
        {
            string[] words = line.Split(new[] { ' ' }, 3);
            View view = null;
            switch (words[0])
            {
                case "back": activity.OnBackPressed(); break;
                case "pause": activity.OnPause(); break;
                case "resume": activity.OnResume(); break;
                case "type" when words.Length > 1 && screen.TryGetValue(words[1], out view) && view is Entry entry:
                    entry.Text = words.Length > 2 ? words[2] : "";
                    break;
                case "tap" when words.Length > 1 && screen.TryGetValue(words[1], out view) && view is Button button:
                    button.SendClicked();
                    break;
                case "type":
                case "tap":
                    Out.WriteLine($"[phone] {(words.Length > 1 ? words[1] : "that")} is not on the screen");
                    break;
                default:
                    Out.WriteLine("[phone] commands: type NAME TEXT, tap NAME, tap N, back, pause, resume, quit");
                    break;
            }
        }

        // The top page: the last modal page, else the main page. Alerts that pages queued come out once they are shown.
        static Dictionary<string, View> Show(Application app)
        {
            var modals = app.MainPage.Navigation.ModalStack;
            foreach (var page in modals.Concat(new[] { app.MainPage }))
                page.IsPlatformEnabled = true;
            var top = modals.LastOrDefault() ?? app.MainPage;
            Out.WriteLine($"=== {top.GetType().Name} ===");
            var screen = new Dictionary<string, View>();
            List(top, screen);
            return screen;
        }

        static void List(Element element, Dictionary<string, View> screen)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return;
            switch (element)
            {
                case Label label:
                    Out.WriteLine($"{label.StyleId}: {label.Text}");
                    break;
                case Entry entry:
                    Out.WriteLine($"{entry.StyleId} [{entry.Text}]");
                    screen[entry.StyleId] = entry;
                    break;
                case Button button:
                    Out.WriteLine($"{button.StyleId} <{button.Text}>");
                    screen[button.StyleId] = button;
                    break;
                case ListView list:
                    int number = 0;
                    foreach (object item in list.ItemsSource ?? Array.Empty<object>())
                    {
                        var cell = (ViewCell)list.ItemTemplate.CreateContent();
                        cell.BindingContext = item;
                        screen[(++number).ToString()] = cell.View;
                        Out.WriteLine($"{number}. <{((Button)cell.View).Text}>");
                    }
                    break;
                case View view when Registrar.Registered.GetHandlerTypeForObject(view) is Type type && typeof(ViewRenderer).IsAssignableFrom(type):
                    Out.WriteLine($"{view.GetType().Name}: {renderers.GetValue(view, v => Render(v, type)).Control}");
                    break;
                default:
                    foreach (var child in ((IElementController)element).LogicalChildren)
                        List(child, screen);
                    break;
            }
        }

        // Made once a view and handed the element, as a platform does.
        static ViewRenderer Render(View view, Type type)
        {
            var renderer = (ViewRenderer)Activator.CreateInstance(type);
            renderer.SetElement(view);
            return renderer;
        }

        internal static string Ask(string prompt)
        {
            Out.WriteLine(prompt);
            return In.ReadLine();
        }

        internal static string Folder(string variable, string name) =>
            Directory.CreateDirectory(Environment.GetEnvironmentVariable(variable) ?? Path.Combine(Path.GetTempPath(), "phone", name)).FullName;

        internal static string Data(string name) => Directory.CreateDirectory(Path.Combine(Folder("ANDROID_DATA", "data"), name)).FullName;

        // The permission dialog answers the activity as Android does; at the end of input it grants nothing and asks no more.
        internal static void RequestPermissions(Android.App.Activity activity, string[] permissions, int requestCode) => dialogs.Enqueue(() =>
        {
            string answer = Ask($"[permission] Allow the app to use {string.Join(", ", permissions)}? (y/n)");
            // No result reaches the activity then, unlike Android, which calls back with empty
            // arrays when a request is cancelled.
            if (answer == null)
                return;
            var result = answer.Trim() == "y" ? Permission.Granted : Permission.Denied;
            if (result == Permission.Granted)
                foreach (string permission in permissions)
                    File.WriteAllText(Path.Combine(Data("permissions"), permission), "");
            activity.OnRequestPermissionsResult(requestCode, permissions, permissions.Select(permission => result).ToArray());
        });
    }
}
