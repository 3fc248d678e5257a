using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LordaTix.Base;
using LordaTix.ViewModels;
using LordaTix.Models;
using LordaTix.Service;
using Microsoft.Win32;
using System.Reflection;
using Newtonsoft.Json;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Text.Json.Serialization;
using Newtonsoft.Json.Linq;
using System.Windows.Media;


namespace LordaTix.Views
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {

        public MainWindow()
        {
            var vm = ViewModelLocator.GetViewModel(ViewType.MainWindowView) as MainWindowViewModel;
            if (DynamicViewLoader.TryLoadView(this, ViewType.MainWindowView, vm))
            {
                Background = Brushes.Transparent;
                AllowsTransparency = true;
                WindowStyle = WindowStyle.None;
                WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
            else
            {
                InitializeComponent();
                DataContext = vm;
            }
            Title = AppConfig.Instance.AppName;
            InitializeTrayIcon();

            MouseDown += Window_MouseDown;
        }

        private void InitializeTrayIcon()
        {
            var icon = System.Drawing.Icon.ExtractAssociatedIcon(System.Reflection.Assembly.GetExecutingAssembly().Location);
            System.Windows.Forms.NotifyIcon notifyIcon = new System.Windows.Forms.NotifyIcon
            {
                Icon = icon,
                Text = AppConfig.Instance.AppName,
                Visible = true
            };

            // 创建右键菜单
            System.Windows.Forms.ContextMenuStrip contextMenu = new System.Windows.Forms.ContextMenuStrip();
            contextMenu.Items.Add("打开主界面", null, (s, e) =>
            {
                this.Show();
                this.WindowState = WindowState.Normal;
                this.Activate();
            });
            contextMenu.Items.Add("退出", null, (s, e) =>
            {
                notifyIcon.Visible = false;
                if (this.DataContext is MainWindowViewModel vm)
                {
                    vm.CloseWindow().Wait();
                }
                else
                {
                    System.Windows.Application.Current.Shutdown();
                }
            });
            notifyIcon.ContextMenuStrip = contextMenu;

            // 双击托盘图标
            notifyIcon.MouseDoubleClick += (s, e) =>
            {
                this.Show();
                this.WindowState = WindowState.Normal;
                this.Activate();
            };

            // 关闭窗口时隐藏到托盘
            this.Closed += (s, e) => notifyIcon.Visible = false;
        }


        private void Border_MouseDown(object sender, MouseButtonEventArgs args)
        {
            if (args.ChangedButton == MouseButton.Left)
                this.DragMove();
        }

        private void dataGrid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (this.DataContext is MainWindowViewModel vm && dataGrid.SelectedItem is NodeInfo selectedNode)
            {
                vm.SelectNode(selectedNode);
                dataGrid.Items.Refresh();
            }
        }

        private void dataGrid_SelectAllChecked(object sender, RoutedEventArgs e)
        {
            if (sender is CheckBox checkBox && this.DataContext is MainWindowViewModel vm)
            {
                if ((checkBox.IsChecked == true) && vm.mainWindowModel.IsConnected == true)
                {
                    MessageBox.Show("添加节点前请先断开网络连接！");
                    checkBox.IsChecked = false;
                    return;
                }
                CheckColumn.Visibility = checkBox.IsChecked == true ? Visibility.Visible : Visibility.Collapsed;
                if (checkBox.IsChecked != true)
                {
                    foreach (NodeInfo node in vm.mainWindowModel.FilteredNodes)
                    {
                        node.Checked = false;
                    }
                }
                vm.ApplyNodeFilterPublic();
                dataGrid.Items.Refresh();
            }
        }

        private void dataGrid_SelectChecked(object sender, RoutedEventArgs e)
        {
            if (sender is CheckBox checkBox && this.DataContext is MainWindowViewModel vm)
            {
                vm.SelectAllNodes(checkBox.IsChecked == true);
                dataGrid.Items.Refresh();
            }
        }

        private void dataGrid_Refresh(object sender, RoutedEventArgs e)
        {
            dataGrid.Items.Refresh();
        }

        private void dataGrid_Switch(object sender, MouseButtonEventArgs e)
        {
            if (this.DataContext is MainWindowViewModel vm)
            {
                vm.EnableNetworkCommand.DoExecute?.Invoke(null!);
            }
        }


        private void Leftmenu_RadioButton(object sender, RoutedEventArgs e)
        {
            if (this.DataContext is MainWindowViewModel vm)
            {
                vm.ChangePage(SolraVoString.left_menu_index);
            }
        }

        private void Autonomy_RadioButton(object sender, RoutedEventArgs e)
        {
            if (this.DataContext is MainWindowViewModel vm)
            {
                vm.ChangePage(SolraVoString.left_autonomy_index);
            }
        }

        private void Setting_RadioButton(object sender, RoutedEventArgs e)
        {
            if (this.DataContext is MainWindowViewModel vm)
            {
                vm.ChangePage(SolraVoString.left_setting_index);
            }
        }

        private void Update_RadioButton(object sender, RoutedEventArgs e)
        {
            if (this.DataContext is MainWindowViewModel vm)
            {
                vm.ChangePage(SolraVoString.left_update_index);
            }
        }

        private void DialType_RadioButton(object sender, RoutedEventArgs e)
        {
            if (sender is RadioButton radioButton && this.DataContext is MainWindowViewModel vm)
            {
                vm.SetDialType((string)radioButton.Tag);
            }
        }

        private void dataGrid_Btn_Click(object sender, RoutedEventArgs e)
        {
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs args)
        {
            if (args.ChangedButton == MouseButton.Left && args.ButtonState == MouseButtonState.Pressed)
                this.DragMove();
        }
    }
}
