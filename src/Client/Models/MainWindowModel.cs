using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace LordaTix.Models
{
    /// <summary>
    /// 主窗口数据
    /// </summary>
    public class MainWindowModel : INotifyPropertyChanged
    {
        private bool _isConnected;
        private bool _isConnecting;
        private string _statusText = string.Empty;
        private string _userText = string.Empty;
        private string _expireText = string.Empty;
        private string _maxConnText = string.Empty;
        private string _ipText = string.Empty;
        private string _ipLocation = "正在获取...";
        private string _searchText = string.Empty;
        private bool _hybridMode;
        private bool _minimizeOnConnect;
        private int _disconnectAction;
        private int _reconnectCount;
        private string _killProcesses = string.Empty;
        private int _pageIndex;

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsConnected { get => _isConnected; set => Set(ref _isConnected, value); }
        public bool IsConnecting { get => _isConnecting; set => Set(ref _isConnecting, value); }
        public string StatusText { get => _statusText; set => Set(ref _statusText, value); }
        public string UserText { get => _userText; set => Set(ref _userText, value); }
        public string ExpireText { get => _expireText; set => Set(ref _expireText, value); }
        public string MaxConnText { get => _maxConnText; set => Set(ref _maxConnText, value); }
        public string IpText { get => _ipText; set => Set(ref _ipText, value); }
        public string IpLocation { get => _ipLocation; set => Set(ref _ipLocation, value); }
        public string SearchText { get => _searchText; set => Set(ref _searchText, value); }

        /// <summary>
        /// 多选模式（全选框）
        /// </summary>
        public bool HybridMode { get => _hybridMode; set => Set(ref _hybridMode, value); }
        /// <summary>
        /// 连接后最小化
        /// </summary>
        public bool MinimizeOnConnect { get => _minimizeOnConnect; set => Set(ref _minimizeOnConnect, value); }
        /// <summary>
        /// 断开后动作：0 无，1 禁用网卡，2 重连，3 结束进程
        /// </summary>
        public int DisconnectAction { get => _disconnectAction; set => Set(ref _disconnectAction, value); }
        public int ReconnectCount { get => _reconnectCount; set => Set(ref _reconnectCount, value); }
        /// <summary>
        /// 断开后结束的进程，以 | 或 , 分隔
        /// </summary>
        public string KillProcesses { get => _killProcesses; set => Set(ref _killProcesses, value); }
        /// <summary>
        /// 左侧菜单选中的页面
        /// </summary>
        public int PageIndex { get => _pageIndex; set => Set(ref _pageIndex, value); }

        public ObservableCollection<NodeInfo> FilteredNodes { get; } = new ObservableCollection<NodeInfo>();

        private void Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return;
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
