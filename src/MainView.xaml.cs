using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;

namespace ZalteTro;

/// <summary>
/// The launcher's one screen, drawn at a fixed 1200×800 size that the window's Viewbox scales.
/// Everything binds to the <see cref="MainViewModel"/> set as DataContext; the buttons call it
/// from the Click handlers below, since the model has no commands.
/// </summary>
public partial class MainView
{
    public MainView()
    {
        InitializeComponent();
    }

    private MainViewModel Model => (MainViewModel)DataContext;

    /// <summary>
    /// Navigation buttons carry the page name in Tag.
    /// </summary>
    private void Go(object sender, RoutedEventArgs e) => Model.Page = (string)((Button)sender).Tag;

    /// <summary>
    /// Link buttons carry the link key in Tag.
    /// </summary>
    private void OpenLink(object sender, RoutedEventArgs e) => Model.OpenLink((string)((Button)sender).Tag);

    private void ChangeFolder(object sender, RoutedEventArgs e)
    {
        var dialog = new OpenFolderDialog { Title = "Wybierz folder gry" };
        if (dialog.ShowDialog() == true) Model.ChangeInstallDir(dialog.FolderName);
    }

    private void OpenFolder(object sender, RoutedEventArgs e) => Model.OpenInstallFolder();

    private async void Repair(object sender, RoutedEventArgs e) => await Model.RepairAsync();

    private void OpenLog(object sender, RoutedEventArgs e) => Model.OpenLog();

    private void OpenLicenses(object sender, RoutedEventArgs e) => Model.OpenLicenses();

    private async void Play(object sender, RoutedEventArgs e) => await Model.PlayAsync();
}
