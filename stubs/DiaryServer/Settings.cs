using Dev.Common.Models;
using Dev.Solvelin.Web.Models;
using Dev.YT.Common.Models;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.IO;

namespace DiaryServer
{
    /// <summary>The operator's data: port, test account, versions, update and maintenance flags, notifications.</summary>
    public class Settings
    {
        public int Port { get; set; }
        public User TestUser { get; set; }
        public List<Version> Versions { get; set; } = new List<Version>();
        public Dictionary<string, bool> MustUpdate { get; set; } = new Dictionary<string, bool>();
        public List<IsUpdating> IsUpdating { get; set; } = new List<IsUpdating>();
        public List<Notification> Notifications { get; set; } = new List<Notification>();

        public static Settings Load(string path) => JsonConvert.DeserializeObject<Settings>(File.ReadAllText(path));
    }
}
