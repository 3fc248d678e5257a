// 替身：DotRas 库的拨号器与连接（RasDialer、RasConnection 及事件参数），
// 不经过 Windows 的远程访问服务：拨号在另一线程完成，连接保留到 HangUp。
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace DotRas
{
    public enum RasConnectionState
    {
        PppLcpConfigure,
        PppProjecting,
        PppLcpEcho
    }

    public class StateChangedEventArgs : EventArgs
    {
        public RasConnectionState State { get; set; }
        public int ErrorCode { get; set; }
        public string ErrorMessage { get; set; }
    }

    public class DialCompletedEventArgs : EventArgs
    {
        public bool Connected { get; set; }
        public bool Cancelled { get; set; }
        public bool TimedOut { get; set; }
        public Exception Error { get; set; }
    }

    public sealed class RasHandle
    {
    }

    public sealed class RasConnection
    {
        private static readonly List<RasConnection> _active = new List<RasConnection>();

        public string EntryName { get; private set; }
        public string PhoneBookPath { get; private set; }

        public static ReadOnlyCollection<RasConnection> GetActiveConnections()
        {
            lock (_active)
            {
                return _active.ToList().AsReadOnly();
            }
        }

        public static RasConnection GetActiveConnectionByName(string entryName, string phoneBookPath)
        {
            return GetActiveConnections().FirstOrDefault(p => p.EntryName == entryName && p.PhoneBookPath == phoneBookPath);
        }

        internal static void Add(string entryName, string phoneBookPath)
        {
            lock (_active)
            {
                _active.Add(new RasConnection { EntryName = entryName, PhoneBookPath = phoneBookPath });
            }
        }

        public void HangUp()
        {
            lock (_active)
            {
                _active.Remove(this);
            }
        }
    }

    public sealed class RasDialer
    {
        private volatile bool _cancelled;

        public string EntryName { get; set; }
        public string PhoneBookPath { get; set; }
        public NetworkCredential Credentials { get; set; }
        public bool IsBusy { get; private set; }

        public event EventHandler<StateChangedEventArgs> StateChanged;
        public event EventHandler<DialCompletedEventArgs> DialCompleted;

        public RasHandle DialAsync()
        {
            IsBusy = true;
            _cancelled = false;
            Task.Run(Dial);
            return new RasHandle();
        }

        public void DialAsyncCancel()
        {
            _cancelled = true;
        }

        private void Dial()
        {
            var completed = new DialCompletedEventArgs();
            if (_cancelled)
            {
                completed.Cancelled = true;
            }
            else if (RasPhoneBook.FindEntry(PhoneBookPath, EntryName) == null)
            {
                completed.Error = new InvalidOperationException("The phone book entry '" + EntryName + "' does not exist.");
            }
            else
            {
                StateChanged?.Invoke(this, new StateChangedEventArgs { State = RasConnectionState.PppLcpConfigure });
                StateChanged?.Invoke(this, new StateChangedEventArgs { State = RasConnectionState.PppProjecting });
                RasConnection.Add(EntryName, PhoneBookPath);
                completed.Connected = true;
            }
            IsBusy = false;
            DialCompleted?.Invoke(this, completed);
        }
    }
}
