using Elledex.Convention.Enums;
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;

namespace Elledex.Convention.Models
{
    /// <summary>
    /// 基本数据结构列
    /// </summary>
    public class DataColumnNames
    {
        #region Basic

        /// <summary>
        /// 国家代码
        /// </summary>
        public const string COUNTRY_A = @"COUNTRY_A";

        /// <summary>
        /// 实验室编号
        /// </summary>
        public const string LABORATORY = @"LABORATORY";

        /// <summary>
        /// 患者来源
        /// </summary>
        public const string ORIGIN = @"ORIGIN";

        // 患者信息

        /// <summary>
        /// 患者ID
        /// </summary>
        public const string PATIENT_ID = @"PATIENT_ID";

        /// <summary>
        /// 名字
        /// </summary>
        public const string FIRST_NAME = @"FIRST_NAME";

        /// <summary>
        /// 姓氏
        /// </summary>
        public const string LAST_NAME = @"LAST_NAME";

        /// <summary>
        /// 全名
        /// </summary>
        public const string FULL_NAME = @"FULL_NAME";

        /// <summary>
        /// 性别
        /// </summary>
        public const string SEX = @"SEX";

        /// <summary>
        /// 年龄
        /// </summary>
        public const string AGE = @"AGE";

        /// <summary>
        /// 年龄类型
        /// </summary>
        public const string PAT_TYPE = @"PAT_TYPE";

        /// <summary>
        /// 出生日期
        /// </summary>
        public const string DATE_BIRTH = @"DATE_BIRTH";

        //患者科室或病房信息

        /// <summary>
        /// 科室/病区编码
        /// </summary>
        public const string WARD = @"WARD";

        /// <summary>
        /// 病区类型
        /// </summary>
        public const string WARD_TYPE = @"WARD_TYPE";

        /// <summary>
        /// 医院编码
        /// </summary>
        public const string INSTITUT = @"INSTITUT";

        /// <summary>
        /// 科室编码：用于区分多科室数据
        /// </summary>
        public const string DEPARTMENT = @"DEPARTMENT";

        /// <summary>
        /// 标本分离号
        /// 用于区分重复数据
        /// </summary>
        public const string SPEC_NUM = @"SPEC_NUM";

        /// <summary>
        /// 标本日期
        /// </summary>
        public const string SPEC_DATE = @"SPEC_DATE";

        /// <summary>
        /// 标本类型
        /// </summary>
        public const string SPEC_TYPE = @"SPEC_TYPE";

        /// <summary>
        /// 标本编码
        /// </summary>
        public const string SPEC_CODE = @"SPEC_CODE";

        /// <summary>
        /// 菌名
        /// </summary>
        public const string ORGANISM = @"ORGANISM";

        /// <summary>
        /// 菌名类型
        /// </summary>
        public const string ORG_TYPE = @"ORG_TYPE";

        /// <summary>
        /// 数据日期
        /// </summary>
        public const string DATE_DATA = @"DATE_DATA";

        /// <summary>
        /// ESBL的表型
        /// </summary>
        public const string ESBL = @"ESBL";

        /// <summary>
        /// β-内酰胺酶的表型
        /// </summary>
        public const string BETA_LACT = @"BETA_LACT";

        /// <summary>
        /// MRSA/MSSA表型
        /// </summary>
        public const string MRSA_SCRN = @"MRSA_SCRN";

        /// <summary>
        /// VRSA/VSSA的表型
        /// </summary>
        public const string VRSA_SCRN = @"VRSA_SCRN";

        /// <summary>
        /// 用氯林霉素诱导克林得霉素耐药的表型（iMLSB）
        /// </summary>
        public const string INDUC_CLI = @"INDUC_CLI";

        /// <summary>
        /// Hodge试验的表型
        /// </summary>
        public const string HODGE = @"HODGE";

        /// <summary>
        /// 碳青霉烯（carbapenem）的表型
        /// </summary>
        public const string CARBAPENEM = @"CARBAPENEM";

        /// <summary>
        /// 诊断结果
        /// </summary>
        public const string DIAGNOSIS = @"DIAGNOSIS";

        // DR耐药菌

        /// <summary>
        /// 病历号
        /// </summary>
        public const string ID_NUM = @"ID_NUM";

        /// <summary>
        /// 分离号
        /// </summary>
        public const string ISOL_NUM = @"ISOL_NUM";

        /// <summary>
        /// 病区名称
        /// </summary>
        public const string WARD_NAME = @"WARD_NAME";

        /// <summary>
        /// 标本名称
        /// </summary>
        public const string SPEC_NAME = @"SPEC_NAME";

        /// <summary>
        /// 菌名称
        /// </summary>
        public const string ORG_NAME = @"ORG_NAME";

        /// <summary>
        /// 碳青霉烯类酶基因:表型与耐药基因联合检测
        /// </summary>
        public const string CARBGENE = @"CARBGENE";

        /// <summary>
        /// mCIM/eCIM联合法结果
        /// </summary>
        public const string MCIM = @"MCIM";

        /// <summary>
        /// mCIM/eCIM联合法结果
        /// </summary>
        public const string ECIM = @"ECIM";

        #endregion Basic

        #region 结果

        /// <summary>
        /// 药敏仪器型号
        /// </summary>
        public const string INST_MODE = @"INST_MODE";

        /// <summary>
        /// 药敏仪器号
        /// </summary>
        public const string INST_NO = @"INST_NO";

        /// <summary>
        /// 药敏卡号
        /// </summary>
        public const string CARD_MODE = @"CARD_MODE";

        /// <summary>
        /// 药敏卡编码
        /// </summary>
        public const string CARD_SN = @"CARD_SN";

        /// <summary>
        /// 药敏检测日期
        /// </summary>
        public const string CARD_DATE = @"CARD_DATE";

        /// <summary>
        /// 药敏卡检测批次
        /// </summary>
        public const string CARD_LN = @"CARD_LN";

        /// <summary>
        /// 药敏链霉素编码
        /// </summary>
        public const string STR_NM = @"STR_NM";

        /// <summary>
        /// 药敏链霉素结果
        /// </summary>
        public const string STH_NM = @"STH_NM";

        /// <summary>
        /// 药敏庆大霉素编码
        /// </summary>
        public const string GEN_NM = @"GEN_NM";

        /// <summary>
        /// 药敏庆大霉素结果
        /// </summary>
        public const string GEH_NM = @"GEH_NM";

        /// <summary>
        /// 药敏甲氧苄啶/磺胺甲恶唑结果
        /// </summary>
        public const string SXT_NM = @"SXT_NM";

        // DISK

        /// <summary>
        /// DISK-头孢西丁
        /// </summary>
        public const string CSL_ND30 = @"CSL_ND30";

        /// <summary>
        /// DISK-头孢西丁
        /// </summary>
        public const string CSL_ND75 = @"CSL_ND75";

        /// <summary>
        /// DISK-万古霉素
        /// </summary>
        public const string VAN_ND30 = @"VAN_ND30";

        /// <summary>
        /// DISK-替考拉宁
        /// </summary>
        public const string TEC_ND30 = @"TEC_ND30";

        /// <summary>
        /// DISK-利奈唑胺
        /// </summary>
        public const string LNZ_ND30 = @"LNZ_ND30";

        /// <summary>
        /// DISK-奎奴普丁 / 达福普汀
        /// </summary>
        public const string QDA_ND15 = @"QDA_ND15";

        /// <summary>
        /// DISK-克林霉素
        /// </summary>
        public const string CLI_ND2 = @"CLI_ND2";

        // MIC

        /// <summary>
        /// MIC-万古霉素
        /// </summary>
        public const string VAN_NM = @"VAN_NM";

        /// <summary>
        /// MIC-替考拉宁
        /// </summary>
        public const string TEC_NM = @"TEC_NM";

        /// <summary>
        /// MIC-利奈唑胺
        /// </summary>
        public const string LNZ_NM = @"LNZ_NM";

        /// <summary>
        /// MIC-奎奴普丁 / 达福普汀
        /// </summary>
        public const string QDA_NM = @"QDA_NM";

        /// <summary>
        /// MIC-克林霉素
        /// </summary>
        public const string CLI_NM = @"CLI_NM";

        // E-test

        /// <summary>
        /// E-test-万古霉素
        /// </summary>
        public const string VAN_NE = @"VAN_NE";

        /// <summary>
        /// E-test-替考拉宁
        /// </summary>
        public const string TEC_NE = @"TEC_NE";

        /// <summary>
        /// E-test-利奈唑胺
        /// </summary>
        public const string LNZ_NE = @"LNZ_NE";

        /// <summary>
        /// DISK-氨曲南
        /// </summary>
        public const string ATM_ND30 = @"ATM_ND30";

        /// <summary>
        /// DISK-多黏菌素
        /// </summary>
        public const string POL_ND300 = @"POL_ND300";

        /// <summary>
        /// DISK-粘菌素
        /// </summary>
        public const string COL_ND10 = @"COL_ND10";

        /// <summary>
        /// MIC-氨曲南
        /// </summary>
        public const string ATM_NM = @"ATM_NM";

        /// <summary>
        /// MIC-多黏菌素
        /// </summary>
        public const string POL_NM = @"POL_NM";

        /// <summary>
        /// MIC-粘菌素
        /// </summary>
        public const string COL_NM = @"COL_NM";

        /// <summary>
        /// E-test-多黏菌素
        /// </summary>
        public const string POL_NE = @"POL_NE";

        /// <summary>
        /// E-test-粘菌素
        /// </summary>
        public const string COL_NE = @"COL_NE";

        #endregion 结果

        #region 整理扩展项

        /// <summary>
        /// 文件标识
        /// </summary>
        public const string FileId = @"FileId";

        /// <summary>
        /// 菌名
        /// </summary>
        public const string OrganId = @"OrganId";

        /// <summary>
        /// 用户标识
        /// </summary>
        public const string UserId = @"UserId";

        /// <summary>
        /// (已)排除
        /// </summary>
        public const string Excluded = @"Excluded";

        /// <summary>
        /// (已)验证
        /// </summary>
        public const string IsValid = @"IsValid";

        /// <summary>
        /// 是否删除
        /// </summary>
        public const string IsDelete = @"IsDelete";

        /// <summary>
        /// 此记录填写项目总数量
        /// </summary>
        public const string FilloutCount = @"FilloutCount";

        /// <summary>
        /// 此记录的错误数量
        /// </summary>
        public const string InvalidCount = @"InvalidCount";

        /// <summary>
        /// 基础项目填写数量
        /// </summary>
        public const string BasicFilloutCount = @"BasicFilloutCount";

        /// <summary>
        /// 基础错误项目数量
        /// </summary>
        public const string InvalidBasicCount = @"InvalidBasicCount";

        /// <summary>
        /// 明细项目填写数量
        /// </summary>
        public const string SpecialFilloutCount = @"SpecialFilloutCount";

        /// <summary>
        /// 明细错误项目数量
        /// </summary>
        public const string InvalidSpecialCount = @"InvalidSpecialCount";

        /// <summary>
        /// 扩散法填写项目数量
        /// </summary>
        public const string DiskFilloutCount = @"DiskFilloutCount";

        /// <summary>
        /// 扩散法错误项目数量
        /// </summary>
        public const string InvalidDiskCount = @"InvalidDiskCount";

        /// <summary>
        /// 稀释法填写项目数量
        /// </summary>
        public const string MicFilloutCount = @"MicFilloutCount";

        /// <summary>
        /// 稀释法错误项目数量
        /// </summary>
        public const string InvalidMicCount = @"InvalidMicCount";

        /// <summary>
        /// E-Test填写项目数量
        /// </summary>
        public const string EtestFilloutCount = @"EtestFilloutCount";

        /// <summary>
        /// E-Test错误项目数量
        /// </summary>
        public const string InvalidEtestCount = @"InvalidEtestCount";

        ///<summary>
        /// 药敏结果填写总数量
        /// </summary>
        public const string DrResultFilloutCount = @"DrResultFilloutCount";

        /// <summary>
        /// 药敏结果错误总数量
        /// </summary>
        public const string InvalidDrResultCount = @"InvalidDrResultCount";

        /// <summary>
        /// 已修复的数量
        /// </summary>
        public const string FixedCount = @"FixedCount";

        /// <summary>
        /// 未修复的数量
        /// </summary>
        public const string NotFixedCount = @"NotFixedCount";

        /// <summary>
        /// 未修复的试验结果数量 - 可能影响判显的数量
        /// </summary>
        public const string NotFixedDrCount = @"NotFixedDrCount";

        /// <summary>
        /// 每个病人的报告菌株
        /// </summary>
        public const string RptOrgPerPatient = "RptOrgPerPatient";

        /// <summary>
        /// 每个病人标本的报告菌株
        /// </summary>
        public const string RptOrgPerPatientSpecimen = "RptOrgPerPatientSpecimen";

        /// <summary>
        /// 每个病人带时间的报告菌株
        /// </summary>
        public const string RptOrgPerPatientWithTime = "RptOrgPerPatientWithTime";

        /// <summary>
        /// 每个病人标本带时间的报告菌株
        /// </summary>
        public const string RptOrgPerPatientSpecimenWithTime = "RptOrgPerPatientSpecimenWithTime";

        /// <summary>
        /// 报告时间间隔
        /// </summary>
        public const string RptOrgTimeSpan = "RptOrgTimeSpan";

        /// <summary>
        /// 菌种群
        /// </summary>
        public const string ORGGROUP = "ORGGROUP";

        /// <summary>
        /// 菌种科
        /// </summary>
        public const string ORGFAMILY = "ORGFAMILY";

        #endregion 整理扩展项
    }
}
