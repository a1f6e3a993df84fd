/*
 * A settings object returned by comMeth.ReadDWL: xianlan uses its size and offset values to build
 * cable families, and zairu uses its three material names.
 */
namespace talvirel.common
{
    /// <summary>
    /// 线缆配置：波长、宽度(mm)，偏移X、偏移Y、半径(ft)，材质1-3
    /// </summary>
    public class peizhi
    {
        public double bo { get; set; }
        public double kuan { get; set; }
        public double x { get; set; }
        public double y { get; set; }
        public double r { get; set; }
        public string m1 { get; set; }
        public string m2 { get; set; }
        public string m3 { get; set; }
    }
}
