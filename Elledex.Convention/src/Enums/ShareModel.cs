namespace Elledex.Convention.Enums
{
    /// <summary>
    /// 输入的数据一致类型
    /// </summary>
    public enum DataFileType
    {
        OldExcel,
        NewExcel,

        /// <summary>
        /// WhoNet数据源(仅一个文件)
        /// </summary>
        Whonet,

        /// <summary>
        /// CARSS数据源(多个文件且没有格式转换映射表)
        /// </summary>
        Cams,
    }
}
namespace Elledex.Convention.Models
{
    /// <summary>
    /// 导出数据格式
    /// </summary>
    public enum ExportDataFileFormat
    {
        /// <summary>
        /// 导出为WhoNet格式
        /// </summary>
        WHONET_Excel,

        /// <summary>
        /// 导出为WhoNet格式
        /// </summary>
        WHONET_Dbase,

        /// <summary>
        /// 导出为WhoNet格式
        /// </summary>
        WHONET_Sqlite,
    }

    /// <summary>
    /// 输入的数据文件格式
    /// </summary>
    public enum DataFileFormat
    {
        /// <summary>
        /// 导出为WhoNet格式
        /// </summary>
        WHONET_Excel,

        /// <summary>
        /// 导出为WhoNet格式
        /// </summary>
        WHONET_Dbase,

        /// <summary>
        /// 导出为WhoNet格式
        /// </summary>
        WHONET_Sqlite,

        /// <summary>
        /// 是CARSS感染菌株登记系统导出的Cvs数据文件，由数据字典编写的核查规则进行验证
        /// </summary>
        CARSS,

        /// <summary>
        /// Laboratory information system source. Unlike the WHONET and CARSS members, it has no
        /// summary.
        /// </summary>
        LIS,

        /// <summary>
        /// 类型未知
        /// </summary>
        Unknown,
    }

    /// <summary>
    /// 注意：对使用<see cref="Elledex.Convention.Models.Log.WhoCellLogCollection"/>消息管理的可修正类型, 对当前值预处理时,先是进行验证,然后再进行格式整理,然后根据验证结果进行相应的修正.
    /// 另：<see cref="Elledex.Convention.Models.Log.WhoCellLogCollection"/>已记录了源值与目标值，所以此处用不着管理原始值与补漏值
    /// </summary>
    public enum DefaultValueType
    {
        /// <summary>
        /// 固定默认值本身的值,除非已存在修正值,否则所有修正值将被综上述逻辑一致而被修正为该恒定值
        /// <para>注意：因此类型是恒定修正值,所以不能将分离后的值恒定修正应用到实体属性 org2、org3、org4 上</para>
        /// </summary>
        Value = 0,

        /// <summary>
        /// 在导出时根据一些被称之为“规则”的权重关系来确定修正哪个数据列中的值
        /// 另：即没有明确信息可填充的缺少值
        /// </summary>
        Compute = 1,
    }

    /// <summary>
    /// 删除行原因
    /// </summary>
    public enum DeleteRowType
    {
        /// <summary>
        /// 空行
        /// </summary>
        Empty,

        /// <summary>
        /// 没有测试结果，需求中称N1，不计算
        /// </summary>
        NoTestResult,

        /// <summary>
        /// 质控
        /// </summary>
        Qc,

        /// <summary>
        /// 不支持的病原体，如Species == "???"
        /// </summary>
        NotSupportOrgType,
    }

    /// <summary>
    /// 去除重复菌株的方式
    /// </summary>
    public enum ExcludeRepetitiveOrganismOption
    {
        /// <summary>
        /// Values start at 1, so default(ExcludeRepetitiveOrganismOption), which is 0, is not one
        /// of the named options.
        /// </summary>
        None = 1,

        CarssPerPatient = 2,

        WhonetPerPatient = 3,
    }
}
