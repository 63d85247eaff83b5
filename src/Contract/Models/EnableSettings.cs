/*
 * Switches kept in enableSetting.json, each "Y" or "N".
 */
namespace peldavik.windows.dzfp.Contract.Models
{
    public class EnableSettings
    {
        public string KillBw { get; set; }
        public string EnableSetVolume { get; set; }

        public static EnableSettings Default()
        {
            return new EnableSettings { KillBw = "Y", EnableSetVolume = "N" };
        }
    }
}
