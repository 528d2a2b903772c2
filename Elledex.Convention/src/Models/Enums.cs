namespace Elledex.Convention.Models
{
    /// <summary>
    /// Member names double as lowercase format names, so renaming a member changes any text
    /// produced from it with ToString.
    /// </summary>
    public enum ExportFileType
    {
        dbf, csv, xls
    }

    public enum LabNature
    {
        Local, Net
    }

    public enum LabStatus
    {
        Actived, Disabled
    }

    /// <summary>
    /// The four kinds an organism code can take: a single code, a list of codes, an organism group,
    /// or a genus code.
    /// </summary>
    public enum OrganismCodeType
    {
        Single, Array, OrgGroup, GenusCode
    }

    public enum ReportPageType
    {
        Summary, OrganismChart, SpecimenChart, DrrChart
    }

    /// <summary>
    /// Explicit values start at 1, so default(ReportType), which is 0, matches no named member.
    /// </summary>
    public enum ReportType
    {
        Basic = 1, BasicComparison = 2, Advanced = 3, AdvancedComparison = 4
    }

    /// <summary>
    /// Declared order fixes the underlying values: Disk is 0, Mic is 1, Etest is 2. Inserting a
    /// member shifts every later value.
    /// </summary>
    public enum TestMethod
    {
        Disk, Mic, Etest
    }

    /// <summary>
    /// 药敏试验方法(1:KB, 2:MIC, 4:Etest)
    /// </summary>
    public enum ChinetIsolatDrugMethod
    {
        MethodKB = 1, MethodMIC = 2, MethodEtest = 4
    }

    /// <summary>
    /// 测试结果类型。
    /// </summary>
    [System.Flags]
    public enum TestResult
    {
        /// <summary>
        /// 未定义
        /// </summary>
        None = 0,

        /// <summary>
        /// 空白
        /// </summary>
        Empty = 1,

        /// <summary>
        /// 错误
        /// </summary>
        Error = 2,

        /// <summary>
        /// 意义不明
        /// </summary>
        Unknown = 4,

        /// <summary>
        /// 除NCCLS标准外的敏感判读结果
        /// </summary>
        SUnknown = 8,

        /// <summary>
        /// 除NCCLS标准外的耐药判读结果
        /// </summary>
        RUnknown = 16,

        /// <summary>
        /// 除NCCLS标准外的非折点判读结果
        /// </summary>
        SUnknownNR = 32,

        /// <summary>
        /// 非敏感结果
        /// </summary>
        NS = 64,

        /// <summary>
        /// 中介结果
        /// </summary>
        I = 128,

        /// <summary>
        /// 敏感结果
        /// </summary>
        S = 256,

        /// <summary>
        /// 耐药结果
        /// </summary>
        R = 512
    }

    /// <summary>
    /// Same result names as TestResult but with different bit values: S is 1 here and 256 in
    /// TestResult. Convert by name, never by casting the number.
    /// </summary>
    public enum TestResultOld
    {
        None = 0x0,
        S = 1,
        R = 2,
        I = 4,
        NS = 8,
        NR = 16,
        Unknown = 32,
        Error = 64,
    }

    /// <summary>
    /// Underlying values are Disk 0, Mic 1, Etest 2, the same as TestMethod. Order changes shift
    /// them.
    /// </summary>
    public enum TestType
    {
        Disk, Mic, Etest
    }

    /// <summary>
    /// WHONET数据列的校验结果标识
    /// </summary>
    [System.Flags]
    public enum WhoColValidationResult
    {
        /// <summary>
        /// 未设定（Unset the flag.）
        /// </summary>
        None = 0,
        /// <summary>
        /// 通过校验（Column passes validation.）
        /// </summary>
        Passed = 1,
        /// <summary>
        /// 存在提示（Informational issue.）
        /// </summary>
        Info = 2,
        /// <summary>
        /// 存在警告（Warning issue.）
        /// </summary>
        Warning = 4,
        /// <summary>
        /// 存在错误（Error issue.）
        /// </summary>
        Error = 8,
        /// <summary>
        /// 上述错误发生在WHONET对K-B标准判读的结果中。
        /// </summary>
        DrError = 16,
        /// <summary>
        /// 存在致命错误1（Must be non-empty, non-whitespace.）
        /// </summary>
        NullOrEmptyOrWhiteSpace = 32,
        /// <summary>
        /// 发生错误后经过修正（Corrected）
        /// </summary>
        Fixed = 64
    }

    /// <summary>
    /// Normal is 0 and is also the default value, so an unset field class reads as Normal.
    /// </summary>
    public enum WhoFieldClass
    {
        Normal, Disk, Mic, Etest
    }

    /// <summary>
    /// Bit flags, so Empty, True, False and Unknown may be combined. None (0) means no bit is set.
    /// </summary>
    [System.Flags]
    public enum SdrrComputeResult
    {
        /// <summary>
        /// 未知原因
        /// </summary>
        None = 0,

        /// <summary>
        /// 无数据
        /// </summary>
        Empty = 0x1,

        /// <summary>
        /// 真
        /// </summary>
        True = 0x2,

        /// <summary>
        /// 假
        /// </summary>
        False = 0x4,

        Unknown = 0x8
    }
}
