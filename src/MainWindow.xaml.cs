using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;

namespace ZalteTro;

/// <summary>
/// Main window.
///
/// The window keeps a 3:2 proportion. A <see cref="HwndSourceHook"/> adjusts the rectangle while the
/// user resizes: pulling the top or bottom edge changes the width to match, any other edge or corner
/// changes the height.
/// </summary>
public partial class MainWindow
{
    /// <summary>
    /// Width is divided by height; 1.5 gives a 3:2 shape.
    /// </summary>
    private const double Aspect = 1.5; // 3:2

    private readonly MainViewModel _model;

    /// <param name="model">state shown by the window</param>
    internal MainWindow(MainViewModel model)
    {
        InitializeComponent();
        _model = model;
        DataContext = model;
        model.MinimizeRequested += () => WindowState = WindowState.Minimized;

        SizeToScreen();
        SourceInitialized += OnSourceInitialized;
        // A maximised window reaches past the screen edges, so the 7 px margin keeps the view's
        // border visible.
        StateChanged += (_, _) => Frame.Margin = WindowState == WindowState.Maximized ? new Thickness(7) : new Thickness(0);

        Loaded += async (_, _) => await _model.StartAsync();
        // Cancels running network work first, then ends the app so no background task keeps it
        // alive.
        Closed += (_, _) => { _model.Shutdown(); Application.Current.Shutdown(); };

        KeyDown += async (_, e) =>
        {
            if (e.Key == Key.Enter) await _model.PlayAsync();
        };
    }

    /// <summary>
    /// The window takes 86% of the work area's height, at most 1024 px; on narrow screens it is limited
    /// to 92% of the width instead. The proportion is kept either way.
    /// </summary>
    private void SizeToScreen()
    {
        var screen = SystemParameters.WorkArea;
        // Example: a 1040 px high work area gives a height of 894 px and a width of 1341 px.
        var height = Math.Min(screen.Height * 0.86, 1024);
        var width = height * Aspect;
        if (width > screen.Width * 0.92)
        {
            width = screen.Width * 0.92;
            height = width / Aspect;
        }

        Width = Math.Round(width);
        Height = Math.Round(height);
    }

    private void OnSourceInitialized(object sender, EventArgs e)
    {
        (PresentationSource.FromVisual(this) as HwndSource)?.AddHook(WndProc);
    }

    private const int WMSizing = 0x0214;

    /// <summary>
    /// Handles only WM_SIZING and passes every other message on untouched.
    /// </summary>
    private nint WndProc(nint hwnd, int msg, nint wParam, nint lParam, ref bool handled)
    {
        if (msg != WMSizing) return 0;

        var rect = Marshal.PtrToStructure<Rect32>(lParam);
        // wParam is the edge being dragged, as WM_SIZING defines: 1 left, 2 right, 3 top, 4
        // top-left, 5 top-right, 6 bottom, 7 bottom-left, 8 bottom-right.
        var edge = wParam.ToInt32();
        var width = rect.Right - rect.Left;
        var height = rect.Bottom - rect.Top;

        // Which side you pull determines which one follows.
        if (edge is 3 or 6)          // top or bottom edge: the width follows
            rect.Right = rect.Left + (int)Math.Round(height * Aspect);
        else
        {
            height = (int)Math.Round(width / Aspect);
            // For the top corners the bottom stays fixed, so the window grows upward under the
            // pointer.
            if (edge is 4 or 5) rect.Top = rect.Bottom - height;  // top corners
            else rect.Bottom = rect.Top + height;                  // side edges and bottom corners (1, 2, 7, 8)
        }

        // The adjusted rectangle is written back into the message buffer, and returning 1 tells
        // Windows it was changed.
        Marshal.StructureToPtr(rect, lParam, fDeleteOld: true);
        handled = true;
        return 1;
    }

    [StructLayout(LayoutKind.Sequential)]
    private struct Rect32
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;
    }
}
