namespace Elledex.Convention.Enums
{
    /// <summary>
    /// LIS连接状态
    /// </summary>
    public enum LisConnectionState
    {
        /// <summary>
        /// 已连接
        /// </summary>
        Connected,

        /// <summary>
        /// 连接中
        /// </summary>
        Connecting,

        /// <summary>
        /// 已断开
        /// </summary>
        Disconnected,
    }
}
namespace Elledex.Convention.Models
{
    /// <summary>
    /// 检测方法类型(k = 杯碟扩散法 or KB,M = MIC法, E = ETest法)
    /// </summary>
    public enum BreakPointType
    {
        /// <summary>
        /// 杯碟扩散法
        /// </summary>
        Disk = 0,

        /// <summary>
        /// MIC法
        /// </summary>
        Mic = 1,

        /// <summary>
        /// E-test法
        /// </summary>
        Etest = 2,
    }

    /// <summary>
    /// Method names for CARSS data. DISK and KB share one string, and so do DETECT and SPECIAL, so
    /// these pairs cannot be told apart by value.
    /// </summary>
    public static class CamsAstMethod
    {
        public const string DISK = "DISK";
        public const string KB = "DISK";
        public const string MIC = "MIC";
        public const string ETEST = "ETEST";
        public const string DETECT = "DETECT";
        public const string SPECIAL = "DETECT";
    }

    /// <summary>
    /// Flags enum. Members combine bitwise, and the composites below are unions of single bits.
    /// </summary>
    [System.Flags]
    public enum ColumnType
    {
        /// <summary>
        /// 基本类型 : 包括病历号、姓名、标本号、标本类型、标本日期、病原体
        /// </summary>
        Basic = 1,

        /// <summary>
        /// 纸片类型 : 药敏纸片法的列都属于此类型
        /// </summary>
        Disk = 2,

        /// <summary>
        /// MIC试验类型 : MIC试验的列都属于此类型
        /// </summary>
        Mic = 4,

        /// <summary>
        /// Etest类型 : Etest试验的列都属于此类型
        /// </summary>
        Etest = 8,

        /// <summary>
        /// 特殊类型 : 病原体列属于此列
        /// </summary>
        Special = 16,

        /// <summary>
        /// 扩展类型 ：补充的一些数据项
        /// </summary>
        Extension = 32,

        /// <summary>
        /// DiskMicEtest的值类型 : 纸片类型、MIC试验类型、Etest类型 三者的值类型
        /// </summary>
        AllDiskMicEtestValue = Disk | Mic | Etest,

        /// <summary>
        /// DiskMicEtest : 纸片类型、MIC试验类型、Etest类型 属于此类型
        /// </summary>
        AllTest = Disk | Mic | Etest | Special,

        /// <summary>
        /// 所有类型,包括: 基本类型、药敏纸片法、MIC试验、 Etest 、病原体
        /// </summary>
        All = Basic | Disk | Mic | Etest | Special | Extension,
    }
}
