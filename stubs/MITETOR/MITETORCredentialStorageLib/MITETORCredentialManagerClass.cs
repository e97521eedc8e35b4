// Stand-in for the credential storage COM class: keeps values per domain in a file (the local application data folder unless the name is a full path).
namespace MITETORCredentialStorageLib
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Text;

    public class MITETORCredentialManagerClass : MITETORCredentialManager
    {
        private const int E_FAIL = unchecked((int)0x80004005);

        private readonly Dictionary<string, string> _values = new Dictionary<string, string>();
        private string _path;

        public string Domain { get; set; }

        public void Init(string storageName, bool createIfMissing)
        {
            if (string.IsNullOrEmpty(storageName)) throw new COMException("No storage name given.", E_FAIL);
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "MITETOR");
            _path = Path.Combine(folder, storageName);
            if (!File.Exists(_path))
            {
                if (!createIfMissing) throw new COMException("The credential storage does not exist.", E_FAIL);
                Directory.CreateDirectory(Path.GetDirectoryName(_path));
                File.WriteAllText(_path, string.Empty);
            }
            _values.Clear();
            foreach (string line in File.ReadAllLines(_path))
            {
                string[] parts = line.Split('\t');
                if (parts.Length == 2) _values[Decode(parts[0])] = Decode(parts[1]);
            }
        }

        public bool Has(string key)
        {
            return _values.ContainsKey(EntryKey(key));
        }

        public string Get(string key)
        {
            string value;
            if (!_values.TryGetValue(EntryKey(key), out value)) throw new COMException("No value stored under " + key + ".", E_FAIL);
            return value;
        }

        public void Put(string key, string value)
        {
            _values[EntryKey(key)] = value ?? string.Empty;
            Save();
        }

        public void Del(string key)
        {
            if (_values.Remove(EntryKey(key))) Save();
        }

        private string EntryKey(string key)
        {
            if (_path == null) throw new COMException("The credential storage is not initialised.", E_FAIL);
            return (Domain ?? string.Empty) + "\n" + key;
        }

        private void Save()
        {
            var lines = new List<string>();
            foreach (var entry in _values) lines.Add(Encode(entry.Key) + "\t" + Encode(entry.Value));
            File.WriteAllLines(_path, lines.ToArray());
        }

        private static string Encode(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
        }

        private static string Decode(string text)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(text));
        }
    }
}
