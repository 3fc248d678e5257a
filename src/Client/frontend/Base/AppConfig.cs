using System;
using System.IO;
using Newtonsoft.Json;

namespace LordaTix.Base;

/// <summary>
/// 程序设置，读取程序目录下的 appconfig.json
/// </summary>
public class AppConfig
{
    public static AppConfig Instance { get; } = JsonConvert.DeserializeObject<AppConfig>(
        File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "appconfig.json")));

    public string MutexName { get; set; }
    public string MutexPropName { get; set; }
    public string Version { get; set; }
    public string AppName { get; set; }
    public bool ShowProductName { get; set; }
    public string EntryNamePrefix { get; set; }

    /// <summary>
    /// 服务商接口地址
    /// </summary>
    public string ApiUrl { get; set; }

    /// <summary>
    /// 用户数据目录
    /// </summary>
    public string AppDataDir { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "LordaTix");

    /// <summary>
    /// 记住的登录信息文件
    /// </summary>
    public string loginInfoPath => Path.Combine(AppDataDir, "login.dat");
}
