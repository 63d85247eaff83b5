/*
 * A billing station of the taxpayer, with its tax devices.
 */
using System.Collections.Generic;

namespace peldavik.windows.dzfp.Contract.Models
{
    public class Billingstation
    {
        public string Stationcode { get; set; }
        public string Name { get; set; }
        public string Nsrsbh { get; set; }
        public List<Taxmech> Taxmeches { get; set; } = new List<Taxmech>();
    }
}
