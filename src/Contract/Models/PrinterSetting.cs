/*
 * A print offset for the printers whose name contains Name.
 */
namespace peldavik.windows.dzfp.Contract.Models
{
    public class PrinterSetting
    {
        public string Name { get; set; }
        public double Top { get; set; }
        public double Left { get; set; }
    }
}
