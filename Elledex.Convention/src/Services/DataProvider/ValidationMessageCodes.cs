namespace Elledex.Convention.Services.DataProvider
{
    /// <summary>
    /// EMS Message 存放在资源文件中
    /// 格式化字符串 参考链接： https://msdn.microsoft.com/en-us/library/system.string.format.aspx
    /// </summary>
    public static class ValidationMessageCodes
    {
        #region File Messages 文件级错误

        /// <summary>
        /// 对应EMS.MsgCode.Number = 1 ,
        /// 文件检索 文件未找到可用数据
        /// 
        /// </summary>
        public const string FILE_NO_RECORDS = "f01";

        /// <summary>
        /// f02 
        /// Data formatted file {0} is aborted. No valid rows can not be found. And {1} QC rows has been deleted,{2} Test rows has been deleted..
        /// </summary>
        public const string FILE_QC_AND_EX_DATA_EXCLUDED_AFTER_NO_RECORDS = "f02";

        /// <summary>
        /// 对应EMS.MsgCode.Number=2 
        /// 文件检索 文件缺少必备字段 
        /// 
        /// </summary>
        public const string FILE_REQUIRED_COLUMN_NOT_EXISTS = "f03";

        /// <summary>
        /// f04
        /// 文件检索 文件缺少监测项目字段
        /// </summary>
        public const string FILE_NOT_FOUND_MONITOR_COLUMN = "f04";

        /// <summary>
        /// f05 
        /// 文件检索 文件存在无效的字段-忽略
        /// </summary>
        public const string FILE_IGNORE_UNKNOWN_COLUMN = "f05";

        /// <summary>
        /// f06
        /// and the column value will replaced recovered/system generated default value 
        /// 
        /// </summary>
        public const string FILE_COLUMN_EXISTS_REQUIRED_AUTO_GENERATED_INFO = "f06";

        /// <summary>
        /// f07
        /// If the column value is the only required column for that whole record, the record will be excluded by validation
        /// 
        /// </summary>
        public const string FILE_COLUMN_EXISTS_REQUIRED_AUTO_GENERATED_WARNING = "f07";

        /// <summary>
        /// f08
        /// Try to use default value replace that column value,if it did not works, the record will be excluded by validation
        /// 
        /// </summary>
        public const string FILE_COLUMN_EXISTS_REQUIRED_AUTO_GENERATED_ERROR = "f08";

        /// <summary>
        /// f10
        /// 
        /// </summary>
        public const string FILE_QC_AND_EX_RECORD_EXCLUDED = "f10";

        /// <summary>
        /// 对应EMS.MsgCode.Number = 3
        /// 
        /// </summary>
        public const string FILE_NOT_SUPPORT_ORGANISM_TYPE = "f11";

        /// <summary>
        /// f12
        /// Data formatted file {0} is broken.The data column value may has conflict.The full column name is {1},the rear column name is repeat and the conflict data will not imported.
        /// 
        /// </summary>
        public const string FILE_IGNORE_DATA_TYPE_CONFLICT_COLUMN = "f12";

        /// <summary>
        /// f13
        /// file does not have any valid monitor column.
        /// </summary>
        public const string FILE_NOT_FOUND_TEST_COLUMN = "f13";

        /// <summary>
        /// f20
        /// row is empty will removed
        /// 
        /// </summary>
        public const string FILE_EMPTY_ROW_EXCLUDED = "f20";

        /// <summary>
        /// f21
        /// row of antibiotics is empty will removed
        /// 
        /// </summary>
        public const string FILE_EMPTY_TEST_METHODS_ROW_EXCLUDED = "f21";

        /// <summary>
        /// f22
        /// row of antibiotics is empty if it has standard mapping item then reserver else removed
        /// </summary>
        public const string FILE_EMPTY_TEST_METHODS_ROW_RESERVED = "f22";

        /// <summary>
        /// f30
        /// Column data conversion : the main column value will be copied to the dependency column. The default value of main column is {0} and the dependency column is {1}.The total row count is {2}.
        /// 
        /// 
        /// </summary>
        public const string FILE_SAME_COLUMN_CONVERT = "f30";

        /// <summary>
        /// f31
        /// The TestedOn column value will be fixed 
        /// </summary>
        public const string FILE_COLUMN_NAME_FORMAT_FIXED = "f31";

        /// <summary>
        /// f80
        /// 
        /// </summary>
        public const string FILE_EXCLUDED_REPEATED_ORGANISM = "f80";

        /// <summary>
        /// f91
        /// excel/csv等解析失败时候的错误：有重复的列
        /// </summary>
        public const string FILE_EXCEL_DUPLICATE_COLUMN_ERROR = "f91";

        /// <summary>
        /// f92
        /// excel/csv等解析失败时候的错误：存在空列
        /// </summary>
        public const string FILE_EXCEL_EMPTY_COLUMN = "f92";

        /// <summary>
        /// f93
        /// excel/csv等解析失败时候的错误：有未知的读取行错误
        /// </summary>
        public const string FILE_EXCEL_ROW_EXCEPTION_SUMMARY = "f93";

        /// <summary>
        /// f94
        /// excel/csv等解析失败时候的错误：空行
        /// </summary>
        public const string FILE_EXCEL_NULL_ROW = "f94";

        /// <summary>
        /// f95
        /// excel/csv等解析失败时候的错误：有重复的列
        /// </summary>
        public const string FILE_DBASE_DUPLICATE_COLUMN_ERROR = "f95";

        /// <summary>
        /// f98
        /// 文件解析失败时候的错误
        /// </summary>
        public const string FILE_EXCEL_OLD_FORMAT = "f98";

        /// <summary>
        /// f99
        /// 文件解析失败时候的错误
        /// </summary>
        public const string FILE_UNKNOWN_FILE_FORMAT_ERROR = "f99";

        #endregion

        #region Data Record Messages 数据(行)验证

        /// <summary>
        /// c001 
        /// 
        /// </summary>
        public const string UNKNOWN_ERROR_CLEARED = "c001";

        /// <summary>
        /// c002
        /// 
        /// This error means that the data should not be empty
        /// </summary>
        public const string DATA_REQUIRED = "c002";

        /// <summary>
        /// The codes in this group share a base name and differ by suffix: CLEARED, RESERVED,
        /// REPLACE/REPLACED, CONVERTED or DELETE_ROW. Each code value must stay unique across the
        /// whole class.
        /// </summary>
        public const string DATA_REQUIRED_DELETE_ROW = "c003";

        /// <summary>
        /// c004
        /// 
        /// </summary>
        public const string DATA_OVERLENGTH_CLEARED = "c004";

        /// <summary>
        /// These are const fields, so their values are copied into calling assemblies at compile
        /// time. Changing a value needs those assemblies rebuilt.
        /// </summary>
        public const string DATA_OVERLENGTH_RESERVED = "c005";

        /// <summary>
        /// Row-deleting counterpart of the two over-length codes above.
        /// </summary>
        public const string DATA_OVERLENGTH_DELETE_ROW = "c006";


        /// <summary>
        /// c007
        /// 
        /// </summary>
        public const string DATA_WRONG_DATE_FORMAT_CLEARED = "c007";

        /// <summary>
        /// c008
        /// 
        /// </summary>
        public const string DATA_WRONG_DATE_FORMAT_RESERVED = "c008";

        /// <summary>
        /// c009
        /// 
        /// </summary>
        public const string DATA_WRONG_DATE_FORMAT_CONVERTED = "c009";

        /// <summary>
        /// Row-deleting member of the date-format family c007 to c010.
        /// </summary>
        public const string DATA_WRONG_DATE_FORMAT_DELETE_ROW = "c010";

        /// <summary>
        /// c011 
        /// 
        /// </summary>
        public const string DATA_WRONG_NUMBER_FORMAT_CLEARED = "c011";

        /// <summary>
        /// c012 
        /// 
        /// </summary>
        public const string DATA_WRONG_DICT_VALUE_REPLACE = "c012";


        /// <summary>
        /// c013 
        /// 
        /// </summary>
        public const string DATA_VALUE_NOT_IN_DICTIONARY_CLEARED = "c013";

        /// <summary>
        /// The not-in-dictionary family runs c013, c014 and c015, with the suffixes in the same
        /// order as the other families.
        /// </summary>
        public const string DATA_VALUE_NOT_IN_DICTIONARY_RESERVED = "c014";

        /// <summary>
        /// Row-deleting member of the not-in-dictionary family.
        /// </summary>
        public const string DATA_VALUE_NOT_IN_DICTIONARY_DELETE_ROW = "c015";

        /// <summary>
        /// c016
        /// </summary>
        public const string DATA_COMPUTE_RESULT_NOT_MATCH_CURRENT_VALUE_REPLACE = "c016";

        /// <summary>
        /// c017
        /// 
        /// </summary>
        public const string DATA_CAN_NOT_COMPUTE_AND_REQUIRED = "c017";

        /// <summary>
        /// c018
        /// 
        /// </summary>
        public const string DATA_CAN_NOT_COMPUTE_AND_REQUIRED_DELETE_ROW = "c018";

        /// <summary>
        /// Covers the case where the source value is empty. c017 and c018 cover a compute failure
        /// on a source value that is present.
        /// </summary>
        public const string DATA_CAN_NOT_COMPUTE_FROM_EMPTY_VALUE_AND_REQUIRED = "c019";

        /// <summary>
        /// Row-deleting counterpart of c019.
        /// </summary>
        public const string DATA_CAN_NOT_COMPUTE_FROM_EMPTY_VALUE_AND_REQUIRED_DELETE_ROW = "c020";

        /// <summary>
        /// c021
        /// 
        /// </summary>
        public const string DATA_CAN_NOT_COMPUTE_AND_NOT_IN_DICTIONARY_CLEARED = "c021";

        /// <summary>
        /// c022
        /// 
        /// </summary>
        public const string DATA_CAN_NOT_COMPUTE_AND_NOT_IN_DICTIONARY_RESERVED = "c022";

        /// <summary>
        /// Row-deleting member of the c021 to c023 family.
        /// </summary>
        public const string DATA_CAN_NOT_COMPUTE_AND_NOT_IN_DICTIONARY_DELETE_ROW = "c023";

        /// <summary>
        /// c024
        /// 
        /// </summary>
        public const string DATA_NULL_VALUE_REPLACE_WITH_DEFAULT_VALUE = "c024";

        /// <summary>
        /// c025
        /// 
        /// </summary>
        public const string DATA_WRONG_VALUE_REPLACE_WITH_DEFAULT_VALUE = "c025";

        /// <summary>
        /// c026
        /// 
        /// </summary>
        public const string DATA_AGE_IS_ZERO_M_OR_ZERO_Y_AGE_CLEARED = "c026";

        /// <summary>
        /// c027 受量表报错代码
        /// </summary>
        public const string DATA_AGE_IS_DOUBLE_TO_INT_REPLACE = "c027";


        /// <summary>
        /// c028 错误用于 出生日期值
        /// </summary>
        public const string DATA_WRONG_VALUE_CLEARED = "c028";

        /// <summary>
        /// c029
        /// </summary>
        public const string DATA_AGE_IS_ZERO_M_OR_ZERO_Y_PAT_TYPE_ERROR = "c029";

        /// <summary>
        /// c030 fills an empty value with the computed value; c031 overwrites a present value that
        /// differs from it.
        /// </summary>
        public const string DATA_NULL_VALUE_REPLACE_WITH_COMPUTE_VALUE = "c030";

        /// <summary>
        /// Overwrites an existing value that differs from the computed value.
        /// </summary>
        public const string DATA_NOT_MATCH_VALUE_REPLACE_WITH_COMPUTE_VALUE = "c031";

        /// <summary>
        /// No message text or variants are defined here, unlike the neighbouring families.
        /// </summary>
        public const string DATA_CAN_NOT_GENERATE_PAT_TYPE = "c032";

        /// <summary>
        /// c033
        /// </summary>
        public const string DATA_WARD_VALUE_NOT_IN_DICTIONARY_CLEARED = "c033";

        /// <summary>
        /// c034
        /// </summary>
        public const string DATA_WARD_VALUE_NOT_IN_DICTIONARY_RESERVED = "c034";

        /// <summary>
        /// c035
        /// </summary>
        public const string DATA_WARD_VALUE_NOT_IN_DICTIONARY_DELETE_ROW = "c035";

        /// <summary>
        /// c036
        /// 
        /// </summary>
        public const string DATA_WRONG_ORGANISM_CODE_DELETE_ROW = "c036";

        /// <summary>
        /// c037
        /// </summary>
        public const string DATA_WRONG_VALUE_REPLACE_WITH_CORRECT_VALUE = "c037";

        /// <summary>
        /// c038
        /// </summary>
        public const string DATA_CAN_NOT_COMPUTE_FULLNAME_VALUE_AND_REQUIRED = "c038";

        /// <summary>
        /// c039
        /// </summary>
        public const string DATA_SPEC_DATE_OUT_OF_RANGE = "c039";

        /// <summary>
        /// c040
        /// </summary>
        public const string DATA_WRONG_KB_VALUE_CLEARED = "c040";

        /// <summary>
        /// c041
        /// </summary>
        public const string DATA_WRONG_KB_VALUE_REPLACED = "c041";

        /// <summary>
        /// c042
        /// </summary>
        public const string DATA_WRONG_KB_VALUE_RESERVED = "c042";

        /// <summary>
        /// c043
        /// </summary>
        public const string DATA_WRONG_MIC_VALUE_CLEARED = "c043";

        /// <summary>
        /// c044
        /// </summary>
        public const string DATA_WRONG_MIC_VALUE_REPLACED = "c044";

        /// <summary>
        /// c045
        /// </summary>
        public const string DATA_WRONG_MIC_VALUE_RESERVED = "c045";

        /// <summary>
        /// c046
        /// </summary>
        public const string DATA_WRONG_ETEST_VALUE_CLEARED = "c046";

        /// <summary>
        /// c047
        /// </summary>
        public const string DATA_WRONG_ETEST_VALUE_REPLACED = "c047";

        /// <summary>
        /// c048
        /// </summary>
        public const string DATA_WRONG_ETEST_VALUE_RESERVED = "c048";

        // geh_nm

        public const string DATA_WRONG_MIC_GEH_NM_VALUE_CLEARED = "c049";

        // sth_nm

        public const string DATA_WRONG_MIC_STH_NM_VALUE_CLEARED = "c050";

        // sxt_nm

        public const string DATA_WRONG_MIC_SXT_NM_VALUE_CONVERTED = "c051";

        /// <summary>
        /// The numbering jumps from c055 to c061 and from c072 to c080. Keep the gaps so that
        /// stored codes keep their meaning.
        /// </summary>
        public const string DATA_COMPUTE_FIELD_IS_NULL_CAN_NOT_COMPUTE_AND_REQUIRED = "c052";

        /// <summary>
        /// Separate from the generic c017 so that department failures can be reported on their own.
        /// </summary>
        public const string DATA_DEPARTMENT_CAN_NOT_COMPUTE_AND_REQUIRED = "c053";

        /// <summary>
        /// Fills an empty full-name value.
        /// </summary>
        public const string DATA_NULL_FULLNAME_REPLACE = "c054";

        /// <summary>
        /// Combines a compute failure with a dictionary replacement in one code.
        /// </summary>
        public const string DATA_CAN_NOT_COMPUTE_AND_WRONG_DICT_VALUE_REPLACE = "c055";

        /// <summary>
        /// The compute-mismatch family c061 to c064 follows the same suffix order as the others.
        /// </summary>
        public const string DATA_COMPUTE_VALUE_NOT_MATCH_CURRENT_VALUE_CLEARED = "c061";

        public const string DATA_COMPUTE_VALUE_NOT_MATCH_CURRENT_VALUE_REPLACE = "c062";

        public const string DATA_COMPUTE_VALUE_NOT_MATCH_CURRENT_VALUE_RESERVED = "c063";

        /// <summary>
        /// Row-deleting member of the compute-mismatch family.
        /// </summary>
        public const string DATA_COMPUTE_VALUE_NOT_MATCH_CURRENT_VALUE_DELETE_ROW = "c064";

        /// <summary>
        /// The org-type family c070 to c072 has the CLEARED, RESERVED and DELETE_ROW variants.
        /// </summary>
        public const string DATA_INVALID_RESULT_FOR_ORG_TYPE_CLEARED = "c070";

        public const string DATA_INVALID_RESULT_FOR_ORG_TYPE_RESERVED = "c071";

        /// <summary>
        /// Row-deleting member of the org-type family.
        /// </summary>
        public const string DATA_INVALID_RESULT_FOR_ORG_TYPE_DELETE_ROW = "c072";

        /// <summary>
        /// The "maybe is" codes c080 to c093 report a value that looks as if it belongs to a
        /// different test method.
        /// </summary>
        public const string DATA_WRONG_KB_VALUE_MAYBE_IS_MIC_VALUE_CLEARED = "c080";

        public const string DATA_WRONG_KB_VALUE_MAYBE_IS_MIC_VALUE_RESERVED = "c081";

        public const string DATA_WRONG_MIC_VALUE_MAYBE_IS_KB_VALUE_CLEARED = "c082";

        public const string DATA_WRONG_MIC_VALUE_MAYBE_IS_KB_VALUE_RESERVED = "c083";

        public const string DATA_WRONG_ETEST_VALUE_MAYBE_IS_KB_VALUE_CLEARED = "c084";

        public const string DATA_WRONG_ETEST_VALUE_MAYBE_IS_KB_VALUE_RESERVED = "c085";

        /// <summary>
        /// c086 to c089 cover the geh_nm and sth_nm columns.
        /// </summary>
        public const string DATA_WRONG_MIC_GEH_NM_VALUE_MAYBE_IS_NORMAL_MIC_VALUE_CLEARED = "c086";

        public const string DATA_WRONG_MIC_GEH_NM_VALUE_MAYBE_IS_KB_VALUE_CLEARED = "c087";

        public const string DATA_WRONG_MIC_STH_NM_VALUE_MAYBE_IS_NORMAL_MIC_VALUE_CLEARED = "c088";

        public const string DATA_WRONG_MIC_STH_NM_VALUE_MAYBE_IS_KB_VALUE_CLEARED = "c089";

        /// <summary>
        /// c090 and c091 fill an empty _nm value from the paired column when that value is
        /// accepted.
        /// </summary>
        public const string DATA_GEH_NM_ISNULL_BUT_GEN_NM_VALUE_IS_CORRECT_VALUE_REPLACED = "c090";

        public const string DATA_STH_NM_ISNULL_BUT_STR_NM_VALUE_IS_CORRECT_VALUE_REPLACED = "c091";

        /// <summary>
        /// The reverse direction of c086 and c088.
        /// </summary>
        public const string DATA_WRONG_MIC_VALUE_MAYBE_IS_GEH_NM_VALUE_CLEARED = "c092";

        public const string DATA_WRONG_MIC_VALUE_MAYBE_IS_STH_NM_VALUE_CLEARED = "c093";


        // RareDR
        public const string DATA_RAREDR = "rdr01";
        /// <summary>
        /// These codes use their own prefix rather than the c-number series, so they do not collide
        /// with it.
        /// </summary>
        public const string DATA_CARSS_GUIDELINE_REQUIRED_TEST = "crs01";
        /// <summary>
        /// Part of the same crs-prefixed group.
        /// </summary>
        public const string DATA_CARSS_BREAKPOINT_RANGE = "crs02";
        /// <summary>
        /// Part of the same crs-prefixed group.
        /// </summary>
        public const string DATA_CARSS_SPN_OXA_PEN = "crs03";

        /// <summary>
        /// s001
        /// </summary>
        public const string SYS_DICTIONARY_NOT_FIND = "s001";

        #endregion
    }
}
