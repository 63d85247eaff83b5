/*
 * Stand-in for the tax-device library Hxzt, which no registry serves. It carries only the members
 * that the client calls and reads them from the tax software's folder: for HX the
 * "<taxcode>.<machinenumber>" folder that holds Bin\, for BW the "<nsrsbh>\<skpbh>.dat" file.
 * CreateInstance throws when the folder holds none.
 */
using System;
using System.IO;
using System.Linq;

namespace Hxzt
{
    public class HX
    {
        public string TaxCode { get; private set; }

        public string MachineNumber { get; private set; }

        public static HX CreateInstance(string softFolder)
        {
            var folder = new DirectoryInfo(softFolder).GetDirectories()
                .FirstOrDefault(d => d.Name.Contains(".") && Directory.Exists(Path.Combine(d.FullName, "Bin")));
            if (folder == null)
            {
                throw new InvalidOperationException("No HX tax folder in " + softFolder);
            }
            var dot = folder.Name.LastIndexOf('.');
            return new HX { TaxCode = folder.Name.Substring(0, dot), MachineNumber = folder.Name.Substring(dot + 1) };
        }
    }

    public class BW
    {
        public string Skpbh { get; private set; }

        public static BW CreateInstance(string softFolder)
        {
            var dat = new DirectoryInfo(softFolder).GetDirectories()
                .SelectMany(d => d.GetFiles("*.dat"))
                .FirstOrDefault();
            if (dat == null)
            {
                throw new InvalidOperationException("No BW device file in " + softFolder);
            }
            var name = Path.GetFileNameWithoutExtension(dat.Name);
            return new BW { Skpbh = name.EndsWith("_V2") ? name.Substring(0, name.Length - 3) : name };
        }
    }
}
