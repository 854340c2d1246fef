// Stand-in for the maker's shared sign-in library (Assemble.Desktop.Login.Models), written from ClassEditor's callers.
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;

namespace Assemble.Desktop.Login.Models
{
    /// <summary>
    /// The recent logins, most recent first, one per URI and user, kept in a file in the user's
    /// local application data.
    /// </summary>
    public static class LoginParamsCache
    {
        private static readonly string _path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Assemble", "LoginParams.json");

        public static List<LoginParams> GetLoginParams()
        {
            return File.Exists(_path) ? JsonConvert.DeserializeObject<List<LoginParams>>(File.ReadAllText(_path)) : new List<LoginParams>();
        }

        public static void AddEntry(LoginParams p)
        {
            var entries = GetLoginParams();
            entries.Remove(p);
            entries.Insert(0, p);
            Directory.CreateDirectory(Path.GetDirectoryName(_path));
            File.WriteAllText(_path, JsonConvert.SerializeObject(entries));
        }
    }
}
