using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Markup;
using Newtonsoft.Json.Linq;

namespace LordaTix.Base;

/// <summary>
/// JSON 动态加载视图：读取程序目录下 views/名称.json 中的 XAML
/// </summary>
public static class DynamicViewLoader
{
    private static readonly Dictionary<string, Action<FrameworkElement, object>> _handlers = new Dictionary<string, Action<FrameworkElement, object>>();

    /// <summary>
    /// 注册视图加载后的处理
    /// </summary>
    public static void RegisterHandler(string name, Action<FrameworkElement, object> handler)
    {
        _handlers[name] = handler;
    }

    /// <summary>
    /// 加载视图到窗口，没有视图文件时返回 false
    /// </summary>
    public static bool TryLoadView(Window window, string name, object viewModel)
    {
        string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "views", name + ".json");
        if (!File.Exists(path))
        {
            return false;
        }

        JObject json = JObject.Parse(File.ReadAllText(path));
        string xaml = string.Join("\n", json["xaml"].Values<string>());
        FrameworkElement view = (FrameworkElement)XamlReader.Parse(xaml);

        window.Content = view;
        window.DataContext = viewModel;
        WindowProps.ApplyToWindow(view, window);

        if (_handlers.TryGetValue(name, out var handler))
        {
            handler(view, viewModel);
        }
        return true;
    }
}
