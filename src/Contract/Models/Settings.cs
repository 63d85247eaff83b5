/*
 * Network settings: the server address and port, kept in networksetting.json.
 */
namespace peldavik.windows.dzfp.Contract.Models
{
    public class Settings
    {
        public string IpAddress { get; set; }
        public string Port { get; set; }

        public bool NeedSave()
        {
            return !string.IsNullOrEmpty(IpAddress) && !string.IsNullOrEmpty(Port);
        }

        public static Settings Default()
        {
            return new Settings { IpAddress = "invoice-cloud.example", Port = "443" };
        }
    }
}
