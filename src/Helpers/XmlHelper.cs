/*
 * Finds elements by name anywhere below a document or element and returns the text of one match,
 * or the number of matches. Each method first collects every match into a list, and a name with no
 * match gives null (or a count of 0) instead of throwing.
 */
using System.Linq;
using System.Xml.Linq;
namespace peldavik.windows.dzfp.Common.Helpers
{
    public class XmlHelper
    {
        /// <summary>
        /// When a name repeats, the last match in document order wins.
        /// </summary>
        public static string GetValueOfAutoEinvoiceXml(XDocument doc, string elemKey)
        {
            var desc = doc.Descendants(elemKey).ToList();
            if (!desc.Any()) { return null; }
            return desc.Last().Value;
        }
        public static string GetValueOfAutoFirstXml(XDocument doc, string elemKey)
        {
            var desc = doc.Descendants(elemKey).ToList();
            if (!desc.Any()) { return null; }
            return desc.FirstOrDefault()?.Value;
        }
        public static string GetValueOfAutoEinvoiceXml(XElement doc, string elemKey)
        {
            var desc = doc.Descendants(elemKey).ToList();
            if (!desc.Any()) { return null; }
            return desc.Last().Value;
        }
        /// <summary>
        /// Index i counts matches in document order from zero, and any index past the end gives
        /// null.
        /// </summary>
        public static string GetValueOfItemInXml(XDocument doc, string elemKey, int i)
        {
            var desc = doc.Descendants(elemKey).ToList();
            if (i >= desc.Count) { return null; }
            if (!desc.Any()) { return null; }
            return desc[i].Value;
        }
        public static int GetSizeOfElementKey(XDocument doc, string elemKey)
        {
            var desc = doc.Descendants(elemKey).ToList();
            return desc.Count;
        }
    }
}
