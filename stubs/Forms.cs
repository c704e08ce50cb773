// Stand-in for the Android builds of Xamarin.Forms and Xamarin.Essentials, which need Mono.Android:
// only what the app's Android head calls. The served Xamarin.Forms does all else.
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static Android.Content.Context Context { get; private set; }

        public static void Init(Android.App.Activity activity, Android.OS.Bundle bundle)
        {
            Context = activity;
            Device.PlatformServices = new PlatformServices();
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
        }

        sealed class SystemResourcesProvider : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        sealed class PlatformServices : IPlatformServices
        {
            public bool IsInvokeRequired => false;
            public string RuntimePlatform => Device.Android;
            public OSAppTheme RequestedTheme => OSAppTheme.Unspecified;
            /// <summary>
            /// Runs the action at once on the calling thread, unlike Xamarin.Forms on Android,
            /// which posts it to the UI thread.
            /// </summary>
            public void BeginInvokeOnMainThread(Action action) => action();
            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest();
            /// <summary>
            /// This member and the ones below it throw in this stub, where Xamarin.Forms on Android
            /// gives a working ticker, hashes, named sizes and colors, streams, storage, URI
            /// opening, timers and quitting.
            /// </summary>
            public Ticker CreateTicker() => throw new NotSupportedException();
            public string GetHash(string input) => throw new NotSupportedException();
            public string GetMD5Hash(string input) => throw new NotSupportedException();
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => throw new NotSupportedException();
            public Color GetNamedColor(string name) => throw new NotSupportedException();
            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();
            public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
            public void OpenUriAction(Uri uri) => throw new NotSupportedException();
            public void StartTimer(TimeSpan interval, Func<bool> callback) => throw new NotSupportedException();
            public void QuitApplication() => throw new NotSupportedException();
        }
    }

    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target) { }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsApplicationActivity : global::Android.App.Activity
    {
        internal Application Application { get; private set; }
        /// <summary>
        /// Only keeps the application in this stub and builds no native views, unlike
        /// Xamarin.Forms, which renders its pages.
        /// </summary>
        protected void LoadApplication(Application application) => Application = application;
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement) { OldElement = oldElement; NewElement = newElement; }
        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public class ViewRenderer : IRegisterable
    {
        public View Element { get; private set; }
        public object Control { get; private set; }
        protected global::Android.Content.Context Context => Forms.Context;

        public void SetElement(View element)
        {
            var oldElement = Element;
            Element = element;
            OnElementChanged(new ElementChangedEventArgs<View>(oldElement, element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<View> e) { }
        protected void SetNativeControl(object control) => Control = control;
    }
}

namespace Xamarin.Essentials
{
    public static class Platform
    {
        public static void Init(Android.App.Activity activity, Android.OS.Bundle bundle) { }
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults) { }
    }
}
