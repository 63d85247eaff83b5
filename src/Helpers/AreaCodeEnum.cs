/*
 * Maps region codes to region names from a fixed table of two-digit province-level codes and a few
 * four-digit city codes. getNameByCode first tries the code as given and then its first two
 * characters, so a city code that is missing from the table falls back to its province.
 */
using System;

namespace peldavik.windows.dzfp.Common.Helpers
{
    class AreaCodeEnum
    {
        /// <summary>
        /// Entries are scanned in order and the first equal code wins. The third value is filled
        /// only for the first two entries.
        /// </summary>
        private static AreaCode[] codes = {new AreaCode("11", "北京", "北    京"),
                           new AreaCode("12", "天津", "天    津"),
                           new AreaCode("13", "河北", ""),
                           new AreaCode("14", "山西", ""),
                           new AreaCode("15", "内蒙古", ""),
                           new AreaCode("21", "辽宁", ""),
                           new AreaCode("22", "吉林", ""),
                           new AreaCode("23", "黑龙江", ""),
                           new AreaCode("31", "上海", ""),
                           new AreaCode("32", "江苏", ""),
                           new AreaCode("33", "浙江", ""),
                           new AreaCode("34", "安徽", ""),
                           new AreaCode("35", "福建", ""),
                           new AreaCode("36", "江西", ""),
                           new AreaCode("37", "山东", ""),
                           new AreaCode("41", "河南", ""),
                           new AreaCode("42", "湖北", ""),
                           new AreaCode("43", "湖南", ""),
                           new AreaCode("44", "广东", ""),
                           new AreaCode("45", "广西", ""),
                           new AreaCode("46", "海南", ""),
                           new AreaCode("50", "重庆", ""),
                           new AreaCode("51", "四川", ""),
                           new AreaCode("52", "贵州", ""),
                           new AreaCode("53", "云南", ""),
                           new AreaCode("54", "西藏", ""),
                           new AreaCode("61", "陕西", ""),
                           new AreaCode("62", "甘肃", ""),
                           new AreaCode("63", "青海", ""),
                           new AreaCode("64", "宁夏", ""),
                           new AreaCode("65", "新疆", ""),
                           new AreaCode("71", "台湾", ""),
                           new AreaCode("81", "香港", ""),
                           new AreaCode("82", "澳门", ""),
                           new AreaCode("4403", "深圳", ""),
                           new AreaCode("3302", "宁波", ""),
                           new AreaCode("3502", "厦门", ""),
                           new AreaCode("3702", "青岛", ""),
                           new AreaCode("2102", "大连", ""),
                           };

        /// <summary>
        /// A plain holder for one table row, exposed through get and set methods.
        /// </summary>
        public class AreaCode
        {

            private string code;
            private string name;
            private string nameWithSpace;

            public AreaCode(string code, string name, string nameWithSpace)
            {
                this.code = code;
                this.name = name;
                this.nameWithSpace = nameWithSpace;
            }

            public string getCode()
            {
                return code;
            }

            public void setCode(string code)
            {
                this.code = code;
            }

            public string getName()
            {
                return name;
            }

            public void setName(string name)
            {
                this.name = name;
            }

            public string getNameWithSpace()
            {
                return nameWithSpace;
            }

            public void setNameWithSpace(string nameWithSpace)
            {
                this.nameWithSpace = nameWithSpace;
            }
        }

        /// <summary>
        /// Example: "4403" is found directly and gives 深圳; "4401" is not in the table, so "44" is
        /// tried next and gives 广东.
        /// </summary>
        public static string getNameByCode(string code)
        {
            var name = getAreaName(code);
            if (!(string.IsNullOrEmpty(name)))
            {
                return name;
            }
            // Returns null when neither the full code nor its first two characters appear in the
            // table.
            return getAreaName(code.Substring(0, 2));
        }

        /// <summary>
        /// Uses an exact, case-sensitive string comparison over the whole table and returns null
        /// when nothing matches.
        /// </summary>
        private static string getAreaName(string code)
        {
            foreach (var areaCode in codes)
            {
                if (areaCode.getCode().Equals(code))
                {
                    return areaCode.getName();
                }
            }
            return null;
        }
    }
}
