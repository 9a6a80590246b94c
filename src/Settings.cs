/*
 * Holds the add-in settings that StorageHelper stores as JSON; a new instance starts with
 * ShowSettings true and Coding "0", and Port stays a string until a proxy is built.
 */
using Newtonsoft.Json;

namespace OutSMS
{
    public class Settings
    {
        public string IPOrDomain { get; set; }

        public string ApiKey { get; set; }

        public bool ShowSettings { get; set; } = true;

        public bool UseProxy { get; set; }

        public string ProxyIp { get; set; }

        public string Port { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }

        public int MessagesNumber { get; set; }

        public string Coding { get; set; } = "0";
    }
}
