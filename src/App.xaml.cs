using System.IO;
using System.Windows;
using System.Windows.Controls;
using ZalteTro.Core;

namespace ZalteTro;

/// <summary>
/// The start: reads the settings and opens the main window for the server address built in.
///
/// <c>--demo ready|error|offline|progress [api.json]</c> shows the view in that state with the
/// sample data or the given file instead; a plain window holds it, since MainWindow would start
/// the update on load and overwrite the demo state.
/// </summary>
public partial class App
{
    protected override void OnStartup(StartupEventArgs e)
    {
        base.OnStartup(e);
        var model = new MainViewModel(AppInfo.ServerUrl, LauncherSettings.Load());
        var args = e.Args;
        if (args.Length > 0 && args[0] == "--demo")
        {
            model.LoadDemo(args.Length > 1 ? args[1] : "", args.Length > 2 ? File.ReadAllText(args[2]) : null);
            new Window { Width = 1200, Height = 800, Content = new Viewbox { Child = new MainView { DataContext = model } } }.Show();
            return;
        }

        new MainWindow(model).Show();
    }
}
