/*
 * The saved invoice setting: folders of the tax software and of the invoice files, the billing
 * station and tax device, printers with their margins, and switches. AppConfigHelper keeps it in
 * invoiceSetting.json.
 */
using System.Collections.Generic;

namespace peldavik.windows.dzfp.Contract.Models
{
    public class InvoiceSetting
    {
        public string BillstationCode { get; set; }
        public string BillstationName { get; set; }
        public string EquipmentCode { get; set; }
        public string InputFolder { get; set; }
        public string Nsrsbh { get; set; }
        public string OutputFolder { get; set; }
        public string PaperInputFolder { get; set; }
        public string PaperOutputFolder { get; set; }
        public string SoftFolder { get; set; }
        public List<string> SoftFoldersHis { get; set; }
        public string DifferentInputFolder { get; set; }
        public string DifferentOutputFolder { get; set; }
        public string Skpbh { get; set; }
        public string CaPassword { get; set; }
        public string password { get; set; }
        public string ServicePath { get; set; }
        public string Czy { get; set; }
        public bool bZDYT { get; set; }
        public string PrinterName { get; set; }
        public string PrinterNameZP { get; set; }
        public string PrinterNameJP { get; set; }
        public string PrinterNameJDC { get; set; }
        public bool bPrint { get; set; }
        public bool bVertical { get; set; }
        public double LMargin { get; set; }
        public double TMargin { get; set; }
        public double LMarginZP { get; set; }
        public double TMarginZP { get; set; }
        public double LMarginJDC { get; set; }
        public double TMarginJDC { get; set; }
        public bool bRZ { get; set; }
        public string ptVolumeInfo { get; set; }
        public string jpVolumeInfo { get; set; }

        /// <summary>
        /// Returns "" when the setting can be saved, else a message naming what is missing.
        /// </summary>
        public string CheckValid()
        {
            var missing = new List<string>();
            if (string.IsNullOrEmpty(Nsrsbh)) missing.Add("纳税人识别号");
            if (string.IsNullOrEmpty(BillstationCode)) missing.Add("开票点");
            if (string.IsNullOrEmpty(SoftFolder)) missing.Add("开票软件目录");
            return missing.Count == 0 ? "" : "请设置" + string.Join("、", missing);
        }
    }
}
