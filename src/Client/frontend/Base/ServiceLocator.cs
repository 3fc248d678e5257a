using System;
using System.Collections.Generic;

namespace LordaTix.Base;

/// <summary>
/// 服务注册与获取
/// </summary>
public static class ServiceLocator
{
    private static readonly Dictionary<Type, object> _services = new Dictionary<Type, object>();

    public static void Register<TService, TImplementation>() where TImplementation : TService, new()
    {
        _services[typeof(TService)] = new TImplementation();
    }

    public static TService Get<TService>()
    {
        return _services.TryGetValue(typeof(TService), out object service) ? (TService)service : default;
    }
}
