/*
 * Attached properties let a view element describe the window it wants to sit in: size, size
 * limits, resize mode, title, topmost, and an optional widening for an advanced mode. Defaults
 * mean "not set", and ApplyToWindow copies only non-default values onto a given Window. Toggling
 * AdvancedToggle resizes the host window at once, or on the element's first Loaded event if it
 * isn't in a window yet. Width doubles as the base width that the advanced delta is added to.
 */
using System.Windows;

namespace LordaTix.Base;

public static class WindowProps
{
    /// <summary>
    /// The NaN default marks the width as unset, and ApplyToWindow skips it. The advanced toggle
    /// also does nothing while Width stays NaN.
    /// </summary>
    public static readonly DependencyProperty WidthProperty =
        DependencyProperty.RegisterAttached("Width", typeof(double), typeof(WindowProps), new PropertyMetadata(double.NaN));

    public static double GetWidth(DependencyObject obj) => (double)obj.GetValue(WidthProperty);

    public static void SetWidth(DependencyObject obj, double value) => obj.SetValue(WidthProperty, value);

    public static readonly DependencyProperty HeightProperty =
        DependencyProperty.RegisterAttached("Height", typeof(double), typeof(WindowProps), new PropertyMetadata(double.NaN));

    public static double GetHeight(DependencyObject obj) => (double)obj.GetValue(HeightProperty);

    public static void SetHeight(DependencyObject obj, double value) => obj.SetValue(HeightProperty, value);

    /// <summary>
    /// A default of 0 counts as unset, since ApplyToWindow copies only values above 0.
    /// </summary>
    public static readonly DependencyProperty MinWidthProperty =
        DependencyProperty.RegisterAttached("MinWidth", typeof(double), typeof(WindowProps), new PropertyMetadata(0.0));

    public static double GetMinWidth(DependencyObject obj) => (double)obj.GetValue(MinWidthProperty);

    public static void SetMinWidth(DependencyObject obj, double value) => obj.SetValue(MinWidthProperty, value);

    public static readonly DependencyProperty MinHeightProperty =
        DependencyProperty.RegisterAttached("MinHeight", typeof(double), typeof(WindowProps), new PropertyMetadata(0.0));

    public static double GetMinHeight(DependencyObject obj) => (double)obj.GetValue(MinHeightProperty);

    public static void SetMinHeight(DependencyObject obj, double value) => obj.SetValue(MinHeightProperty, value);

    /// <summary>
    /// The infinite default counts as unset, and so does any value of 0 or below.
    /// </summary>
    public static readonly DependencyProperty MaxWidthProperty =
        DependencyProperty.RegisterAttached("MaxWidth", typeof(double), typeof(WindowProps), new PropertyMetadata(double.PositiveInfinity));

    public static double GetMaxWidth(DependencyObject obj) => (double)obj.GetValue(MaxWidthProperty);

    public static void SetMaxWidth(DependencyObject obj, double value) => obj.SetValue(MaxWidthProperty, value);

    public static readonly DependencyProperty MaxHeightProperty =
        DependencyProperty.RegisterAttached("MaxHeight", typeof(double), typeof(WindowProps), new PropertyMetadata(double.PositiveInfinity));

    public static double GetMaxHeight(DependencyObject obj) => (double)obj.GetValue(MaxHeightProperty);

    public static void SetMaxHeight(DependencyObject obj, double value) => obj.SetValue(MaxHeightProperty, value);

    /// <summary>
    /// Only values other than CanResize are copied, so this property cannot switch a window back to
    /// CanResize.
    /// </summary>
    public static readonly DependencyProperty ResizeModeProperty =
        DependencyProperty.RegisterAttached("ResizeMode", typeof(ResizeMode), typeof(WindowProps),
            new PropertyMetadata(ResizeMode.CanResize));

    public static ResizeMode GetResizeMode(DependencyObject obj) => (ResizeMode)obj.GetValue(ResizeModeProperty);

    public static void SetResizeMode(DependencyObject obj, ResizeMode value) => obj.SetValue(ResizeModeProperty, value);

    /// <summary>
    /// A null or empty title leaves the window's title as it is.
    /// </summary>
    public static readonly DependencyProperty TitleProperty =
        DependencyProperty.RegisterAttached("Title", typeof(string), typeof(WindowProps), new PropertyMetadata(string.Empty));

    public static string GetTitle(DependencyObject obj) => (string)obj.GetValue(TitleProperty);

    public static void SetTitle(DependencyObject obj, string value) => obj.SetValue(TitleProperty, value);

    /// <summary>
    /// Only true is copied, so false never clears a topmost flag already set on the window.
    /// </summary>
    public static readonly DependencyProperty TopMostProperty =
        DependencyProperty.RegisterAttached("TopMost", typeof(bool), typeof(WindowProps), new PropertyMetadata(false));

    public static bool GetTopMost(DependencyObject obj) => (bool)obj.GetValue(TopMostProperty);

    public static void SetTopMost(DependencyObject obj, bool value) => obj.SetValue(TopMostProperty, value);

    /// <summary>
    /// This is the extra width added while AdvancedToggle is true. It must be above 0, or toggling
    /// has no effect. It is read only when the toggle changes, so a later change to it waits for
    /// the next toggle.
    /// </summary>
    public static readonly DependencyProperty AdvancedDeltaProperty =
        DependencyProperty.RegisterAttached("AdvancedDelta", typeof(double), typeof(WindowProps), new PropertyMetadata(0.0));

    public static double GetAdvancedDelta(DependencyObject obj)
    {
        return (double)obj.GetValue(AdvancedDeltaProperty);
    }

    public static void SetAdvancedDelta(DependencyObject obj, double value)
    {
        obj.SetValue(AdvancedDeltaProperty, value);
    }

    /// <summary>
    /// The callback reads Width and AdvancedDelta when it runs. In XAML, both must be set before
    /// this property, or the first toggle returns early.
    /// </summary>
    public static readonly DependencyProperty AdvancedToggleProperty =
        DependencyProperty.RegisterAttached("AdvancedToggle", typeof(bool), typeof(WindowProps), new PropertyMetadata(false, OnAdvancedToggleChanged));

    public static bool GetAdvancedToggle(DependencyObject obj)
    {
        return (bool)obj.GetValue(AdvancedToggleProperty);
    }

    public static void SetAdvancedToggle(DependencyObject obj, bool value)
    {
        obj.SetValue(AdvancedToggleProperty, value);
    }

    private static void OnAdvancedToggleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        // Loaded is needed for the deferred path, and only FrameworkElement has it.
        if (d is not FrameworkElement element) return;

        bool isAdvanced = (bool)e.NewValue;
        double delta = GetAdvancedDelta(element);
        // With Width 600 and delta 200, turning the toggle on gives a window width of 800 and
        // turning it off gives 600.
        if (delta <= 0) return;

        double width = GetWidth(element);
        if (double.IsNaN(width)) return;

        ApplyAdvancedDelta(element, width, delta, isAdvanced);
    }

    private static void ApplyAdvancedDelta(FrameworkElement element, double baseWidth, double delta, bool isAdvanced)
    {
        // GetWindow returns null while the element is not yet in a window, for example during XAML
        // construction, so the resize then waits for Loaded.
        var window = Window.GetWindow(element);
        if (window is not null)
        {
            window.Width = isAdvanced ? baseWidth + delta : baseWidth;
        }
        else
        {
            // The handler starts as null so the lambda can refer to itself and unsubscribe after
            // one run. Each pending toggle adds its own handler with its own captured state, and
            // these run in subscription order, so the last toggle decides the width.
            RoutedEventHandler handler = null;
            handler = (_, _) =>
            {
                element.Loaded -= handler;
                var w = Window.GetWindow(element);
                if (w is not null)
                {
                    w.Width = isAdvanced ? baseWidth + delta : baseWidth;
                }
            };
            element.Loaded += handler;
        }
    }

    /// <summary>
    /// A null element or window makes this a no-op. If Width is set, this writes the base width
    /// without the delta, which undoes any widening the advanced toggle applied earlier.
    /// </summary>
    public static void ApplyToWindow(FrameworkElement element, Window window)
    {
        if (element is null || window is null) return;

        double width = GetWidth(element);
        double height = GetHeight(element);
        double minW = GetMinWidth(element);
        double minH = GetMinHeight(element);
        double maxW = GetMaxWidth(element);
        double maxH = GetMaxHeight(element);
        ResizeMode resizeMode = GetResizeMode(element);
        string title = GetTitle(element);
        bool topMost = GetTopMost(element);

        if (!double.IsNaN(width)) window.Width = width;
        if (!double.IsNaN(height)) window.Height = height;
        if (minW > 0) window.MinWidth = minW;
        if (minH > 0) window.MinHeight = minH;
        if (!double.IsInfinity(maxW) && maxW > 0) window.MaxWidth = maxW;
        if (!double.IsInfinity(maxH) && maxH > 0) window.MaxHeight = maxH;
        if (resizeMode != ResizeMode.CanResize) window.ResizeMode = resizeMode;
        if (!string.IsNullOrEmpty(title)) window.Title = title;
        if (topMost) window.Topmost = true;
    }
}
