namespace Elledex.Convention.Services
{
    /// <summary>
    /// Each constant equals its own name through nameof, for example COUNTRY is "COUNTRY". Renaming
    /// a constant therefore changes the key string it gives.
    /// </summary>
    public static class DictionaryNames
    {
        /// <summary>
        /// 国家代码
        /// </summary>
        public const string COUNTRY = nameof(COUNTRY);
        /// <summary>
        /// 来源代码
        /// </summary>
        public const string ORIGIN = nameof(ORIGIN);
        /// <summary>
        /// 性别代码
        /// </summary>
        public const string SEX = nameof(SEX);
        /// <summary>
        /// 年龄单位代码
        /// </summary>
        public const string AGE_UNIT = nameof(AGE_UNIT);
        /// <summary>
        /// 患者类型代码
        /// </summary>
        public const string PAT_TYPE = nameof(PAT_TYPE);
        /// <summary>
        /// 病区代码
        /// </summary>
        public const string WARD = nameof(WARD);
        /// <summary>
        /// 病区类型代码
        /// </summary>
        public const string WARD_TYPE = nameof(WARD_TYPE);
        /// <summary>
        /// 标准科室代码
        /// </summary>
        public const string CARSS_DEPARTMENT = nameof(CARSS_DEPARTMENT);
        /// <summary>
        /// 标准科室类别代码
        /// </summary>
        public const string CARSS_DEPARTMENT_CLASS = nameof(CARSS_DEPARTMENT_CLASS);
        /// <summary>
        /// CFDSS科室代码
        /// </summary>
        public const string CFDSS_DEPARTMENT = nameof(CFDSS_DEPARTMENT);
        /// <summary>
        /// 细菌代码
        /// </summary>
        public const string ORGANISM = nameof(ORGANISM);
        /// <summary>
        /// 细菌分组代码
        /// </summary>
        public const string ORGANISM_GREM = nameof(ORGANISM_GREM);
        /// <summary>
        /// 细菌分组代码
        /// </summary>
        public const string ORGANISM_GREM_FUNGUS = nameof(ORGANISM_GREM_FUNGUS);
        /// <summary>
        /// 细菌分类代码
        /// </summary>
        public const string ORGANISM_CLASS = nameof(ORGANISM_CLASS);
        /// <summary>
        /// 细菌（含细菌分类）代码
        /// </summary>
        public const string ORGANISM_AND_ORGANISM_CLASS = nameof(ORGANISM_AND_ORGANISM_CLASS);
        /// <summary>
        /// 细菌类别代码
        /// </summary>
        public const string ORGANISM_TYPE = nameof(ORGANISM_TYPE);
        /// <summary>
        /// 标本代码
        /// </summary>
        public const string SPECIMEN = nameof(SPECIMEN);
        /// <summary>
        /// 标本分类代码
        /// </summary>
        public const string SPECIMEN_CLASS = nameof(SPECIMEN_CLASS);
        /// <summary>
        /// 药物代码
        /// </summary>
        public const string DRUG = nameof(DRUG);
        /// <summary>
        /// 药物分类代码
        /// </summary>
        public const string DRUG_CLASS = nameof(DRUG_CLASS);
        /// <summary>
        /// 药物亚类代码
        /// </summary>
        public const string DRUG_SUBCLASS = nameof(DRUG_SUBCLASS);
        /// <summary>
        /// 药物检测字段代码
        /// </summary>
        public const string DRUG_METHOD_FIELD = nameof(DRUG_METHOD_FIELD);
        /// <summary>
        /// 标准检测字段代码
        /// </summary>
        public const string STANDARD_FIELD = nameof(STANDARD_FIELD);
        /// <summary>
        /// 标准检测字段代码
        /// </summary>
        public const string STANDARD_DETECT_FIELD = nameof(STANDARD_DETECT_FIELD);
        /// <summary>
        /// 指南代码
        /// </summary>
        public const string GUIDELINE = nameof(GUIDELINE);
        /// <summary>
        /// 检测方法代码
        /// </summary>
        public const string TEST_METHOD = nameof(TEST_METHOD);
        /// <summary>
        /// 碳青酶烯酶调查项目代码
        /// </summary>
        public const string CARBGENE = nameof(CARBGENE);
        /// <summary>
        /// 检测项目代码
        /// </summary>
        public const string DETECT = nameof(DETECT);
        /// <summary>
        /// 检测项目结果代码
        /// </summary>
        public const string DETECT_RESULT = nameof(DETECT_RESULT);
        /// <summary>
        /// 行政区划代码
        /// </summary>
        public const string REGION = nameof(REGION);
        /// <summary>
        /// 省（市）行政区划代码
        /// </summary>
        public const string PROVINCE = nameof(PROVINCE);
        /// <summary>
        /// 病区名称与标准科室代码对照表
        /// </summary>
        public const string WARD_CARSS_DEPARTMENT_MAPPING1 = nameof(WARD_CARSS_DEPARTMENT_MAPPING1);
        /// <summary>
        /// 科室名称与标准科室代码对照表
        /// </summary>
        public const string WARD_CARSS_DEPARTMENT_MAPPING2 = nameof(WARD_CARSS_DEPARTMENT_MAPPING2);
    }
}
