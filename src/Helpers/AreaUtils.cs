/*
 * Derives a region name or code from a taxpayer ID by choosing four characters according to its
 * length and looking them up in AreaCodeEnum. For 15 or 20 characters it uses the first four. For
 * 18 characters it uses characters three to six, then falls back to the first four. Both methods
 * give Beijing, as a name or as "11", for an empty ID, for an ID in SPECIAL_NSRSBH or starting
 * with the eight-character prefix checked, for any other length, and when nothing is found.
 */
using System;
using System.Collections.Generic;

namespace peldavik.windows.dzfp.Common.Helpers
{
    public class AreaUtils
    {
        public static string getAreaNameByNsrsbh(string nsrsbh)
        {
            if (string.IsNullOrEmpty(nsrsbh))
            {
                return "北京";
            }
            int len = nsrsbh.Length;
            string name = "";
            // Lookup is by the whole ID, so only exact matches are special-cased.
            if (SPECIAL_NSRSBH.ContainsKey(nsrsbh))
            {
                return SPECIAL_NSRSBH[nsrsbh];
            }
            if (nsrsbh.StartsWith("12100000", StringComparison.Ordinal))
            {
                return "北京";
            }
            if (len == 15)
            {
                name = AreaCodeEnum.getNameByCode(nsrsbh.Substring(0, 4));
            }
            else if (len == 18)
            {
                // Example: for "91440300…", Substring(2,4) is "4403", which gives 深圳.
                name = AreaCodeEnum.getNameByCode(nsrsbh.Substring(2, 4));
                if (string.IsNullOrEmpty(name))
                {
                    name = AreaCodeEnum.getNameByCode(nsrsbh.Substring(0, 4));
                }
            }
            else if (len == 20)
            {
                name = AreaCodeEnum.getNameByCode(nsrsbh.Substring(0, 4));
            }
            if (string.IsNullOrEmpty(name))
            {
                return "北京"; //未取到区域名称默认返回北京，兼容发票区域字段没传值工具校验通不过
            }

            return name;

        }

        /// <summary>
        /// Returns the four characters it chose rather than a table code. A 15-character ID
        /// starting "4403" yields "4403". For 18 characters, the middle four are kept whenever
        /// AreaCodeEnum finds a name for them or for their first two characters.
        /// </summary>
        public static string getAreaCodeByNsrsbh(string nsrsbh)
        {
            if (string.IsNullOrEmpty(nsrsbh))
            {
                return "11";
            }
            int len = nsrsbh.Length;
            string code = "";
            string name = null;
            if (SPECIAL_NSRSBH.ContainsKey(nsrsbh))
            {
                return "11";
            }
            if (nsrsbh.StartsWith("12100000", StringComparison.Ordinal))
            {
                return "11";
            }
            if (len == 15)
            {
                code = nsrsbh.Substring(0, 4);
                name = AreaCodeEnum.getNameByCode(code);
            }
            else if (len == 18)
            {
                code = nsrsbh.Substring(2, 4);
                name = AreaCodeEnum.getNameByCode(code);
                // The middle four are replaced by the first four only when neither they nor their
                // first two characters have a name.
                if (string.IsNullOrEmpty(name))
                {
                    code = nsrsbh.Substring(0, 4);
                    name = AreaCodeEnum.getNameByCode(code);
                }
            }
            else if (len == 20)
            {
                code = nsrsbh.Substring(0, 4);
                name = AreaCodeEnum.getNameByCode(code);
            }
            if (string.IsNullOrEmpty(name))
            {
                return "11"; //未取到区域名称默认返回北京，兼容发票区域字段没传值工具校验通不过
            }

            return code;
        }
            private static Dictionary<string, string> SPECIAL_NSRSBH = new Dictionary<string, string>();

        private AreaUtils()
        {
            SPECIAL_NSRSBH.Add("12100000400012502M", "北京");
        }
    }
}
