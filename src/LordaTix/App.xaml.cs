using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Navigation;
using LordaTix.Service;
using LordaTix.Models;
using LordaTix.Views;
using LordaTix.ViewModels;
using System.Windows.Controls;
using LordaTix.Base;
using System.Runtime.InteropServices;
using System.Threading;
using System.Diagnostics;
using System.Net;

namespace LordaTix
{
    public partial class App : Application
    {
        [DllImport("user32.dll", SetLastError = false)]
        private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);
        [DllImport("user32.dll", SetLastError = false)]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        private Mutex _mutex = null;

        /// <summary>
        /// 程序启动时的初始化
        /// </summary>
        /// <param name="e"></param>
        protected override async void OnStartup(StartupEventArgs e)
        {
            // The file scheme is registered before any view or service is created, so every later
            // WebRequest for a file URI goes through CustomerWebRequestCreator.
            WebRequest.RegisterPrefix("file", new CustomerWebRequestCreator());

            EventManager.RegisterClassHandler(
                 typeof(Hyperlink),
                 Hyperlink.RequestNavigateEvent,
                 new RequestNavigateEventHandler((s, args) =>
                 {
                     // UseShellExecute is required so the URI opens in the default browser rather
                     // than being run as an executable path.
                     Process.Start(new ProcessStartInfo(args.Uri.AbsoluteUri) { UseShellExecute = true });
                     // Marking the event handled stops WPF from trying to navigate the hosting
                     // frame or window to the link.
                     args.Handled = true;
                 }));

            AppConfig appConfig = AppConfig.Instance;
            RegisterServices();

            // A second instance shuts down here before base.OnStartup, any view handler
            // registration or the update check runs.
            if (!IsFirstInstance(appConfig.MutexName, appConfig.MutexPropName))
            {
                this.Shutdown();
                return;
            }

            base.OnStartup(e);

            DynamicViewLoader.RegisterHandler("LoginView", (view, viewModel) =>
            {
                PasswordBoxBinding.HandleDynamicPasswordBoxes(view, viewModel, new V8XorHandler());
            });
            DynamicViewLoader.RegisterHandler("MainWindow", (view, viewModel) =>
            {
                if (!(viewModel is MainWindowViewModel mainVm)) return;

                // 节点列表点击
                if (view.FindName("listView1") is DataGrid listView1)
                {
                    listView1.MouseLeftButtonUp += (s, args) =>
                    {
                        if (listView1.SelectedItem is NodeInfo selectedNode)
                        {
                            mainVm.SelectNode(selectedNode);
                            listView1.Items.Refresh();
                        }
                    };
                }

                // 全选框 CheckBox
                if (view.FindName("AllSelect") is CheckBox allSelect)
                {
                    allSelect.Checked += (s, args) =>
                    {
                        // While connected the check is undone at once. Setting IsChecked back to
                        // false raises Unchecked, which clears every filtered node and hides the
                        // choice column.
                        if (mainVm.mainWindowModel.IsConnected)
                        {
                            MessageBox.Show(Constant.Tips);
                            allSelect.IsChecked = false;
                            return;
                        }
                        if (view.FindName("ColumnChoice") is DataGridColumn column)
                        {
                            column.Visibility = Visibility.Visible;
                        }
                        mainVm.ApplyNodeFilterPublic();
                        if (view.FindName("listView1") is DataGrid grid) grid.Items.Refresh();
                    };

                    allSelect.Unchecked += (s, args) =>
                    {
                        foreach (var node in mainVm.mainWindowModel.FilteredNodes)
                        {
                            node.Checked = false;
                        }
                        if (view.FindName("ColumnChoice") is DataGridColumn column)
                        {
                            column.Visibility = Visibility.Collapsed;
                        }
                        mainVm.ApplyNodeFilterPublic();
                        if (view.FindName("listView1") is DataGrid grid) grid.Items.Refresh();
                    };
                }

                // 遍历可视树，监听线路 CheckBox
                Action<DependencyObject> bindInnerCheckboxes = null;
                // The walk must run from Loaded, because template children such as the "isLine"
                // boxes inside the grid do not exist before the visual tree is built.
                bindInnerCheckboxes = (parent) =>
                {
                    for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
                    {
                        var child = VisualTreeHelper.GetChild(parent, i);
                        if (child is CheckBox checkBox && checkBox.Name == "isLine")
                        {
                            checkBox.Checked += (s, e) =>
                            {
                                mainVm.SelectAllNodes(true);
                                if (view.FindName("listView1") is DataGrid grid) grid.Items.Refresh();
                            };
                            checkBox.Unchecked += (s, e) =>
                            {
                                mainVm.SelectAllNodes(false);
                                if (view.FindName("listView1") is DataGrid grid) grid.Items.Refresh();
                            };
                        }
                        bindInnerCheckboxes(child);
                    }
                };

                view.Loaded += (s, e) =>
                {
                    bindInnerCheckboxes(view);
                };

                // 滤网设置
                if (view.FindName("Filter") is CheckBox notRuleSet && view.FindName("FilterTxt") is TextBox notRuleSetText)
                {
                    notRuleSet.Click += (s, e) =>
                    {
                        // IsChecked is a nullable bool, so an indeterminate state also disables
                        // the text box.
                        notRuleSetText.IsEnabled = notRuleSet.IsChecked == true;
                    };
                }

                // 版本切换
                if (view.FindName("v4") is RadioButton v4)
                {
                    v4.Checked += (s, e) => mainVm.SetDialType(LoginConstant.v4);
                }
                if (view.FindName("v4v6") is RadioButton v4v6)
                {
                    v4v6.Checked += (s, e) => mainVm.SetDialType(LoginConstant.v3);
                }
                if (view.FindName("v5") is RadioButton v5)
                {
                    v5.Checked += (s, e) => mainVm.SetDialType(LoginConstant.v5);
                }
                if (view.FindName("v6") is RadioButton v6)
                {
                    v6.Checked += (s, e) => mainVm.SetDialType(LoginConstant.v6);
                }
            });

            // 检查版本更新
            try
            {
                // The await resumes on the UI thread, so the message box and Shutdown below run
                // there.
                UpdateInfo updateInfo = await UpdateService.GetUpdateAsync();
                // Any difference from the configured version counts as an update, including an
                // older reported version.
                if (updateInfo.use != appConfig.Version)
                {
                    MessageBox.Show("检测到新版本 " + updateInfo.use + "，请下载更新。", "版本更新");
                    // Only an absolute http or https address is launched; the app shuts down even
                    // when no URL is opened.
                    if (Uri.TryCreate(updateInfo.url, UriKind.Absolute, out Uri updateUri) &&
                        (updateUri.Scheme == Uri.UriSchemeHttps || updateUri.Scheme == Uri.UriSchemeHttp))
                    {
                        Process.Start(new ProcessStartInfo { FileName = updateUri.AbsoluteUri, UseShellExecute = true });
                    }
                    this.Shutdown();
                    return;
                }
            }
            catch
            {
            }

            // Any failure of the update check falls through to here and shows the login view.
            new LoginView().Show();
        }

        private bool IsFirstInstance(string mutexName, string markName)
        {
            try
            {
                // With initiallyOwned true, this thread owns the mutex only when it was newly
                // created.
                _mutex = new Mutex(true, mutexName, out bool createdNew);
                if (!createdNew)
                {
                    _mutex.Dispose();
                    // Clearing the field keeps OnExit from calling ReleaseMutex on a mutex this
                    // thread does not own, which would throw.
                    _mutex = null;
                    ShowRunningInstance();
                    return false;
                }
                return true;
            }
            catch
            {
                // If the mutex cannot be created, startup continues as if first, with no mutex
                // held.
                return true;
            }
        }

        private void ShowRunningInstance()
        {
            try
            {
                Process currentProcess = Process.GetCurrentProcess();
                Process[] processes = Process.GetProcessesByName(currentProcess.ProcessName);
                foreach (Process process in processes)
                {
                    if (process.Id != currentProcess.Id)
                    {
                        // 9 is SW_RESTORE, which brings a minimized window back before it is moved
                        // to the foreground.
                        ShowWindow(process.MainWindowHandle, 0x0009);
                        SetForegroundWindow(process.MainWindowHandle);
                        break;
                    }
                }
            }
            catch
            {
            }
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // ReleaseMutex has to run on the owning thread; OnExit runs on the same UI thread that
            // created the mutex.
            _mutex?.ReleaseMutex();
            _mutex?.Dispose();
            base.OnExit(e);
        }

        /// <summary>
        /// 注册相关的服务
        /// </summary>
        private void RegisterServices()
        {
            ServiceLocator.Register<IMessageService, MessageService>();
        }
    }
}
