/*
 * A tax device of a billing station.
 */
namespace peldavik.windows.dzfp.Contract.Models
{
    public class Taxmech
    {
        public string Mechcode { get; set; }
    }
}
