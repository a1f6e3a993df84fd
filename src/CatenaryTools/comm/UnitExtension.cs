namespace CatenaryTools.comm
{
    /// <summary>
    /// 单位换算
    /// </summary>
    public static class UnitExtension
    {
        /// <summary>
        /// 米转换为Revit内部长度(英尺)，1英尺 = 0.3048米
        /// </summary>
        public static double MetersToRvtLength(this double meters)
        {
            return meters / 0.3048;
        }
    }
}
