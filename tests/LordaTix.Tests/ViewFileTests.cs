using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LordaTix.Tests
{
    /// <summary>
    /// 随程序发布的动态视图含有 App 查找的元素，类型与 App 的转换一致
    /// </summary>
    public class ViewFileTests
    {
        private static XElement LoadView(string name)
        {
            JObject json = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "views", name + ".json")));
            return XElement.Parse(string.Join("\n", json["xaml"].Values<string>()));
        }

        private static string TypeOf(XElement root, string name)
        {
            XNamespace x = "http://schemas.microsoft.com/winfx/2006/xaml";
            return root.DescendantsAndSelf().Single(p => (string)p.Attribute(x + "Name") == name).Name.LocalName;
        }

        [Fact]
        public void MainWindowHoldsWhatAppLooksUp()
        {
            XElement root = LoadView("MainWindow");

            Assert.Equal("DataGrid", TypeOf(root, "listView1"));
            Assert.Equal("CheckBox", TypeOf(root, "AllSelect"));
            Assert.Equal("DataGridTemplateColumn", TypeOf(root, "ColumnChoice"));
            Assert.Equal("CheckBox", TypeOf(root, "isLine"));
            Assert.Equal("CheckBox", TypeOf(root, "Filter"));
            Assert.Equal("TextBox", TypeOf(root, "FilterTxt"));
            foreach (string radio in new[] { "v4", "v4v6", "v5", "v6" })
            {
                Assert.Equal("RadioButton", TypeOf(root, radio));
            }
        }

        [Fact]
        public void LoginViewHoldsAPasswordBox()
        {
            Assert.Contains(LoadView("LoginView").Descendants(), p => p.Name.LocalName == "PasswordBox");
        }
    }
}
