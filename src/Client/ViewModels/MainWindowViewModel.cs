/*
 * Drives the main window of a VPN dialer: it loads the node list, filters it by search text,
 * province and hybrid mode into the bound FilteredNodes collection, and dials or hangs up a
 * Windows RAS connection for the chosen node. The constructor wires the commands, subscribes to
 * model property changes and calls Initialize, which reads the gateway and user details, detects
 * an existing tunnel, loads nodes and fetches the IP before starting a 500 ms timer. Dialing runs
 * through Connect, SelectRandomNode and Ras, and the dialer's events report progress back on the
 * UI dispatcher. The timer notices a tunnel that has gone away and runs the configured disconnect
 * action. State shared across these paths is _nodes, the current _node and _dialer, and the retry
 * counter _reconnCount.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using LordaTix.Base;
using LordaTix.Models;
using LordaTix.Service;
using DotRas;
using System.Net;

namespace LordaTix.ViewModels
{
    /// <summary>
    /// 主窗口视图模型
    /// 包含后台自动刷新IP等表信息
    /// </summary>
    class MainWindowViewModel
    {
        private readonly IMessageService _messageService; // 消息框服务

        /// <summary>
        /// The dialer for the current attempt; Ras replaces it on every dial, and DisposeDialer
        /// detaches its event handlers.
        /// </summary>
        private RasDialer? _dialer; // 拨号器
        /// <summary>
        /// Handle returned by DialAsync; it is only assigned, never read, in this class.
        /// </summary>
        private RasHandle? _dialHandle; // 拨号句柄
        /// <summary>
        /// Node that Ras dials, set by SelectRandomNode; it can be one of the checked node's subs
        /// rather than the checked node itself, and automatic redials reuse it.
        /// </summary>
        private NodeInfo? _node; // 当前拨号节点
        /// <summary>
        /// Automatic redials since the last successful dial; OnDialCompleted resets it on success
        /// and ProcessDisconnectAction compares it with ReconnectCount.
        /// </summary>
        private int _reconnCount; // 重连次数
        /// <summary>
        /// A DispatcherTimer raises Tick on the UI thread, so CheckNodeConnect can touch the model
        /// directly.
        /// </summary>
        private DispatcherTimer _timer; // 后台检测定时器

        /// <summary>
        /// Gateway address used to pick the adapter to enable or disable; an empty value turns both
        /// actions into no-ops.
        /// </summary>
        private string _gateway = string.Empty; // 本地网关
        /// <summary>
        /// Chooses the RAS strategy in Ras: exact, case-sensitive matches of "PPTP", "L2TP" and
        /// "SSTP" select those, and any other value dials IKEv2.
        /// </summary>
        private string _dialType = "L2TP"; // 拨号方式

        /// <summary>
        /// Full list from the last successful load; FilteredNodes holds references to these same
        /// objects, so Checked and Sn set through the view live here too.
        /// </summary>
        private List<NodeInfo> _nodes = new List<NodeInfo>();
        /// <summary>
        /// Always starts with "全部" (all) and "本省" (this province), followed by each distinct
        /// province in first-seen order.
        /// </summary>
        private List<string> _provinceList = new List<string>();
        private string _selectedProvince = "全部";

        // 当前视图内容
        public MainWindowModel mainWindowModel { set; get; } = new MainWindowModel();

        /// <summary>
        /// 连接命令[绑定连接按钮]
        /// </summary>
        public CommandBase ConnectCommand { get; set; }
        /// <summary>
        ///  刷新节点命令[绑定刷新节点按钮]
        /// </summary>
        public CommandBase RefreshNodesCommand { get; set; }
        /// <summary>
        /// 刷新IP命令[绑定刷新IP按钮]
        /// </summary>
        public CommandBase RefreshIpCommand { get; set; }
        /// <summary>
        /// 启用网卡命令[绑定启用网卡按钮]
        /// </summary>
        public CommandBase EnableNetworkCommand { get; set; }
        /// <summary>
        /// 关闭窗口命令[绑定关闭窗口按钮]
        /// </summary>
        public CommandBase CloseCommand { get; set; }
        /// <summary>
        /// 最小化窗口命令[绑定最小化窗口按钮]
        /// </summary>
        public CommandBase MinimizeCommand { get; set; }

        /// <summary>
        /// 搜索框过滤节点命令[绑定搜索框输入事件]
        /// </summary>
        public AsyncCommandBase SearchCommand { get; set; }

        /// <summary>
        /// 省份列表
        /// </summary>
        public ObservableCollection<string> Provinces { get; set; } = new ObservableCollection<string>();

        /// <summary>
        /// 当前选择的省份
        /// </summary>
        public string SelectedProvince
        {
            // The setter reapplies the filter at once; InitNodes writes the field directly and
            // filters once itself.
            get => _selectedProvince;
            set
            {
                _selectedProvince = value;
                ApplyNodeFilter();
            }
        }


        public MainWindowViewModel(IMessageService messageService)
        {
            _messageService = messageService;

            // 绑定命令
            ConnectCommand = new CommandBase(async () => await Connect());
            RefreshNodesCommand = new CommandBase(async () => await RefreshNodes());
            RefreshIpCommand = new CommandBase(async () => await RefreshIp());
            EnableNetworkCommand = new CommandBase(() => EnableNetwork());
            CloseCommand = new CommandBase(async () => await CloseWindow());
            // Minimizing acts on the application's main window directly rather than through the
            // model.
            MinimizeCommand = new CommandBase(() => Application.Current.MainWindow.WindowState = WindowState.Minimized);
            SearchCommand = new AsyncCommandBase(() => Search(), null);

            // 属性变更通知
            mainWindowModel.PropertyChanged += OnPropertyChanged;

            //定时检测后台连接状态
            _timer = new DispatcherTimer
            {
                Interval = TimeSpan.FromMilliseconds(500)
            };
            // The handler is attached now, but the timer is only started at the end of Initialize,
            // so no checks run before nodes are loaded.
            _timer.Tick += CheckNodeConnect;

            // 启动路由
            Initialize();
        }

        /// <summary>
        /// 路由器初始化
        /// </summary>
        private async void Initialize()
        {
            // Initialize is async void and is called without await, so the constructor returns
            // before nodes load; any exception, for example from GetGateway, is swallowed and
            // skips the remaining steps, including starting the timer.
            try
            {
                // 获取本地网关
                _gateway = NetworkAdapterService.GetGateway();

                // 用户登录时才执行
                if (LoginAPI.CurrentUser != null)
                {
                    // The product name is appended only when ShowProductName is set; user "abc"
                    // with product "X" gives "帐号：abc [X] ".
                    mainWindowModel.UserText = $"帐号：{LoginAPI.CurrentUser.user}{(AppConfig.Instance.ShowProductName ? $" [{LoginAPI.CurrentUser.product_name}] " : string.Empty)}";
                    mainWindowModel.ExpireText = $"到期：{LoginAPI.CurrentUser.EndTime}";
                    mainWindowModel.MaxConnText = $"最大连接数：{LoginAPI.CurrentUser.max_conn}";
                }

                // 如果隧道还在连接则点亮连接复选框
                if (FindVpnExists())
                {
                    // A tunnel found from an earlier session is adopted as connected, so the next
                    // Connect command hangs it up instead of dialing.
                    mainWindowModel.StatusText = "发现已连接节点，已自动识别";
                    mainWindowModel.IsConnected = true;
                }

                await InitNodes();
                await RefreshIp();
                _timer.Start();

            }
            catch (Exception) { }
        }

        /// <summary>
        /// 加载节点
        /// </summary>
        private async Task InitNodes()
        {
            try
            {
                // If this call throws, the catch runs before _nodes is cleared, so the previous
                // list and selections stay in place.
                var nodeInfos = await GetNodes.GetNodesAsync();
                // Checked names are captured before clearing so a reload keeps the user's
                // selection; matching is by ename, so every reloaded node sharing a checked ename
                // becomes checked.
                var favorites = _nodes.Where(p => p.Checked).Select(p => p.ename).ToList();

                _nodes.Clear();
                _provinceList.Clear();
                _provinceList.Add("全部");
                _provinceList.Add("本省");

                for (var i = 0; i < nodeInfos.Count; i++)
                {
                    var node = nodeInfos[i];

                    // Index is the position in the downloaded list; Sn starts 1-based here and is
                    // renumbered by ApplyNodeFilter.
                    node.Index = i;
                    node.Sn = i + 1;

                    if (favorites.Contains(node.ename))
                    {
                        node.Checked = true;
                    }

                    // Each province is added once, in order of first appearance: provinces A, B, A
                    // give 全部, 本省, A, B.
                    if (!_provinceList.Contains(node.province))
                    {
                        _provinceList.Add(node.province);
                    }

                    _nodes.Add(node);
                }

                // The current selection is copied before Provinces is rebuilt, then checked
                // against the new list.
                var selectedProvince = _selectedProvince;

                Provinces.Clear();

                foreach (var province in _provinceList)
                {
                    Provinces.Add(province);
                }

                // A province that no longer appears, or an empty one, falls back to 全部.
                if (string.IsNullOrEmpty(selectedProvince) || !Provinces.Contains(selectedProvince))
                    selectedProvince = "全部";

                // Writing the field rather than the property avoids a second filter pass before
                // the explicit call below.
                _selectedProvince = selectedProvince;

                ApplyNodeFilter();
            }
            catch (Exception ex)
            {
                MessageBox.Show("节点加载失败：" + ex.Message);
            }
        }

        /// <summary>
        /// Rebuilds FilteredNodes from _nodes; a node is shown only if it passes the keyword,
        /// province and hybrid tests in turn, and shown nodes are renumbered 1, 2, 3… so Sn has no
        /// gaps.
        /// </summary>
        private void ApplyNodeFilter()
        {
            mainWindowModel.FilteredNodes.Clear();

            // Null search text counts as empty, and surrounding spaces are ignored.
            var keyword = mainWindowModel.SearchText?.Trim() ?? string.Empty;
            var province = string.IsNullOrEmpty(_selectedProvince) ? "全部" : _selectedProvince;

            var index = 1;
            foreach (var node in _nodes)
            {
                // The keyword must occur in Name or ename; string.IndexOf(string) is
                // case-sensitive and culture-sensitive, and an empty keyword skips the test.
                if (!string.IsNullOrEmpty(keyword)
                    && node.Name.IndexOf(keyword) == -1
                    && node.ename.IndexOf(keyword) == -1)
                {
                    continue;
                }

                // 全部 passes every node; otherwise the province must match exactly, except that 本省
                // also passes nodes with hybrid == 1. With 本省, a node in province X with hybrid 1
                // passes, and with hybrid 0 it is dropped.
                if (province != "全部"
                    && node.province != province
                    && (province != "本省" || node.hybrid != 1))
                {
                    continue;
                }

                // HybridMode hides every hybrid == 1 node, so combined with 本省 it leaves only
                // nodes whose province string equals 本省 itself.
                if (mainWindowModel.HybridMode && node.hybrid == 1)
                {
                    continue;
                }

                // Sn is written on the shared node objects, so it reflects only the most recent
                // filter.
                node.Sn = index;
                mainWindowModel.FilteredNodes.Add(node);
                index++;
            }
        }

        public void ApplyNodeFilterPublic()
        {
            ApplyNodeFilter();
        }

        /// <summary>
        /// 刷新节点
        /// </summary>
        private async Task RefreshNodes()
        {
            await InitNodes();
        }

        /// <summary>
        /// Selection is frozen while connected. When HybridMode is off, every visible node is
        /// unchecked first, so a visible node always ends up checked (single choice); in HybridMode
        /// each click toggles just that node, allowing several.
        /// </summary>
        public void SelectNode(NodeInfo model)
        {
            if (mainWindowModel.IsConnected)
            {
                return;
            }

            // Only visible nodes are cleared here; hidden nodes keep their flags, but
            // SelectRandomNode ignores them.
            if (mainWindowModel.HybridMode == false)
            {
                foreach (var item in mainWindowModel.FilteredNodes)
                {
                    item.Checked = false;
                }
            }

            model.Checked = !model.Checked;
        }

        public void SelectAllNodes(bool isSelected)
        {
            // Select-all is refused while a tunnel is up and affects only nodes that pass the
            // current filter.
            if (mainWindowModel.IsConnected)
            {
                MessageBox.Show("隧道激活中，无法操作配置！");
                return;
            }

            foreach (var item in mainWindowModel.FilteredNodes)
            {
                item.Checked = isSelected;
            }
        }

        /// <summary>
        /// 雨滴模式选择节点
        /// </summary>
        private bool SelectRandomNode()
        {
            // Only checked nodes in the current filtered view are candidates, so changing the
            // filter changes what can be dialed.
            var selectedNodes = mainWindowModel.FilteredNodes
                .Where(p => p.Checked)
                .ToList();

            if (selectedNodes.Count == 0)
            {
                System.Windows.MessageBox.Show("请先选择线路");
                return false;
            }

            NodeInfo? selectedNode;
            // With several checked nodes, one is picked uniformly at random.
            if (selectedNodes.Count > 1)
            {
                var rand = new Random();
                selectedNode = selectedNodes[rand.Next(0, selectedNodes.Count)];
            }
            else
            {
                selectedNode = selectedNodes[0];
            }

            // When the pick has subs, their order is shuffled in place, which permanently reorders
            // the node's array, and the first sub found in the full _nodes list with online == 1
            // replaces it; if none is online, the picked node itself is dialed.
            if (selectedNode.subs != null && selectedNode.subs.Length > 0)
            {
                Shuffle(selectedNode.subs);

                foreach (var subName in selectedNode.subs)
                {
                    var subNode = _nodes.FirstOrDefault(p => p.ename == subName);
                    if (subNode != null && subNode.online == 1)
                    {
                        selectedNode = subNode;
                        break;
                    }
                }
            }

            // It returns false only when nothing is checked; otherwise _node is always set for
            // Ras.
            _node = selectedNode;
            return true;
        }

        /// <summary>
        /// Fisher–Yates shuffle: each position n, from the end down to 1, swaps with a random k in
        /// 0..n. For length 3, n = 2 draws k from 0–2, then n = 1 draws k from 0–1.
        /// </summary>
        private void Shuffle<T>(T[] nodes)
        {
            var rand = new Random();
            for (int n = nodes.Length - 1; n > 0; --n)
            {
                int k = rand.Next(0, n + 1);
                T temp = nodes[n];
                nodes[n] = nodes[k];
                nodes[k] = temp;
            }
        }





        //*& 连接隧道
        //*&-------------------------------------------------------------------------------------------------





        /// <summary>
        /// 判断隧道是否已经建立
        /// </summary>
        private bool FindVpnExists()
        {
            // The tunnel counts as up if any active RAS connection's entry name starts with the
            // configured prefix; any exception reports false, which the timer reads as
            // disconnected.
            try
            {
                var vpnConnections = RasConnection.GetActiveConnections();
                if (vpnConnections == null || vpnConnections.Count == 0)
                {
                    return false;
                }

                foreach (var item in vpnConnections)
                {
                    if (item.EntryName.StartsWith(AppConfig.Instance.EntryNamePrefix))
                    {
                        return true;
                    }
                }
            }
            catch
            {
                // ignored
            }

            return false;
        }

        /// <summary>
        /// 开始连接线路
        /// </summary>
        private void Ras()
        {
            // Without a chosen node nothing is dialed, and Connect still leaves IsConnecting set.
            if (_node == null) return;

            var userName = LoginAPI.CurrentUser?.user ?? string.Empty;

            // Next(999) adds a number from 0 to 998, so successive dials usually use different
            // entry names.
            var entryName = $"{AppConfig.Instance.EntryNamePrefix}{_node.Name}({new Random().Next(999)}";

            //创建VPN连接
            using (var rasPhoneBook = new RasPhoneBook())
            {
                //打开acs连接本
                rasPhoneBook.Open(RasPhoneBook.GetPhoneBookPath(RasPhoneBookType.AllUsers));
                // Any entry with the same name is removed first so the new one can be added under
                // that name.
                if (rasPhoneBook.Entries.Contains(entryName))
                {
                    rasPhoneBook.Entries.Remove(entryName);
                }

                RasEntry? rasEntry;

                // The dial type also chooses the server address: PPTP and L2TP dial ip, SSTP dials
                // SstpHost, and IKEv2 dials Host.
                if (_dialType.Equals("PPTP"))
                {
                    rasEntry = RasEntry.CreateVpnEntry(
                        entryName,
                        _node.ip,
                        RasVpnStrategy.PptpOnly,
                        RasDevice.GetDeviceByName("(PPTP)", RasDeviceType.Vpn));
                }
                else if (_dialType.Equals("L2TP"))
                {
                    rasEntry = RasEntry.CreateVpnEntry(
                        entryName,
                        _node.ip,
                        RasVpnStrategy.L2tpOnly,
                        RasDevice.GetDeviceByName("(L2TP)", RasDeviceType.Vpn));

                }
                else if (_dialType.Equals("SSTP"))
                {
                    rasEntry = RasEntry.CreateVpnEntry(
                        entryName,
                        _node.SstpHost!,
                        RasVpnStrategy.sstpOnly,
                        RasDevice.GetDeviceByName("(SSTP)", RasDeviceType.Vpn));
                }
                else
                {
                    // For IKEv2 only, the account gets an "@" suffix from 0 to 9998, so repeated
                    // dials send different user names.
                    userName += $"@{new Random().Next(9999)}";
                    rasEntry = RasEntry.CreateVpnEntry(
                        entryName,
                        _node.Host,
                        RasVpnStrategy.IkeV2Only,
                        RasDevice.GetDeviceByName("(IKEv2)", RasDeviceType.Vpn));
                }

                // Options are set before the entry is added to the phonebook, so the saved entry
                // carries them.
                rasEntry.Options.PreviewDomain = false;
                rasEntry.Options.ShowDialingProgress = false;
                rasEntry.Options.PromoteAlternates = false;
                rasEntry.EncryptionType = RasEncryptionType.Optional;

                rasPhoneBook.Entries.Add(rasEntry);
            }


            // Detaching the old dialer's handlers stops its late events from updating this view
            // model.
            DisposeDialer(); // 清除上一次拨号器，以便创建新的拨号器

            // The dialer targets the entry just written to the all-users phonebook; without a
            // logged-in user both credentials are empty strings.
            _dialer = new RasDialer
            {
                EntryName = entryName,
                PhoneBookPath = RasPhoneBook.GetPhoneBookPath(RasPhoneBookType.AllUsers),
                Credentials = new NetworkCredential(
                   userName,
                   LoginAPI.CurrentUser?.passwd ?? string.Empty)
            };
            // 状态改变通知
            _dialer.StateChanged += OnStateChanged;
            // 拨号结束通知
            _dialer.DialCompleted += OnDialCompleted;
            // DialAsync returns at once; progress and the outcome arrive only through StateChanged
            // and DialCompleted.
            _dialHandle = _dialer.DialAsync();

        }

        /// <summary>
        /// Does nothing when there is no dialer; otherwise it unsubscribes both handlers and drops
        /// the reference.
        /// </summary>
        private void DisposeDialer()
        {
            if (_dialer != null)
            {
                _dialer.StateChanged -= OnStateChanged;
                _dialer.DialCompleted -= OnDialCompleted;
                _dialer = null;
            }
        }

        /// <summary>
        /// 关闭隧道
        /// </summary>
        private void DisconnectVpn()
        {
            // Cancels a dial in progress, then hangs up and deletes every phonebook entry with the
            // prefix, including ones left by earlier sessions; exceptions are swallowed, so a
            // failure partway leaves later entries in place.
            try
            {
                if (_dialer != null && _dialer.IsBusy)
                {
                    _dialer.DialAsyncCancel();
                }

                using var rasPhoneBook = new RasPhoneBook();
                rasPhoneBook.Open(RasPhoneBook.GetPhoneBookPath(RasPhoneBookType.AllUsers));

                // Names are collected and removed after the loop so that the Entries collection is
                // not changed while it is being enumerated.
                var entries = new List<string>();
                foreach (RasEntry entry in rasPhoneBook.Entries)
                {
                    if (!entry.Name.StartsWith(AppConfig.Instance.EntryNamePrefix))
                    {
                        continue;
                    }
                    // An entry that isn't currently connected gives null here; it is still
                    // deleted.
                    RasConnection? conn = RasConnection.GetActiveConnectionByName(entry.Name, RasPhoneBook.GetPhoneBookPath(RasPhoneBookType.AllUsers));
                    conn?.HangUp();
                    entries.Add(entry.Name);
                }

                entries.ForEach(name => rasPhoneBook.Entries.Remove(name));
                DisposeDialer();
            }
            catch (Exception) { }
        }

        private void OnStateChanged(object? sender, DotRas.StateChangedEventArgs e)
        {
            try
            {
                // States reported as Unknown leave the status text unchanged.
                if (e.State.ToString() == "Unknown")
                {
                    return;
                }

                // Three PPP stages get descriptive text; any other state is shown by its enum
                // name.
                var statusText = e.State switch
                {
                    RasConnectionState.PppProjecting => "隧道扩展协议交涉",
                    RasConnectionState.PppLcpConfigure => "PPP链路协议配置",
                    RasConnectionState.PppLcpEcho => "向服务器发送Echo请求消息测试连通性",
                    _ => e.State.ToString()
                };
                // A nonzero error code replaces the state text with the code and the error
                // message.
                if (e.ErrorCode != 0)
                {
                    statusText = $"隧道拨号错误{e.ErrorCode}：{e.ErrorMessage}";
                }
                // The update is posted to the dispatcher so the UI-bound model is changed on the
                // UI thread.
                Application.Current.Dispatcher.InvokeAsync(() => mainWindowModel.StatusText = statusText);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// 拨号连接完成，连接成功或连接失败执行
        /// </summary>
        private void OnDialCompleted(object? sender, DialCompletedEventArgs e)
        {
            //防止出现线程错误，ui必须用相同的线程来调用，这里是到主线程中执行
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                try
                {
                    // Only here, after a successful dial, does IsConnected become true through
                    // dialing.
                    if (e.Connected)
                    {
                        mainWindowModel.StatusText = "隧道已连接";
                        mainWindowModel.IsConnected = true;
                        mainWindowModel.IsConnecting = false;
                        // Resetting the counter gives the next drop the full ReconnectCount of
                        // retries.
                        _reconnCount = 0; // 重置重连次数
                        // The IP refresh is started without awaiting it, so the status and
                        // minimize steps do not wait for the lookup.
                        RefreshIp();

                        // 是否最小化窗口
                        if (mainWindowModel.MinimizeOnConnect)
                        {
                            Application.Current.MainWindow.WindowState = WindowState.Minimized;
                        }
                    }
                    else
                    {
                        string? errMsg;

                        // Cancelled is checked before TimedOut and Error, so a user cancel is
                        // reported as a cancel.
                        if (e.Cancelled)
                        {
                            errMsg = "隧道已被取消";
                        }
                        else if (e.TimedOut)
                        {
                            errMsg = "连接超时";
                        }
                        else if (e.Error != null)
                        {
                            errMsg = $"连接错误:{e.Error.Message}";
                        }
                        else
                        {
                            errMsg = "连接失败，请重试";
                        }

                        mainWindowModel.StatusText = errMsg;
                        mainWindowModel.IsConnecting = false;

                        // A failed dial is cleaned up on a worker thread (hang up and remove
                        // prefixed entries); IsConnected is left as it was.
                        Task.Run(() => DisconnectVpn());
                    }
                }
                catch (Exception)
                {
                    mainWindowModel.StatusText = "连接时发生未知错误";
                    mainWindowModel.IsConnecting = false;
                }
            });
        }





        /// <summary>
        /// 连接或断开隧道
        /// </summary>
        private async Task Connect()
        {
            // 检测正在连接状态节点
            if (mainWindowModel.IsConnecting)
            {
                // Clicks are ignored while a dial is in flight; IsConnecting stays true until
                // DialCompleted, an error path, or a disconnect clears it.
                return;
            }

            mainWindowModel.IsConnecting = true;

            // 如果VPN从代码中还未建立则--
            if (!FindVpnExists())
            {
                // 检测用户选择的节点，然后从分组中得到真实节点
                if (!SelectRandomNode())
                {
                    // 如果用户未选择线路则重置拨号界面状态
                    mainWindowModel.IsConnecting = false;
                    return;
                }

                // Errors from building the entry or the dialer, such as a failed device lookup or
                // phonebook write, reset the connecting state here.
                try
                {
                    // 创建VPN拨号
                    Ras();
                }
                catch (Exception)
                {
                    // 如果产生错误则重置拨号界面状态
                    mainWindowModel.StatusText = "连接失败，请重试";
                    mainWindowModel.IsConnecting = false;
                }

            }
            else // --否则断开隧道
            {
                // Hang-up runs on a worker thread; the flags are reset only after it finishes.
                await Task.Run(DisconnectVpn);
                mainWindowModel.IsConnected = false;
                mainWindowModel.StatusText = "已经断开隧道";
                mainWindowModel.IsConnecting = false;
            }
        }





        /// <summary>
        /// 更新IP地址及归属地
        /// </summary>
        private async Task RefreshIp()
        {
            // Lookup failures are swallowed and leave the previous IP text in place.
            try
            {
                var data = await IPLocation.GetIpInfoAsync();

                // Results are posted to the dispatcher so the update runs on the UI thread
                // whichever thread resumes after the await.
                Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    mainWindowModel.IpText = data.ip;
                    mainWindowModel.IpLocation = data.name;
                });

            }
            catch (Exception) { }
        }

        /// <summary>
        /// 启用网卡
        /// </summary>
        private void EnableNetwork()
        {
            if (!string.IsNullOrEmpty(_gateway))
            {
                NetworkAdapterService.EnableNetworkInterface(_gateway);
            }
        }

        public void SetDialType(string dialType)
        {
            // Takes effect on the next call to Ras; a dial already under way keeps its type.
            _dialType = dialType;
        }

        /// <summary>
        /// 切换左侧菜单页面
        /// </summary>
        public void ChangePage(int index)
        {
            mainWindowModel.PageIndex = index;
        }

        /// <summary>
        /// 退出关闭软件
        /// </summary>
        public async Task CloseWindow()
        {
            // 如果隧道还在连接则提示是否要关闭隧道
            if (FindVpnExists())
            {
                // Choosing No keeps the application running with the tunnel up; Yes hangs up and
                // removes the entries on the UI thread before shutdown.
                if (MessageBox.Show("关闭窗口将会话隧道！确定要关闭软件？", "温馨提示", MessageBoxButton.YesNo,
                        MessageBoxImage.Question) == MessageBoxResult.No)
                {
                    return;
                }

                DisconnectVpn();
            }

            _timer.Stop();
            Application.Current.Shutdown();
        }

        /// <summary>
        /// 搜索框事件
        /// </summary>
        private async Task Search()
        {
            // The filtering runs synchronously, so the returned task is already complete.
            ApplyNodeFilter();
        }

        /// <summary>
        /// 属性变换时被调用
        /// </summary>
        private void OnPropertyChanged(object? s, PropertyChangedEventArgs e)
        {
            // SearchText and HybridMode changes refilter here; province changes do so through the
            // SelectedProvince setter.
            if (e.PropertyName == nameof(MainWindowModel.SearchText) || e.PropertyName == nameof(MainWindowModel.HybridMode))
            {
                ApplyNodeFilter();
            }
        }

        /// <summary>
        /// 后台检测服务连接状态
        /// </summary>
        private async void CheckNodeConnect(object? sender, EventArgs e)
        {
            // Runs every 500 ms; because the handler is async void, it returns at the await, and
            // another tick can start before this one finishes.
            try
            {
                // The RAS query runs on a worker thread to keep the UI responsive.
                var vpnExists = await Task.Run(() => FindVpnExists());
                // Only a change from connected to no tunnel triggers the forced action;
                // IsConnected becomes false, so later ticks don't repeat it.
                if (!vpnExists && mainWindowModel.IsConnected)
                {
                    ProcessDisconnectAction(true);
                }

                // While the location still shows the "正在获取..." placeholder, every tick tries the
                // lookup again.
                if (mainWindowModel.IpLocation == "正在获取...")
                {
                    _ = RefreshIp();
                }

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 变更连接状态
        /// </summary>
        private void ProcessDisconnectAction(bool isForce)
        {
            // 变更状态为隧道已断开
            mainWindowModel.StatusText = "隧道已断开";
            // With isForce false, only the status, flags and IP are updated; the configured action
            // runs only for forced disconnects.
            mainWindowModel.IsConnected = false;
            mainWindowModel.IsConnecting = false;

            // 刷新IP
            RefreshIp();

            if (!isForce)
            {
                return;
            }

            // DisconnectAction 1 disables the local adapter, 2 redials, and 3 kills processes; any
            // other value does nothing more.
            switch (mainWindowModel.DisconnectAction)
            {
                // 禁用本地网卡
                case 1:
                    if (!string.IsNullOrEmpty(_gateway))
                    {
                        NetworkAdapterService.DisableNetworkInterface(_gateway);
                    }

                    break;
                // 重连线路
                case 2:
                    // Redials reuse the last _node without selecting again; each attempt
                    // increments the counter, so ReconnectCount 3 allows three attempts until a
                    // successful dial resets it.
                    if (_reconnCount < mainWindowModel.ReconnectCount)
                    {
                        _reconnCount++;
                        mainWindowModel.StatusText = $"隧道已断开,重连尝试[{_reconnCount + 1}]";
                        // IsConnecting blocks the Connect command while the redial runs.
                        mainWindowModel.IsConnecting = true;
                        try
                        {
                            Ras();
                        }
                        catch (Exception)
                        {
                            mainWindowModel.StatusText = "隧道连接异常";
                            mainWindowModel.IsConnecting = false;
                        }
                    }
                    break;
                // 杀死进程
                case 3:
                    if (!string.IsNullOrEmpty(mainWindowModel.KillProcesses))
                    {
                        // Names may be separated by "|" or ","; empty pieces are dropped and each
                        // name is trimmed, so "a|,b" gives "a" and "b".
                        var killProcesses = mainWindowModel.KillProcesses.Split(new[] { "|", "," }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (var proName in killProcesses)
                        {
                            // Each name is handled inside its own try, so a failure on one name
                            // does not stop the remaining names.
                            try
                            {
                                var processArr = System.Diagnostics.Process.GetProcessesByName(proName.Trim());
                                for (var j = 0; j < processArr.Length; j++)
                                {
                                    processArr[j].Kill();
                                    break; // 只杀死一个
                                }
                            }
                            catch
                            {
                                // ignored
                            }
                        }
                    }
                    break;
            }
        }
    }
}
