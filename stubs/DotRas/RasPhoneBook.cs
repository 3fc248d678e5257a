// 替身：DotRas 库的电话簿（RasPhoneBook、RasEntry 及其选项、设备与策略），
// 不读写 Windows 的 rasphone.pbk：同一路径的电话簿在本进程内保留加入的条目。
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DotRas.Design;

namespace DotRas
{
    public enum RasPhoneBookType
    {
        User,
        AllUsers
    }

    public enum RasVpnStrategy
    {
        PptpOnly,
        L2tpOnly,
        sstpOnly,
        IkeV2Only
    }

    public enum RasDeviceType
    {
        Vpn
    }

    public enum RasEncryptionType
    {
        Optional
    }

    public class RasDevice
    {
        public string Name { get; private set; }

        public static RasDevice GetDeviceByName(string name, RasDeviceType deviceType)
        {
            return new RasDevice { Name = name };
        }
    }

    public class RasEntryOptions
    {
        public bool PreviewDomain { get; set; } = true;
        public bool ShowDialingProgress { get; set; } = true;
        public bool PromoteAlternates { get; set; } = true;
    }

    public class RasEntry
    {
        public string Name { get; private set; }
        public string PhoneNumber { get; private set; }
        public RasEntryOptions Options { get; } = new RasEntryOptions();
        public RasEncryptionType EncryptionType { get; set; }

        public static RasEntry CreateVpnEntry(string name, string serverAddress, RasVpnStrategy strategy, RasDevice device)
        {
            if (string.IsNullOrEmpty(serverAddress))
            {
                throw new ArgumentException("The server address is required.", nameof(serverAddress));
            }
            return new RasEntry { Name = name, PhoneNumber = serverAddress };
        }
    }

    public sealed class RasEntryCollection : RasOwnedCollection<RasPhoneBook, RasEntry>
    {
        public RasEntryCollection(RasPhoneBook owner) : base(owner)
        {
        }

        public bool Contains(string name)
        {
            return this.Any(p => p.Name == name);
        }

        public bool Remove(string name)
        {
            RasEntry entry = this.FirstOrDefault(p => p.Name == name);
            return entry != null && Remove(entry);
        }
    }

    public sealed class RasPhoneBook : IDisposable
    {
        private static readonly Dictionary<string, RasEntryCollection> _books = new Dictionary<string, RasEntryCollection>();

        public RasEntryCollection Entries { get; private set; }

        public static string GetPhoneBookPath(RasPhoneBookType phoneBookType)
        {
            Environment.SpecialFolder folder = phoneBookType == RasPhoneBookType.AllUsers
                ? Environment.SpecialFolder.CommonApplicationData
                : Environment.SpecialFolder.ApplicationData;
            return Path.Combine(Environment.GetFolderPath(folder), "Microsoft", "Network", "Connections", "Pbk", "rasphone.pbk");
        }

        public void Open(string phoneBookPath)
        {
            lock (_books)
            {
                if (!_books.TryGetValue(phoneBookPath, out RasEntryCollection entries))
                {
                    entries = new RasEntryCollection(this);
                    _books[phoneBookPath] = entries;
                }
                Entries = entries;
            }
        }

        internal static RasEntry FindEntry(string phoneBookPath, string entryName)
        {
            lock (_books)
            {
                return _books.TryGetValue(phoneBookPath, out RasEntryCollection entries)
                    ? entries.FirstOrDefault(p => p.Name == entryName)
                    : null;
            }
        }

        public void Dispose()
        {
        }
    }
}
