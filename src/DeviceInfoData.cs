/*
 * Mutable value type holding a tax device's type, directory and identifying strings, plus a
 * success flag.
 */
namespace peldavik.windows.dzfp.Common
{
    public struct DeviceInfoData
    {
        public DeviceType Type;
        public string Directory;
        public string FLBMBBH;
        public string SKPBH;
        public string NSRSBH;
        public string HXMachineNumber;
        public bool bOK;
    }
}
