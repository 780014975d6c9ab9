using System;
using System.Reflection;
using Xunit;

namespace System.Windows
{
    /// <summary>
    /// Test host only: Mono has no WPF, so the editor's reference to PresentationFramework is resolved to this
    /// assembly, which holds the one member the editor's non-WPF code reads (Application.Current, the App).
    /// </summary>
    public class Application
    {
        /// <summary>
        /// Creating any instance makes it Current, so the last one created wins.
        /// </summary>
        public Application() { Current = this; }
        public static Application Current { get; private set; }
    }
}

namespace DictaRouterInterface.Tests
{
    /// <summary>
    /// Starts the editor's App (without its windows) as Global expects it, and ends both loggers' writer threads
    /// (foreground threads) when the tests are done.
    /// </summary>
    public class EditorHost : IDisposable
    {
        public readonly object App;

        public EditorHost()
        {
            // The handler has to be registered before the App type is loaded, or the
            // PresentationFramework reference fails to bind. Returning null leaves every other
            // name to normal resolution.
            AppDomain.CurrentDomain.AssemblyResolve += (sender, e) =>
                new AssemblyName(e.Name).Name == "PresentationFramework" ? typeof(System.Windows.Application).Assembly : null;
            App = Activator.CreateInstance(typeof(Global).Assembly.GetType("DictaRouterInterface.App"));
        }

        public string RoutesFolderPath
        {
            set { App.GetType().GetProperty("RoutesFolderPath").SetValue(App, value); }
        }

        public void Dispose()
        {
            // Both writer threads are foreground threads, so the test process would not exit
            // without these calls.
            Logger.Shutdown();
            DictaRouter.Logger.Shutdown();
        }
    }

    [CollectionDefinition("editor")]
    public class EditorCollection : ICollectionFixture<EditorHost> { }
}
