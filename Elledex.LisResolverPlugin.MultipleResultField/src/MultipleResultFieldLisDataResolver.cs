/*
 * Reads a delimited LIS text export whose first line names its columns and turns it into a
 * WHONET-style table with one row per patient, specimen and organism and one column per drug
 * result. The parts fit together in sequence. GetFileEncodeType picks an encoding from the leading
 * bytes, and GetSeparator guesses the delimiter from the header line. ReadRawLisData then loads
 * every line as strings into a DataTable named by the upper-cased headers.
 * ConvertRawLisDataToRawWhonetData merges consecutive rows that share a specimen key and writes
 * each result under an MIC, KB or ETEST column. Drug, organism and specimen names missing from the
 * config maps are counted and returned as dictionaries with empty mappings.
 */
using Elledex.Convention.Services;
using Elledex.LisDataResolver;
using Elledex.LisDataResolver.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;

namespace Elledex.LisResolverPlugin.Default
{
    /// <summary>
    /// Implements the resolver contract. The instance keeps no parsing state between calls, so
    /// every method works only from its arguments and the config passed in; the only stored field
    /// is the channel set through SetMainAppChannel.
    /// </summary>
    public class MultipleResultFieldLisDataResolver : ILisDataResolver
    {
        /// <summary>
        /// Builds a new descriptor on each call. The fixed Id distinguishes this resolver from
        /// others, and Comment holds the user-facing description of the expected file layout and
        /// supported delimiters.
        /// </summary>
        public LisDataResolverInfo GetRegisterInfo()
        {
            LisDataResolverInfo info = new LisDataResolverInfo();
            info.Id = new Guid("{00000002-74FA-4730-8425-3450B0FC1DF1}");
            info.Name = "多药敏结果字段通用 LIS 数据文件解析器";
            info.Company = "示例科技集团";
            info.Authors = "示例科技集团";
            info.Delimiter = "*";
            info.Version = "1.0";
            info.Comment =
@"多药敏结果字段通用 LIS 数据文件解析器，
文件的格式要满足如下条件（标记为“*”星号的字段是必须存在的，否则无法转换成功）：
该文件的显著特点是有三个“药敏结果”字段，分别为 KB、MIC和ETEST，特殊情况的 ESBL 结果也保存在这三个字段中，各字段说明如下：

|-----------------------------------------------------------------------------------------------------|
|   字段名   |                                说明                             |       样例           |
|-----------------------------------------------------------------------------------------------------|
| *病历号    | 可以为住院病历号或者门诊病号                                    |  H012019020100001    |
| *姓名      | 病人的姓名                                                      |  郭靖                |
| *性别      | 通常为男、女或者m、f                                            |  男、女、m、f        |
| *年龄      | 格式为数字+年龄单位，如 20d 可代表新生儿刚出生20天，还支持如下  |  15、20d、2w、3m     |
|            | d：代表天、w：代表周、m：代表月、y：代表岁（可以不填）          |                      |
|  年龄单位  | 可选字段，有的LIS会用到，填写了年龄单位就不要在年龄中带单位     |  岁、月、周、天      |
| *细菌      | 细菌名称，原则上应细化到种，如大肠埃希菌，而不是肠杆菌科        |  大肠埃希菌          |
| *标本编码  | 用于唯一标记一份标本的编号                                      |  S20190601000005     |
| *标本类型  | 表示标本的种类，如痰、尿、血等等                                |  痰                  |
| *标本日期  | 通常为标本的采集日期，以 2019-01-01 或者 2019/1/1 标准为宜      |  2019年10月18日      |
| *抗生素名称| 抗生素的药学名称如：复方磺胺甲噁唑，不要填写商品名称如：泰诺，  |  美罗培南            |
|            | 也可以为特殊试验的名称如：诱导克林霉素耐药实验、头孢西丁筛选试验|  ESBL、MRSA          |
| *药敏方法  | 只能为：“KB”、“MIC”、“ETEST”，表示药敏结果是什么方法做的  |  KB、MIC、ETEST      |
| *KB        | 用于保存纸片法药敏结果，6-80纯数字，特殊试验可以用 +、- 号表示  |  14、28、+、-        |
| *MIC       | 用于保存MIC法药敏结果，特殊试验可以用 +、- 号表示               |  0.25、32、+、-      |
|  ETEST     | 可选字段，用于保存ETEST法药敏结果，特殊试验可以用 +、- 号表示   |  0.15、3.5、17       |
|  诊断      | 可选字段，保存诊断结果                                          |  新型冠状病毒感染    |
|-----------------------------------------------------------------------------------------------------|

系统会自动检测数据分隔符，但可能会有意外情况出现需要您手动设置，目前支持的分隔符有：“TAB制表符”、“|”、“;”、“,”、“@”、“·”< --注意这个符号不是“单引号”而是键盘上 ESC 键下面，数字1前面的那个字符。";

            // The data version list holds a single entry.
            info.DataVersions = new string[] { "9999" };
            return info;
        }
        /// <summary>
        /// Returns null for an empty file; otherwise only the first line is passed to the
        /// frequency-based detection below.
        /// </summary>
        public string GetSeparator(string fullFileName, Encoding encoding)
        {
            IEnumerable<string> lines = File.ReadLines(fullFileName, encoding);
            // Count() enumerates the lazy line sequence to its end, and First() then enumerates it
            // again from the start to get the header.
            if (lines.Count() == 0)
            {
                return null;
            }
            string firstLine = lines.First();
            return GetSeparatorByFirstLine(firstLine, encoding);
        }

        /// <summary>
        /// Every LisFieldName is empty, so in ReadRawLisData no header is matched through this list
        /// and columns keep their upper-cased header text. Column names such as PATIENT_ID
        /// therefore have to appear literally in the file header, in any letter case.
        /// </summary>
        public IList<FieldMapItem> GetKeyFieldMapList()
        {
            return new List<FieldMapItem>()
            {
                new FieldMapItem(){ StandardFieldName ="PATIENT_ID",LisFieldName=""},
                new FieldMapItem(){ StandardFieldName ="FULL_NAME",LisFieldName=""},
                new FieldMapItem(){ StandardFieldName ="SEX",LisFieldName=""},
                new FieldMapItem(){ StandardFieldName ="AGE",LisFieldName=""},
                new FieldMapItem(){ StandardFieldName ="AGE_UNIT",LisFieldName=""},
                new FieldMapItem(){ StandardFieldName ="WARD",LisFieldName=""},
                new FieldMapItem(){ StandardFieldName ="SPEC_NUM",LisFieldName=""},
                new FieldMapItem(){ StandardFieldName ="SPEC_DATE",LisFieldName=""},
                new FieldMapItem(){ StandardFieldName ="SPEC_TYPE",LisFieldName=""},
                new FieldMapItem(){ StandardFieldName ="ORGANISM",LisFieldName=""},
                new FieldMapItem(){ StandardFieldName ="DRUG_NAME",LisFieldName=""},
                new FieldMapItem(){ StandardFieldName ="METHOD",LisFieldName=""},
                new FieldMapItem(){ StandardFieldName ="MIC",LisFieldName=""},
                new FieldMapItem(){ StandardFieldName ="KB",LisFieldName=""},
                new FieldMapItem(){ StandardFieldName ="ETEST",LisFieldName=""},
                new FieldMapItem(){ StandardFieldName ="DIAGNOSE",LisFieldName=""}
            };
        }

        /// <summary>
        /// Lists the sixteen standard fields with display labels. Required marks the fields the
        /// host must map. METHOD, MIC, KB, ETEST, AGE_UNIT and DIAGNOSE are optional, and the
        /// conversion code checks each of them with Columns.Contains before use.
        /// </summary>
        public IList<StandardField> GetStantardFieldList()
        {
            return new List<StandardField>()
            {
                new StandardField(){ FieldName="PATIENT_ID", FieldComment="病历号", Required=true},
                new StandardField(){ FieldName="FULL_NAME", FieldComment="姓名", Required=true},
                new StandardField(){ FieldName="SEX", FieldComment="性别", Required=true},
                new StandardField(){ FieldName="AGE", FieldComment="年龄", Required=true},
                new StandardField(){ FieldName="AGE_UNIT", FieldComment="年龄单位", Required=false},
                new StandardField(){ FieldName="WARD", FieldComment="科室", Required=true},
                new StandardField(){ FieldName="SPEC_NUM", FieldComment="标本号", Required=true},
                new StandardField(){ FieldName="SPEC_DATE", FieldComment="标本日期", Required=true},
                new StandardField(){ FieldName="SPEC_TYPE", FieldComment="标本类型", Required=true},
                new StandardField(){ FieldName="ORGANISM", FieldComment="细菌", Required=true},
                new StandardField(){ FieldName="DRUG_NAME", FieldComment="抗生素名称", Required=true},
                new StandardField(){ FieldName="METHOD", FieldComment="药敏方法", Required=false},
                new StandardField(){ FieldName="MIC", FieldComment="药敏结果MIC", Required=false},
                new StandardField(){ FieldName="KB", FieldComment="药敏结果KB", Required=false},
                new StandardField(){ FieldName="ETEST", FieldComment="药敏结果ETEST", Required=false},
                new StandardField(){ FieldName="DIAGNOSE", FieldComment="诊断", Required=false}
            };
        }

        /// <summary>
        /// Returns no predefined LIS field list.
        /// </summary>
        public IList<LisField> GetLisFieldList()
        {
            return null;
        }


        #region 数据文件解析器需要实现的函数。
        /// <summary>
        /// 用于自动检测文件中所采用的字段分割符
        /// 通过首行中可作为分隔符进行逐个分割，并计算分割后所取得的数量，数量最多者则认为是正确的分割符。
        /// </summary>
        /// <param name="firstLine"></param>
        /// <returns></returns>
        private string GetSeparatorByFirstLine(string firstLine, Encoding encoding)
        {
            // Only these eight characters are counted as candidate separators; any other character
            // in the header is ignored.
            char[] seps = { '\t', ';', ',', '|', '@', '`', '#', '^' };
            Dictionary<string, int> charStatistics = new Dictionary<string, int>();

            int length = firstLine.Length;
            // Walks the header once, counting each candidate character, so the dictionary ends up
            // holding only the candidates that actually occur.
            for (int i = 0; i < length; i++)
            {
                if (seps.Contains(firstLine[i]))
                {
                    if (charStatistics.ContainsKey(firstLine[i].ToString()))
                    {
                        charStatistics[firstLine[i].ToString()]++;
                    }
                    else
                    {
                        charStatistics[firstLine[i].ToString()] = 1;
                    }
                }
            }


            // The most frequent candidate wins. For the header "A,B,C|D", ',' is counted twice and
            // '|' once, so "," is returned.
            var orderCharStatistics = charStatistics.OrderByDescending(w => w.Value);
            // A header with no candidate character leaves the dictionary empty, and null is
            // returned to signal that no separator was found.
            if (orderCharStatistics == null || orderCharStatistics.Count() == 0)
            {
                return null;
            }
            return orderCharStatistics.First().Key;
        }

        /// <summary>
        /// 读取文件的列（属性）信息，通过访问LIS数据文件的首行获取。<para>不需要读取数据内容，以节省资源。</para>
        /// </summary>
        /// <param name="fullFileName"></param>
        /// <param name="separator"></param>
        /// <param name="encoding"></param>
        /// <returns></returns>
        public IList<string> ReadFileColumns(string fullFileName, string separator, Encoding encoding)
        {
            // Like GetSeparator, this reads only the first line. An empty file yields null rather
            // than an empty list.
            IEnumerable<string> lines = File.ReadLines(fullFileName, encoding);
            if (lines.Count() == 0)
            {
                return null;
            }
            string firstLine = lines.First();
            return ReadFileColumnByFirstLine(firstLine, separator, encoding);
        }
        /// <summary>
        /// 读取文件的列（属性）信息，通过访问LIS数据文件的首行获取。<para>不需要读取数据内容，以节省资源。</para>
        /// </summary>
        /// <param name="firstLine"></param>
        /// <param name="separator"></param>
        /// <param name="encoding"></param>
        /// <returns></returns>
        public IList<string> ReadFileColumnByFirstLine(string firstLine, string separator, Encoding encoding)
        {
            // StringSplitOptions.None keeps empty entries, so "A,,B" gives three names, "A", ""
            // and "B". This keeps header positions aligned with the data fields that
            // ReadRawLisData splits the same way.
            return firstLine.Split(new string[] { separator }, StringSplitOptions.None).ToList();
        }
        /// <summary>
        /// 通过列映射数据，将LIS的字段映射成标准字段。<para> columnMap中的Key值是大写的</para>
        /// </summary>
        /// <param name="lisDataColumnNames">LIS字段</param>
        /// <param name="columnMap">列映射关系集合</param>
        /// <returns></returns>
        public IList<string> DecodeLisDataColumn(IList<string> lisDataColumnNames, IDictionary<string, string> columnMap)
        {
            // The result has the same length and order as the input, so the position of each
            // element still matches the file column it came from.
            List<string> lisFileSuateColumnNames = new List<string>();
            int totalColumn = lisDataColumnNames.Count;
            for (int i = 0; i < totalColumn; i++)
            {
                // Names are upper-cased before lookup because columnMap keys are stored
                // upper-case. For example, "sex" is looked up as "SEX".
                string curColumnName = lisDataColumnNames[i].ToUpper();
                if (columnMap.ContainsKey(curColumnName))
                {
                    lisFileSuateColumnNames.Add(columnMap[curColumnName]);
                }
                else
                {
                    // An unmapped name is returned in its upper-cased form, not in its original
                    // spelling.
                    lisFileSuateColumnNames.Add(curColumnName);
                }
            }
            return lisFileSuateColumnNames;
        }
        /// <summary>
        /// 读取LIS数据文件（只是读取）的原始数据信息
        /// </summary>
        /// <returns></returns>
        public DataTable ReadRawLisData(string fullFileName, string separator, Encoding encoding)
        {
            // Supplies the header renaming list used in the header branch below.
            IList<FieldMapItem> fieldMapList = this.GetKeyFieldMapList();



            DataTable lisDataTable = new DataTable();
            // FileShare.None refuses other opens of the file while it is being read. Opening also
            // fails if another handle already holds the file.
            using (FileStream stream = new FileStream(fullFileName, FileMode.Open, FileAccess.Read, FileShare.None))
            {
                using (StreamReader rawStreamReader = new StreamReader(stream, encoding))
                {
                    string curLine = null;
                    int i = 0;
                    // Lines are read one at a time. The first line builds the columns and each
                    // later line becomes a row, so the whole file ends up in memory as strings.
                    while ((curLine = rawStreamReader.ReadLine()) != null)
                    {
                        //当处于第一行时，由于第一行是列字段名，所以我们需要通过这一行生成DataTable的列名
                        if (i == 0)
                        {
                            // The header is always the first physical line, even when it is blank.
                            foreach (string fieldName in this.ReadFileColumnByFirstLine(curLine, separator, encoding))
                            {
                                string upperCaseColName = fieldName.ToUpper();
                                // Every LisFieldName in GetKeyFieldMapList is empty, and an empty
                                // one matches no header, so headers are kept upper-cased. Two
                                // headers with the same resulting name make Columns.Add throw.
                                var fieldMapItem = fieldMapList.FirstOrDefault(w => !string.IsNullOrEmpty(w.LisFieldName) && w.LisFieldName == upperCaseColName);
                                // Every column is typed as string. All type handling is deferred
                                // to the conversion step, which reads values with Field<string>.
                                DataColumn col = new DataColumn(fieldMapItem != null ? fieldMapItem.StandardFieldName : upperCaseColName, typeof(string));
                                // Caption keeps the header in its original case, while ColumnName
                                // holds the upper-cased or mapped name.
                                col.Caption = fieldName;
                                lisDataTable.Columns.Add(col);
                            }
                        }
                        else if (!string.IsNullOrWhiteSpace(curLine))
                        {
                            // The split fields fill columns by position. A line with more fields
                            // than there are header columns throws. A line with fewer fields
                            // leaves the remaining columns null. Blank lines are skipped.
                            lisDataTable.Rows.Add(curLine.Split(new string[] { separator }, StringSplitOptions.None));
                        }
                        // The counter only separates the header line from the data lines; blank
                        // lines still advance it.
                        i++;
                    }
                    // Closing here is redundant with the using blocks, which dispose the reader
                    // and the stream anyway.
                    rawStreamReader.Close();
                }
            }
            // Marks every loaded row as Unchanged, so the table handed on carries no pending Added
            // state.
            lisDataTable.AcceptChanges();
            return lisDataTable;
        }
        /// <summary>
        /// 将原始的LIS数据转换为WHONET数据库的数据
        /// </summary>
        /// <param name="rawLisData"></param>
        /// <param name="config"></param>
        /// <returns></returns>
        public LisDataConvertResult ConvertRawLisDataToRawWhonetData(DataTable rawLisData, LisDataResolverConfig config)
        {


            // These three maps count occurrences of names that the config maps cannot translate.
            // Only the keys are used later, to build the dictionaries to be filled in.
            Dictionary<string, int> drugStatistics = new Dictionary<string, int>();
            Dictionary<string, int> specStatistics = new Dictionary<string, int>();
            Dictionary<string, int> organismStatistics = new Dictionary<string, int>();
            // The result is created first so the helper methods and the dictionary section can add
            // to it.
            LisDataConvertResult result = new LisDataConvertResult() { LisFileName = config.FileName };

            // Optional columns are checked once here instead of for every row. Each flag guards a
            // write to a column that GenerateRawWhonetDataTable creates under the same condition.
            bool hasSexColumn = rawLisData.Columns.Contains("SEX");
            bool hasAgeColumn = rawLisData.Columns.Contains("AGE");
            bool hasAgeUnitColumn = rawLisData.Columns.Contains("AGE_UNIT");
            bool hasSpecCodeColumn = rawLisData.Columns.Contains("SPEC_CODE");
            bool hasWardColumn = rawLisData.Columns.Contains("WARD");
            bool hasDepartmentColumn = rawLisData.Columns.Contains("DEPARTMENT");
            bool hasESBLColumn = rawLisData.Columns.Contains("ESBL");
            bool hasMRSAScrnColumn = rawLisData.Columns.Contains("MRSA_SCRN");
            bool hasBetalactColumn = rawLisData.Columns.Contains("BETA_LACT");
            bool hasInducCliColumn = rawLisData.Columns.Contains("INDUC_CLI");
            bool hasCarbapenemColumn = rawLisData.Columns.Contains("CARBAPENEM");
            bool hasMCIMColumn = rawLisData.Columns.Contains("MCIM");
            bool hasECIMColumn = rawLisData.Columns.Contains("ECIM");

            // These flags choose how results are located. With a METHOD column each row says which
            // result column to read; without one, MIC, KB and ETEST are tried in that order.
            bool hasMethodColumn = rawLisData.Columns.Contains("METHOD");
            bool hasMicColumn = rawLisData.Columns.Contains("MIC");
            bool hasKbColumn = rawLisData.Columns.Contains("KB");
            bool hasEtestColumn = rawLisData.Columns.Contains("ETEST");
            bool hasDiagnoseColumn = rawLisData.Columns.Contains("DIAGNOSE");


            // The output table starts with only the fixed and optional patient columns. Drug
            // columns are added while rows are processed.
            DataTable whonetDataTable = GenerateRawWhonetDataTable(rawLisData);

            // The key of the output row currently being filled. Starting with an empty string
            // forces a new output row for the first data line.
            string patientKey = "";
            DataRow currentRow = null;
            // PATIENT_ID, FULL_NAME, SPEC_NUM, SPEC_TYPE, SPEC_DATE, ORGANISM and DRUG_NAME are
            // read by name on every row, so the raw table must contain all of them or the indexer
            // throws.
            for (int i = 0; i < rawLisData.Rows.Count; i++)
            {
                DataRow lisDataRow = rawLisData.Rows[i];
                // The key joins patient, specimen and organism fields. A value of
                // "P1_Li_S5_blood_2020-01-01_E. coli" would be one key.
                string key = $"{lisDataRow["PATIENT_ID"]}_{lisDataRow["FULL_NAME"]}_{lisDataRow["SPEC_NUM"]}_{lisDataRow["SPEC_TYPE"]}_{lisDataRow["SPEC_DATE"]}_{lisDataRow["ORGANISM"]}";
                // Only consecutive rows with equal keys are merged. Three adjacent lines for one
                // isolate with different drugs become one output row, but if the same key
                // reappears after another isolate, it starts a second output row.
                if (key != patientKey)
                {
                    currentRow = whonetDataTable.NewRow();
                    // Patient and specimen fields are copied only from the first line of each
                    // group. Differing values on later lines of the same group are ignored.
                    currentRow["PATIENT_ID"] = lisDataRow.Field<string>("PATIENT_ID");
                    currentRow["FULL_NAME"] = lisDataRow.Field<string>("FULL_NAME");
                    currentRow["SPEC_NUM"] = lisDataRow.Field<string>("SPEC_NUM");
                    currentRow["SPEC_DATE"] = lisDataRow.Field<string>("SPEC_DATE");
                    // Specimen types found in SpecimanMap are replaced by the mapped value.
                    // Unmapped types are kept as they are and counted for the specimen dictionary,
                    // while empty ones leave the cell null.
                    string specType = lisDataRow.Field<string>("SPEC_TYPE");
                    if (!string.IsNullOrEmpty(specType))
                    {
                        if (config.SpecimanMap.ContainsKey(specType))
                        {
                            currentRow["SPEC_TYPE"] = config.SpecimanMap[specType];
                        }
                        else
                        {
                            if (specStatistics.ContainsKey(specType))
                            {
                                specStatistics[specType]++;
                            }
                            else
                            {
                                specStatistics[specType] = 1;
                            }
                            currentRow["SPEC_TYPE"] = specType;
                        }
                    }
                    // Organism names follow the same rule: translate through OrganismMap if
                    // possible, otherwise keep and count the name.
                    string organism = lisDataRow.Field<string>("ORGANISM");
                    if (!string.IsNullOrEmpty(organism))
                    {
                        if (config.OrganismMap.ContainsKey(organism))
                        {
                            currentRow["ORGANISM"] = config.OrganismMap[organism];
                        }
                        else
                        {
                            if (organismStatistics.ContainsKey(organism))
                            {
                                organismStatistics[organism]++;
                            }
                            else
                            {
                                organismStatistics[organism] = 1;
                            }
                            currentRow["ORGANISM"] = organism;
                        }
                    }

                    if (hasSexColumn)
                    {
                        currentRow["SEX"] = lisDataRow.Field<string>("SEX");
                    }
                    if (hasAgeColumn)
                    {
                        // When both columns exist, age and unit are joined as text, so "20" and
                        // "d" give "20d". A null unit adds nothing, so the age stays "20".
                        currentRow["AGE"] = hasAgeUnitColumn ? lisDataRow.Field<string>("AGE") + lisDataRow.Field<string>("AGE_UNIT") : lisDataRow.Field<string>("AGE");
                    }
                    if (hasSpecCodeColumn)
                    {
                        currentRow["SPEC_CODE"] = lisDataRow.Field<string>("SPEC_CODE");
                    }
                    if (hasWardColumn)
                    {
                        currentRow["WARD"] = lisDataRow.Field<string>("WARD");
                    }
                    if (hasDepartmentColumn)
                    {
                        currentRow["DEPARTMENT"] = lisDataRow.Field<string>("DEPARTMENT");
                    }
                    if (hasESBLColumn)
                    {
                        currentRow["ESBL"] = lisDataRow.Field<string>("ESBL");
                    }
                    if (hasMRSAScrnColumn)
                    {
                        currentRow["MRSA_SCRN"] = lisDataRow.Field<string>("MRSA_SCRN");
                    }
                    if (hasBetalactColumn)
                    {
                        currentRow["BETA_LACT"] = lisDataRow.Field<string>("BETA_LACT");
                    }
                    if (hasInducCliColumn)
                    {
                        currentRow["INDUC_CLI"] = lisDataRow.Field<string>("INDUC_CLI");
                    }
                    if (hasCarbapenemColumn)
                    {
                        currentRow["CARBAPENEM"] = lisDataRow.Field<string>("CARBAPENEM");
                    }
                    if (hasMCIMColumn)
                    {
                        currentRow["MCIM"] = lisDataRow.Field<string>("MCIM");
                    }
                    if (hasECIMColumn)
                    {
                        currentRow["ECIM"] = lisDataRow.Field<string>("ECIM");
                    }
                    if (hasDiagnoseColumn)
                    {
                        // The input column is named DIAGNOSE but the output column is named
                        // DIAGNOSIS, matching the name GenerateRawWhonetDataTable creates.
                        currentRow["DIAGNOSIS"] = lisDataRow.Field<string>("DIAGNOSE");
                    }

                    // The key is updated before the row is added, so the next line with the same
                    // key joins this row instead of creating a new one.
                    patientKey = key;
                    // The row is added to the table at once, so drug values set later still land
                    // in it; any drug column added afterward is null for rows that never received
                    // a value for that drug.
                    whonetDataTable.Rows.Add(currentRow);
                }

                // A line without a drug (a culture without susceptibility results) adds no result.
                if (lisDataRow.Field<string>("DRUG_NAME") == null)
                {
                    continue;
                }

                // Each helper writes the result into currentRow and returns true only when the
                // drug name was found in the map chosen for the row's method.
                if (hasMethodColumn)
                {

                    // A false return means the drug name had no entry in the chosen map. That name
                    // is counted for the antibiotic dictionary even if it carried no result value.
                    if (!ProcessHasMethodColumn(config, hasMicColumn, hasKbColumn, hasEtestColumn, whonetDataTable, currentRow, lisDataRow, result))
                    {
                        string drugName = lisDataRow.Field<string>("DRUG_NAME");
                        if (drugStatistics.ContainsKey(drugName))
                        {
                            drugStatistics[drugName]++;
                        }
                        else
                        {
                            drugStatistics[drugName] = 1;
                        }
                    }
                }
                else
                {
                    // This branch picks the result column from whichever of MIC, KB and ETEST has
                    // a value. Unmapped drug names are counted the same way as in the branch
                    // above.
                    if (!ProcessNoMethodColumn(config, hasMicColumn, hasKbColumn, whonetDataTable, currentRow, lisDataRow, result))
                    {
                        string drugName = lisDataRow.Field<string>("DRUG_NAME");
                        if (drugStatistics.ContainsKey(drugName))
                        {
                            drugStatistics[drugName]++;
                        }
                        else
                        {
                            drugStatistics[drugName] = 1;
                        }
                    }
                }
            }
            // The table is attached before the dictionaries are built, since the remaining steps
            // only fill the dictionary and summary parts of the result.
            result.WhonetDataTable = whonetDataTable;

            #region 生成药敏字典、标本字典、细菌字典

            // Each dictionary table pairs an unmapped LIS name with an empty target so the user
            // can fill in the mapping later. The table is created even when there is nothing to
            // list.
            DataTable drugTempTable = LisDataConvertResult.GetDictMapItemInstance();
            if (drugStatistics.Count > 0)
            {
                foreach (var item in drugStatistics)
                {
                    // Dictionary order follows the enumeration of the statistics map; the counts
                    // are not copied, only the names.
                    drugTempTable.Rows.Add(new object[] { item.Key, "" });
                }
            }
            // The dictionary is always stored under its fixed key, even when empty, so consumers
            // can rely on all three keys being present.
            result.DictMaps["抗生素字典"] = drugTempTable;
            // A summary row is added only when there is at least one unmapped name, with its count
            // of distinct names.
            if (drugTempTable.Rows.Count > 0)
            {
                result.SummaryDataTable.Rows.Add(new object[] { "Drug", "抗生素字典", drugTempTable.Rows.Count });
            }


            // Built the same way from unmapped organism names.
            DataTable organismTempTable = LisDataConvertResult.GetDictMapItemInstance();
            if (organismStatistics.Count > 0)
            {
                foreach (var item in organismStatistics)
                {
                    organismTempTable.Rows.Add(new object[] { item.Key, "" });
                }
            }
            result.DictMaps["细菌字典"] = organismTempTable;
            if (organismTempTable.Rows.Count > 0)
            {
                result.SummaryDataTable.Rows.Add(new object[] { "Organism", "细菌字典", organismTempTable.Rows.Count });
            }


            // Built the same way from unmapped specimen types.
            DataTable specTempTable = LisDataConvertResult.GetDictMapItemInstance();
            if (specStatistics.Count > 0)
            {
                foreach (var item in specStatistics)
                {
                    specTempTable.Rows.Add(new object[] { item.Key, "" });
                }
            }
            result.DictMaps["标本字典"] = specTempTable;
            if (specTempTable.Rows.Count > 0)
            {
                result.SummaryDataTable.Rows.Add(new object[] { "Specimen", "标本字典", specTempTable.Rows.Count });
            }
            #endregion

            // The returned result holds the merged table, three dictionaries and a summary with up
            // to three rows.
            return result;
        }

        /// <summary>
        /// 对于数据集中药敏方法（Method）列存在时，不同记录行的药敏结果可能会在不同列上。
        /// </summary>
        /// <param name="config"></param>
        /// <param name="hasMicColumn"></param>
        /// <param name="hasKbColumn"></param>
        /// <param name="hasEtestColumn"></param>
        /// <param name="result"></param>
        /// <param name="currentRow"></param>
        /// <param name="listRow"></param>
        /// <param name="convertResult"></param>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        static bool ProcessHasMethodColumn(LisDataResolverConfig config, bool hasMicColumn, bool hasKbColumn, bool hasEtestColumn, DataTable result, DataRow currentRow, DataRow listRow, LisDataConvertResult convertResult)
        {
            // Method names are matched ignoring case, so "kb", "K-B" and "disk" all select the KB
            // branch.
            string method = listRow.Field<string>("METHOD");
            string lisDrugKey = listRow.Field<string>("DRUG_NAME");
            string whonetColumnName = lisDrugKey;
            string whonetDrugKey = "";
            string drugResult = "";
            bool drugUsed = false;
            IDictionary<string, string> drugMap = null;

            // A MIC value containing "mm" is treated as a disk zone diameter. It goes to a _ND
            // column and is looked up in KbDrugMap instead of MicDrugMap.
            if (hasMicColumn && method.Equals("MIC", StringComparison.CurrentCultureIgnoreCase))
            {
                drugResult = listRow.Field<string>("MIC");
                if (drugResult.Contains("mm") || drugResult.Contains("MM"))
                {
                    whonetColumnName += "_ND";
                    drugMap = config.KbDrugMap;
                }
                else
                {
                    whonetColumnName += "_NM";
                    drugMap = config.MicDrugMap;
                }
            }
            else if (hasKbColumn && (method.Equals("K-B", StringComparison.CurrentCultureIgnoreCase) || method.Equals("KB", StringComparison.CurrentCultureIgnoreCase) || method.Equals("DISK", StringComparison.CurrentCultureIgnoreCase)))
            {
                // KB results always use the _ND suffix and KbDrugMap, whatever the value contains.
                drugResult = listRow.Field<string>("KB");
                whonetColumnName += "_ND";
                drugMap = config.KbDrugMap;
            }
            else if (hasEtestColumn && (method.Equals("ETEST", StringComparison.CurrentCultureIgnoreCase) || method.Equals("E-TEST", StringComparison.CurrentCultureIgnoreCase)))
            {
                // ETEST values follow the MIC rule: "mm" sends them to the disk column, otherwise
                // they go to a _NE column looked up in EtestDrugMap.
                drugResult = listRow.Field<string>("ETEST");
                if (drugResult.Contains("mm") || drugResult.Contains("MM"))
                {
                    whonetColumnName += "_ND";
                    drugMap = config.KbDrugMap;
                }
                else
                {
                    whonetColumnName += "_NE";
                    drugMap = config.EtestDrugMap;
                }
            }
            else
            {
                // Reached when the method is not recognized, or when the column it names is
                // missing. The exception stops the whole conversion, not just this row.
                throw new Exception("无法读取药敏方法“" + method + "”的药敏结果！");
            }

            // A mapped drug name replaces the fallback column name entirely. With KB "28" for drug
            // "MEM", the value goes to the mapped column if KbDrugMap has MEM, otherwise to
            // "MEM_ND".
            if (drugMap.ContainsKey(lisDrugKey))
            {
                whonetDrugKey = drugMap[lisDrugKey];
                drugUsed = true;
            }
            else
            {
                whonetDrugKey = "";
                drugUsed = false;
            }

            // An empty result writes nothing and adds no column, but the return value still
            // reports whether the drug was mapped.
            if (!string.IsNullOrEmpty(drugResult))
            {
                if (whonetDrugKey == "")
                {
                    // Without a map entry the column is named after the LIS drug plus the method
                    // suffix. KB and a disk-like MIC for the same drug therefore share the same
                    // _ND column.
                    whonetDrugKey = whonetColumnName;
                }

                // Columns are created the first time a drug key appears. Caption keeps the LIS
                // drug name that first produced the column.
                if (!result.Columns.Contains(whonetDrugKey))
                {
                    DataColumn drugColumn = new DataColumn(whonetDrugKey, typeof(string));
                    drugColumn.Caption = lisDrugKey;
                    result.Columns.Add(drugColumn);
                }
                if (currentRow != null)
                {
                    // If the same group has two lines for one drug key, the later line overwrites
                    // the earlier value.
                    currentRow[whonetDrugKey] = drugResult;
                }
            }
            // True means the drug was found in the map, so the caller does not list it as
            // unmapped.
            return drugUsed;
        }

        /// <summary>
        /// 对于数据集中药敏方法（Method）列不存在时，不同记录行的药敏结果可能会在不同列上。<para>如当MIC不为空时使用MIC列，如MIC为空，但 KB 不为空则读取KB列，如KB列为空，则读取eTEST列</para>
        /// </summary>
        /// <param name="config"></param>
        /// <param name="hasMicColumn"></param>
        /// <param name="hasKbColumn"></param>
        /// <param name="result"></param>
        /// <param name="currentRow"></param>
        /// <param name="listRow"></param>
        /// <param name="convertResult"></param>
        /// <returns></returns>
        static bool ProcessNoMethodColumn(LisDataResolverConfig config, bool hasMicColumn, bool hasKbColumn, DataTable result, DataRow currentRow, DataRow listRow, LisDataConvertResult convertResult)
        {
            // Chooses the result column by which field has a value, because there is no METHOD
            // column to say which one to read.
            bool drugUsed = false;
            string lisDrugKey = listRow.Field<string>("DRUG_NAME");
            string whonetColumnName = lisDrugKey;
            string whonetDrugKey = "";
            string drugResult = "";
            IDictionary<string, string> drugMap = null;

            // MIC wins whenever it has a value. A row with MIC "0.5" and KB "22" stores only
            // "0.5", in the drug's _NM column or its mapped name.
            if (hasMicColumn && !string.IsNullOrEmpty(listRow.Field<string>("MIC")))
            {
                drugResult = listRow.Field<string>("MIC");
                if (drugResult.Contains("mm") || drugResult.Contains("MM"))
                {
                    whonetColumnName += "_ND";
                    drugMap = config.KbDrugMap;
                }
                else
                {
                    whonetColumnName += "_NM";
                    drugMap = config.MicDrugMap;
                }
            }
            else if (hasKbColumn && !string.IsNullOrEmpty(listRow.Field<string>("KB")))
            {
                // KB is read only when MIC is missing or empty.
                drugResult = listRow.Field<string>("KB");
                whonetColumnName += "_ND";
                drugMap = config.KbDrugMap;
            }
            else
            {
                // ETEST is the last choice. A missing column or null value becomes an empty
                // string, so the "mm" test below cannot fail on null.
                drugResult = listRow.Table.Columns.Contains("ETEST") ? (listRow.Field<string>("ETEST") ?? "") : "";
                // With all three fields empty, this still picks EtestDrugMap with a _NE suffix,
                // but nothing is written because the result is empty.
                if (drugResult.Contains("mm") || drugResult.Contains("MM"))
                {
                    whonetColumnName += "_ND";
                    drugMap = config.KbDrugMap;
                }
                else
                {
                    whonetColumnName += "_NE";
                    drugMap = config.EtestDrugMap;
                }
            }

            // The null check covers maps that the config does not supply. A missing map then
            // counts as unmapped instead of throwing.
            if (drugMap != null && drugMap.ContainsKey(lisDrugKey))
            {
                whonetDrugKey = drugMap[lisDrugKey];
                drugUsed = true;
            }
            else
            {
                whonetDrugKey = "";
            }

            // Results are written the same way as in ProcessHasMethodColumn: fallback column name,
            // column created on first use, later values overwrite earlier ones.
            if (!string.IsNullOrEmpty(drugResult))
            {
                if (whonetDrugKey == "")
                {
                    whonetDrugKey = whonetColumnName;
                }

                if (!result.Columns.Contains(whonetDrugKey))
                {
                    DataColumn drugColumn = new DataColumn(whonetDrugKey, typeof(string));
                    drugColumn.Caption = lisDrugKey;
                    result.Columns.Add(drugColumn);
                }
                if (currentRow != null)
                {
                    currentRow[whonetDrugKey] = drugResult;
                }
            }
            // When no field holds a value, this is true only if EtestDrugMap contains the drug,
            // because that is the map chosen in the final branch.
            return drugUsed;
        }

        /// <summary>
        /// Builds the output schema before any row is converted. The six fixed columns are always
        /// present, so the unconditional writes in the conversion loop find them.
        /// </summary>
        static DataTable GenerateRawWhonetDataTable(DataTable rawLisData)
        {
            DataTable dataTable = new DataTable();
            dataTable.Columns.Add(new DataColumn("PATIENT_ID", typeof(string)));
            dataTable.Columns.Add(new DataColumn("FULL_NAME", typeof(string)));
            dataTable.Columns.Add(new DataColumn("SPEC_NUM", typeof(string)));
            dataTable.Columns.Add(new DataColumn("SPEC_DATE", typeof(string)));
            dataTable.Columns.Add(new DataColumn("SPEC_TYPE", typeof(string)));
            dataTable.Columns.Add(new DataColumn("ORGANISM", typeof(string)));
            // Each optional column is added only if the raw table has it. This list has to stay in
            // step with the has* flags in ConvertRawLisDataToRawWhonetData, because assigning to a
            // missing column throws.
            DataColumnCollection lisDataTableColumns = rawLisData.Columns;
            if (lisDataTableColumns.Contains("SEX"))
            {
                dataTable.Columns.Add(new DataColumn("SEX", typeof(string)));
            }
            if (lisDataTableColumns.Contains("AGE"))
            {
                dataTable.Columns.Add(new DataColumn("AGE", typeof(string)));
            }
            if (lisDataTableColumns.Contains("SPEC_CODE"))
            {
                dataTable.Columns.Add(new DataColumn("SPEC_CODE", typeof(string)));
            }
            if (lisDataTableColumns.Contains("WARD"))
            {
                dataTable.Columns.Add(new DataColumn("WARD", typeof(string)));
            }
            if (lisDataTableColumns.Contains("DEPARTMENT"))
            {
                dataTable.Columns.Add(new DataColumn("DEPARTMENT", typeof(string)));
            }
            if (lisDataTableColumns.Contains("ESBL"))
            {
                dataTable.Columns.Add(new DataColumn("ESBL", typeof(string)));
            }
            if (lisDataTableColumns.Contains("MRSA_SCRN"))
            {
                dataTable.Columns.Add(new DataColumn("MRSA_SCRN", typeof(string)));
            }
            if (lisDataTableColumns.Contains("BETA_LACT"))
            {
                dataTable.Columns.Add(new DataColumn("BETA_LACT", typeof(string)));
            }
            if (lisDataTableColumns.Contains("INDUC_CLI"))
            {
                dataTable.Columns.Add(new DataColumn("INDUC_CLI", typeof(string)));
            }
            if (lisDataTableColumns.Contains("CARBAPENEM"))
            {
                dataTable.Columns.Add(new DataColumn("CARBAPENEM", typeof(string)));
            }
            if (lisDataTableColumns.Contains("MCIM"))
            {
                dataTable.Columns.Add(new DataColumn("MCIM", typeof(string)));
            }
            if (lisDataTableColumns.Contains("ECIM"))
            {
                dataTable.Columns.Add(new DataColumn("ECIM", typeof(string)));
            }
            if (lisDataTableColumns.Contains("DIAGNOSE"))
            {
                // The raw DIAGNOSE column is published under the name DIAGNOSIS.
                dataTable.Columns.Add(new DataColumn("DIAGNOSIS", typeof(string)));
            }

            return dataTable;

        }

        /// <summary>
        /// 获取LIS数据文件的编码类型
        /// </summary>
        /// <param name="fullFileName"></param>
        /// <returns></returns>
        public Encoding GetFileEncodeType(string fullFileName)
        {
            // The file is opened with the default sharing for read access, separately from the
            // exclusive open used in ReadRawLisData.
            using (System.IO.FileStream fs = new System.IO.FileStream(fullFileName, System.IO.FileMode.Open, System.IO.FileAccess.Read))
            {
                using (System.IO.BinaryReader br = new System.IO.BinaryReader(fs))
                {
                    // Only the first two bytes are inspected. A file shorter than two bytes
                    // returns a shorter buffer and falls through to the default encoding.
                    Byte[] buffer = br.ReadBytes(2);
                    // Byte-order marks begin with EF, FE or FF, so a lower first byte goes
                    // straight to the default encoding.
                    if (buffer.Length >= 2 && buffer[0] >= 0xEF)
                    {
                        // EF BB is the start of the UTF-8 byte-order mark. The third byte is not
                        // checked.
                        if (buffer[0] == 0xEF && buffer[1] == 0xBB)
                        {
                            return System.Text.Encoding.UTF8;
                        }
                        else if (buffer[0] == 0xFE && buffer[1] == 0xFF)
                        {
                            // FE FF marks UTF-16 big-endian.
                            return System.Text.Encoding.BigEndianUnicode;
                        }
                        else if (buffer[0] == 0xFF && buffer[1] == 0xFE)
                        {
                            // FF FE marks UTF-16 little-endian.
                            return System.Text.Encoding.Unicode;
                        }
                        else
                        {
                            // A high first byte that starts no known mark is read with the
                            // platform default encoding.
                            return System.Text.Encoding.Default;
                        }
                    }
                    else
                    {
                        // Files without a byte-order mark, including legacy code-page text, are
                        // read with the platform default encoding.
                        return System.Text.Encoding.Default;
                    }
                }
            }
        }

        #endregion

        public LisDataConvertResult ConvertRawLisDataToCamData(DataTable rawLisData, LisDataResolverConfig config)
        {
            // Conversion to the CAM format is not supported by this resolver, and the call always
            // throws.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Holds the channel passed in by SetMainAppChannel; it stays null until that call.
        /// </summary>
        private IMainAppChannel _mainAppChannel;

        /// <summary>
        /// Replaces any earlier channel with the one given.
        /// </summary>
        public void SetMainAppChannel(IMainAppChannel mainAppChannel)
        {
            _mainAppChannel = mainAppChannel;
        }
    }
}
