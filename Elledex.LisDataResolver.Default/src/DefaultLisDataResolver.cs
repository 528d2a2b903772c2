/*
 * Reads a delimited LIS text export into a table and regroups it into one row per specimen and
 * organism, with one column per drug and test method. The header line gives the column names, and
 * GetSeparatorByFirstLine can pick the delimiter by counting candidate characters in that line.
 * ReadRawLisData returns every data line as a row of strings. ConvertRawLisDataToRawWhonetData
 * walks those rows in file order, starting a new output row whenever the patient/specimen/organism
 * key changes. ProcessHasMethodColumn or ProcessNoMethodColumn then adds each drug's result as a
 * column of that row. Names missing from the config's specimen, organism and drug maps are counted
 * and returned as dictionary tables for later mapping.
 */
using Elledex.LisDataResolver.Models;
using System.IO;
using System.Text;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

namespace Elledex.LisDataResolver.Default
{
    /// <summary>
    /// 通用 LIS 数据解析器
    /// </summary>
    public class DefaultLisDataResolver : BaseLisDataResolver
    {
        /// <summary>
        /// Builds a new descriptor on each call: a fixed Guid, the display texts, Delimiter "*" and
        /// a single data version string "9999". Nothing here is read back by the other methods of
        /// this class.
        /// </summary>
        public override LisDataResolverInfo GetRegisterInfo()
        {
            return new LisDataResolverInfo()
            {
                Id = new Guid("{00000000-F8A0-45AF-976D-7D52E21EC847}"),
                Name = "通用 LIS 数据文件解析器",
                Company = "示例厂商",
                Authors = "示例厂商",
                Delimiter = "*",
                
                Version = "1.2",
                Comment = 
@"通用 LIS 数据文件解析器，用于替代 WHONET BacLink，
文件的格式至少要满足如下两个组合条件之一：
格式一（信息少量冗余、可读性低）：
        病历号、姓名、性别、年龄（或者年龄和年龄单位两个字段）、
细菌（可以为名称、WHONET标准代码、LIS代码）、标本编码、
标本类型（可以为名称或者WHONET标准代码、LIS代码）、
标本日期、药敏方法（KB、MIC、ETEST）、抗生素（可以为名称或者代码）、
药敏结果（除可包括：KB、MIC、ETEST结果外，还可以有：ESBL、MRSA、克林霉素诱导试验、碳青霉烯酶耐药试验、β内酰胺酶等定性的试验结果通常用“+”和“-”表示代表阳性和阴性）；
格式二（信息大量冗余、可读性强）：
        病历号、姓名、性别、年龄（或者年龄和年龄单位两个字段）、
细菌（可以为名称、WHONET标准代码、LIS代码）、标本编码、
标本类型（可以为名称、WHONET标准代码、LIS代码）、
标本日期、抗生素（可以为名称或者代码）、KB药敏结果、MIC药敏结果、ETEST药敏结果、
MRSA、ESBL、克林霉素诱导试验、碳青霉烯酶耐药试验、β内酰胺酶等字段；

对于以上两种格式，系统会自动检测数据分隔符，如果检测的分隔符与实际不符，则需要您手动设置，目前支持的分隔符有：“TAB制表符”、“|”、“;”、“,”、“@”、“·”< --注意这个符号不是“单引号”而是键盘上 ESC 键下面，数字1前面的那个字符。",
                DataVersions = new string[] { "9999" }
            };
        }

        /// <summary>
        /// Returns null for an empty file, otherwise the separator guessed from the first line
        /// only. Later lines never affect the choice.
        /// </summary>
        public override string GetSeparator(string fullFileName, Encoding encoding)
        {
           var lines = File.ReadLines(fullFileName, encoding);
            // File.ReadLines is lazy, so Count() reads the whole file and First() then opens it
            // again to take the first line.
            if (lines.Count() == 0) 
            {
                return null;
            }
            else
            {
                var firstLine = lines.First();
                return GetSeparatorByFirstLine(firstLine, encoding);
            }
        }

        /// <summary>
        /// Pairs each key standard field name with an empty LIS name in a new list on every call.
        /// ReadRawLisData reads this list when it names the header columns.
        /// </summary>
        public override IList<FieldMapItem> GetKeyFieldMapList()
        {
            return new List<FieldMapItem>()
            {
                new FieldMapItem(){ StandardFieldName = "PATIENT_ID", LisFieldName = ""},
                new FieldMapItem(){ StandardFieldName = "FULL_NAME", LisFieldName = ""},
                new FieldMapItem(){ StandardFieldName = "SEX", LisFieldName = ""},
                new FieldMapItem(){ StandardFieldName = "AGE", LisFieldName = ""},
                new FieldMapItem(){ StandardFieldName = "AGE_UNIT", LisFieldName = ""},
                new FieldMapItem(){ StandardFieldName = "WARD", LisFieldName = ""},
                new FieldMapItem(){ StandardFieldName = "SPEC_NUM", LisFieldName = ""},
                new FieldMapItem(){ StandardFieldName = "SPEC_DATE", LisFieldName = ""},
                new FieldMapItem(){ StandardFieldName = "SPEC_TYPE", LisFieldName = ""},
                new FieldMapItem(){ StandardFieldName = "ORGANISM", LisFieldName = ""},
                new FieldMapItem(){ StandardFieldName = "DRUG_NAME", LisFieldName = ""},
                new FieldMapItem(){ StandardFieldName = "MIC", LisFieldName = ""},
                new FieldMapItem(){ StandardFieldName = "KB", LisFieldName = ""},
                new FieldMapItem(){ StandardFieldName = "ETEST", LisFieldName = ""},
                new FieldMapItem(){ StandardFieldName = "DIAGNOSE", LisFieldName = ""},
            };
        }

        /// <summary>
        /// Lists 21 standard fields, 10 of them marked required. The conversion below requires only
        /// PATIENT_ID, FULL_NAME, SPEC_NUM, SPEC_DATE, SPEC_TYPE, ORGANISM and DRUG_NAME as
        /// columns. SEX, AGE, WARD and the other names are copied only when present, and VALUE,
        /// FIRST_NAME, LAST_NAME, WARD_TYPE and DIAGNOSE are never read here.
        /// </summary>
        public override IList<StandardField> GetStantardFieldList()
        {
            return new List<StandardField>()
            {
                new StandardField(){ FieldName = "PATIENT_ID", FieldComment = "病历号", Required = true},
                new StandardField(){ FieldName = "FULL_NAME", FieldComment = "姓名", Required = true},
                new StandardField(){ FieldName = "FIRST_NAME", FieldComment = "姓", Required = false},
                new StandardField(){ FieldName = "LAST_NAME", FieldComment = "名", Required = false},
                new StandardField(){ FieldName = "SEX", FieldComment = "性别", Required = true},
                new StandardField(){ FieldName = "AGE", FieldComment = "年龄", Required = true},
                new StandardField(){ FieldName = "AGE_UNIT", FieldComment = "年龄单位", Required = false},                
                new StandardField(){ FieldName = "WARD", FieldComment = "科室", Required = true},
                new StandardField(){ FieldName = "DEPARTMENT", FieldComment = "专业类别", Required = false},
                new StandardField(){ FieldName = "WARD_TYPE", FieldComment = "科室类别", Required = false},
                new StandardField(){ FieldName = "SPEC_NUM", FieldComment = "标本号", Required = true},
                new StandardField(){ FieldName = "SPEC_DATE", FieldComment = "标本日期", Required = true},
                new StandardField(){ FieldName = "SPEC_TYPE", FieldComment = "标本类型", Required = true},
                new StandardField(){ FieldName = "ORGANISM", FieldComment = "细菌", Required = true},
                new StandardField(){ FieldName = "DRUG_NAME", FieldComment = "抗生素名称", Required = true},
                new StandardField(){ FieldName = "METHOD", FieldComment = "药敏方法", Required = false},
                new StandardField(){ FieldName = "MIC", FieldComment = "药敏结果MIC", Required = false},
                new StandardField(){ FieldName = "KB", FieldComment = "药敏结果KB", Required = false},
                new StandardField(){ FieldName = "ETEST", FieldComment = "药敏结果ETEST", Required = false},
                new StandardField(){ FieldName = "VALUE", FieldComment = "通用药敏结果(KB|MIC|ETEST)", Required = false},
                new StandardField(){ FieldName = "DIAGNOSE", FieldComment = "诊断", Required = false},
            };
        }

        /// <summary>
        /// Describes the column names a LIS file may carry. Several differ from the standard names
        /// the conversion reads, such as ANTI_NAME against DRUG_NAME or VALUE_DISK against KB. Such
        /// a file only converts once its headers are renamed to the standard names.
        /// </summary>
        public override IList<LisField> GetLisFieldList()
        {
            return new List<LisField>()
            {
                new LisField(){ FieldName = "PATIENT_ID", FieldComment = "病历号",Required = true},
                new LisField(){ FieldName = "FULL_NAME", FieldComment = "姓名",Required = true},
                new LisField(){ FieldName = "SEX", FieldComment = "性别",Required = true},
                new LisField(){ FieldName = "AGE", FieldComment = "年龄",Required = true},
                new LisField(){ FieldName = "AGE_UNIT", FieldComment = "年龄单位",Required = false},
                new LisField(){ FieldName = "WARD", FieldComment = "科室",Required = true},
                new LisField(){ FieldName = "SPEC_NUM", FieldComment = "标本号",Required = true},
                new LisField(){ FieldName = "SPEC_DATE", FieldComment = "标本日期",Required = true},
                new LisField(){ FieldName = "SPEC_TYPE", FieldComment = "标本类型",Required = true},
                new LisField(){ FieldName = "ORGANISM", FieldComment = "细菌",Required = true},
                new LisField(){ FieldName = "ANTI_NAME", FieldComment = "抗生素名称",Required = true},
                new LisField(){ FieldName = "VALUE_DISK", FieldComment = "KB药敏结果",Required = false},
                new LisField(){ FieldName = "VALUE_MIC", FieldComment = "MIC药敏结果",Required = false},
                new LisField(){ FieldName = "VALUE_ETEST", FieldComment = "ETEST药敏结果",Required = false},
                new LisField(){ FieldName = "DIGNOSIS", FieldComment = "诊断",Required = false},
            };
        }

        // 通过第一行数据获取分割符，通过统计常见的分割符在第一行数据中的出现次数来决定最终的分割符
        private string GetSeparatorByFirstLine(string firstLine, Encoding encoding)
        {
            // Only these eight characters are counted. Any other delimiter, such as a space, gives
            // a null result unless one of these also appears in the line.
            var separators = new char[] { '\t', ';', ',', '|', '@', '`', '#', '^' };
            Dictionary<string, int> separatorsCountMap = new Dictionary<string, int>();
            // Every character is tested, including those inside quoted text, so a comma inside a
            // header name counts toward ",". Example: "ID,NAME|SEX,AGE" gives "," 2 and "|" 1, so
            // "," is returned.
            int count = firstLine.Length;
            for (int i = 0; i < count; i++)
            {
                if (separators.Contains(firstLine[i]))
                {
                    if(separatorsCountMap.ContainsKey(firstLine[i].ToString()))
                    {
                        separatorsCountMap[firstLine[i].ToString()]++;
                    }
                    else
                    {
                        separatorsCountMap[firstLine[i].ToString()] = 1;
                    }
                }
            }

            // OrderByDescending is a stable sort, so on a tie the separator listed first in the
            // dictionary's enumeration wins.
            var list = separatorsCountMap.OrderByDescending(w => w.Value);

            // The ordered sequence is never null. The check that matters is whether any candidate
            // character was found.
            if (list == null || list.Count() == 0)
            {
                return null;
            }
            else
            {
                return list.First().Key;
            }
        }

        /// <summary>
        /// Returns null for an empty file, otherwise the header names split from the first line
        /// with the given separator.
        /// </summary>
        public override IList<string> ReadFileColumns(string fullFileName, string separator, Encoding encoding)
        {
            var lines = File.ReadLines(fullFileName, encoding);
            if (lines.Count() == 0)
            {
                return null;
            }
            else
            {
                var firstLine = lines.First();
                return ReadFileColumnByFirstLine(firstLine, separator, encoding);
            }
        }

        public override IList<string> ReadFileColumnByFirstLine(string firstLine, string separator, Encoding encoding)
        {
            // StringSplitOptions.None keeps empty entries, so "A||B" split on "|" gives three
            // names: "A", "" and "B". Each column therefore keeps its position. The encoding
            // argument plays no part in the split.
            return firstLine.Split(new string[] { separator }, StringSplitOptions.None).ToList();
        }

        /// <summary>
        /// Returns a list of the same length and order as the input. Each name is upper-cased and
        /// replaced by its columnMap value when one exists, otherwise kept upper-cased. columnMap
        /// keys must therefore be upper-case to match; a key "Patient_Id" is never found.
        /// </summary>
        public override IList<string> DecodeLisDataColumn(IList<string> lisDataColumnNames, IDictionary<string, string> columnMap)
        {
            var list = new List<string>();
            var count = lisDataColumnNames.Count;
            for (int i = 0; i < count; i++)
            {
                string item = lisDataColumnNames[i].ToUpper();
                if(columnMap.ContainsKey(item))
                {
                    list.Add(columnMap[item]);
                }
                else
                {
                    list.Add(item);
                }
            }

            return list;
        }
       
        /// <summary>
        /// The first line is always the header, even when it is blank, and every later non-blank
        /// line becomes a row of strings. The returned column names are the upper-cased header
        /// texts, so the conversion finds a column such as PATIENT_ID only if the header spells it
        /// that way.
        /// </summary>
        public override DataTable ReadRawLisData(string fullFileName, string separator, Encoding encoding)
        {
            var list = GetKeyFieldMapList();
            DataTable data = new DataTable();
            // FileShare.None makes any other attempt to open the file fail while it is being read.
            using(var fs = new FileStream(fullFileName, FileMode.Open, FileAccess.Read, FileShare.None))
            {
                using (var reader = new StreamReader(fs, encoding))
                {
                    string line = null;
                    int rowIndex = 0;
                    
                    while ((line = reader.ReadLine()) != null)
                    {
                        if(rowIndex == 0)
                        {
                            foreach (var item in ReadFileColumnByFirstLine(line, separator, encoding))
                            {
                                string upperCaseColName = item.ToUpper();
                                // Every LisFieldName in the key map is empty, and an empty one
                                // matches no header, so headers become their upper-cased text. A
                                // second column with the same name makes Columns.Add throw
                                // DuplicateNameException.
                                var standardFieldMap = list.FirstOrDefault(w => !string.IsNullOrEmpty(w.LisFieldName) && w.LisFieldName == upperCaseColName);
                                // Columns are typed string, so every value stays as text; dates
                                // and numbers are not parsed.
                                var column = new DataColumn(standardFieldMap != null ? standardFieldMap.StandardFieldName : upperCaseColName, typeof(string));
                                // The caption keeps the header text in its original case while the
                                // column name is upper-cased.
                                column.Caption = item;
                                data.Columns.Add(column);
                            }
                        }
                        else if (!string.IsNullOrWhiteSpace(line))
                        {
                             // A data line with more fields than the header throws an
                             // ArgumentException. A line with fewer fields leaves the remaining
                             // columns null. Blank lines are skipped.
                             data.Rows.Add(line.Split(new string[] { separator }, StringSplitOptions.None));
                        }

                        rowIndex++;
                    }
                    
                    reader.Close();
                }
            }

            // AcceptChanges marks every added row Unchanged, so the table is returned with no
            // pending row state.
            data.AcceptChanges();
            return data;
        }

        /// <summary>
        /// Rows must be sorted so that all lines of one specimen and organism are adjacent.
        /// Grouping compares each row only with the previous row's key. The same key appearing
        /// again after another key starts a second output row. Missing PATIENT_ID, FULL_NAME,
        /// SPEC_NUM, SPEC_TYPE, SPEC_DATE, ORGANISM or DRUG_NAME columns make the row reads throw.
        /// </summary>
        public override LisDataConvertResult ConvertRawLisDataToRawWhonetData(DataTable rawLisData, LisDataResolverConfig config)
        {
            // Key 为实际抗生素名词，值为实际出现该抗生素的总数
            Dictionary<string, int> drugDataMap = new Dictionary<string, int>();
            // Key 为实际标本类型的名词，值为实际出现该标本类型的总数
            Dictionary<string, int> specDataMap = new Dictionary<string, int>();
            // Key 为实际细菌类型的名词，值为实际出现该细菌的总数
            Dictionary<string, int> organismDataMap = new Dictionary<string, int>();

            LisDataConvertResult convertResult = new LisDataConvertResult() { LisFileName = config.FileName };

            // These flags test the same column names that GenerateRawWhonetDataTable tests, so
            // each optional value is written only where a matching output column exists. Adding an
            // optional column means changing both places.
            bool hasSexColumn = rawLisData.Columns.Contains("SEX");
            bool hasAgeColumn = rawLisData.Columns.Contains("AGE");
            bool hasAgeUnitColumn = rawLisData.Columns.Contains("AGE_UNIT");
            bool hasSpecCodeColumn = rawLisData.Columns.Contains("SPEC_CODE");
            bool hasWardColumn = rawLisData.Columns.Contains("WARD");
            bool hasDeptColumn = rawLisData.Columns.Contains("DEPARTMENT");

            bool hasEsblColumn = rawLisData.Columns.Contains("ESBL");
            bool hasMrsaScrnColumn = rawLisData.Columns.Contains("MRSA_SCRN");
            bool hasBetaLactColumn = rawLisData.Columns.Contains("BETA_LACT");
            bool hasInducClindamycinColumn = rawLisData.Columns.Contains("INDUC_CLI");
            bool hasCarbapenemResistantColumn = rawLisData.Columns.Contains("CARBAPENEM");
            bool hasMcimColumn = rawLisData.Columns.Contains("MCIM");
            bool hasEcimColumn = rawLisData.Columns.Contains("ECIM");

            bool hasMethodColumn = rawLisData.Columns.Contains("METHOD");
            bool hasMicColumn = rawLisData.Columns.Contains("MIC");
            bool hasKbColumn = rawLisData.Columns.Contains("KB");
            bool hasEtestColumn = rawLisData.Columns.Contains("ETEST");

            // The result starts with the fixed and optional columns. Drug columns are appended
            // later, one per distinct drug name and method suffix, as results are met.
            var result = GenerateRawWhonetDataTable(rawLisData);
            
            // The first row always starts a group: even with every key field null the key is
            // "_____", never the empty start value.
            string lastRowKey = "";
            DataRow currentRow = null;
            for (int i = 0; i < rawLisData.Rows.Count; i++)
            {
                var listRow = rawLisData.Rows[i];

                // The key joins six fields with "_", e.g. "001_A_S1_BLD_D1_ECO". Null fields
                // become empty text, so a null and an empty field give the same key.
                string currentRowKey = string.Format("{0}_{1}_{2}_{3}_{4}_{5}", listRow["PATIENT_ID"], listRow["FULL_NAME"], listRow["SPEC_NUM"], listRow["SPEC_TYPE"], listRow["SPEC_DATE"], listRow["ORGANISM"]);
                // Only the first row of a group supplies the patient, specimen, organism and test
                // values. Differing SEX, WARD, ESBL and similar values on later rows of the same
                // group are ignored.
                if (currentRowKey != lastRowKey)
                {
                    currentRow = result.NewRow();
                    currentRow["PATIENT_ID"] = listRow.Field<string>("PATIENT_ID");
                    currentRow["FULL_NAME"] = listRow.Field<string>("FULL_NAME");
                    currentRow["SPEC_NUM"] = listRow.Field<string>("SPEC_NUM");
                    currentRow["SPEC_DATE"] = listRow.Field<string>("SPEC_DATE");
                    var specType = listRow.Field<string>("SPEC_TYPE");
                    // An empty or null specimen type leaves SPEC_TYPE null and is not counted.
                    if (!string.IsNullOrEmpty(specType))
                    {
                        if (config.SpecimanMap.ContainsKey(specType))
                        {
                            currentRow["SPEC_TYPE"] = config.SpecimanMap[specType];
                        }
                        else
                        {
                            // An unmapped specimen type is counted once per new output row, not
                            // once per raw line, and the raw text is kept so the row still shows
                            // it.
                            if (specDataMap.ContainsKey(specType))
                            {
                                specDataMap[specType]++;
                            }
                            else
                            {
                                specDataMap[specType] = 1;
                            }

                            currentRow["SPEC_TYPE"] = specType;
                        }
                    }

                    // Organism names follow the same rule: a mapped name is replaced, an unmapped
                    // one is counted per output row and kept as is.
                    var organism = listRow.Field<string>("ORGANISM");
                    if (!string.IsNullOrEmpty(organism))
                    {
                        if (config.OrganismMap.ContainsKey(organism))
                        {
                            currentRow["ORGANISM"] = config.OrganismMap[organism];
                        }
                        else
                        {
                            if (organismDataMap.ContainsKey(organism))
                            {
                                organismDataMap[organism]++;
                            }
                            else
                            {
                                organismDataMap[organism] = 1;
                            }

                            currentRow["ORGANISM"] = organism;
                        }
                    }

                    if (hasSexColumn)
                    {
                        currentRow["SEX"] = listRow.Field<string>("SEX");
                    }
                    if (hasAgeColumn)
                    {
                        // Age and unit are joined without a space, e.g. "35" and "Y" give "35Y". A
                        // null unit leaves just "35", and both null give an empty string. The
                        // result table has no AGE_UNIT column.
                        currentRow["AGE"] = hasAgeUnitColumn ? listRow.Field<string>("AGE") + listRow.Field<string>("AGE_UNIT") : listRow.Field<string>("AGE");
                    }
                    if (hasSpecCodeColumn)
                    {
                        currentRow["SPEC_CODE"] = listRow.Field<string>("SPEC_CODE");
                    }
                    if (hasWardColumn)
                    {
                        currentRow["WARD"] = listRow.Field<string>("WARD");
                    }
                    if (hasDeptColumn)
                    {
                        currentRow["DEPARTMENT"] = listRow.Field<string>("DEPARTMENT");
                    }

                    if (hasEsblColumn)
                    {
                        currentRow["ESBL"] = listRow.Field<string>("ESBL");
                    }
                    if (hasMrsaScrnColumn)
                    {
                        currentRow["MRSA_SCRN"] = listRow.Field<string>("MRSA_SCRN");
                    }
                    if (hasBetaLactColumn)
                    {
                        currentRow["BETA_LACT"] = listRow.Field<string>("BETA_LACT");
                    }
                    if (hasInducClindamycinColumn)
                    {
                        currentRow["INDUC_CLI"] = listRow.Field<string>("INDUC_CLI");
                    }
                    if (hasCarbapenemResistantColumn)
                    {
                        currentRow["CARBAPENEM"] = listRow.Field<string>("CARBAPENEM");
                    }
                    if (hasMcimColumn)
                    {
                        currentRow["MCIM"] = listRow.Field<string>("MCIM");
                    }
                    if (hasEcimColumn)
                    {
                        currentRow["ECIM"] = listRow.Field<string>("ECIM");
                    }

                    // The key is updated only when a group starts, which is equivalent since
                    // within a group it is unchanged.
                    lastRowKey = currentRowKey;
                    // The row is added before any drug column exists. Columns added later are null
                    // in all rows written before them.
                    result.Rows.Add(currentRow);
                }

                // A line without a drug (a culture without susceptibility results) adds no result.
                if (listRow.Field<string>("DRUG_NAME") == null)
                {
                    continue;
                }

                // With a METHOD column, each line's method selects which result column is read.
                // Without it, the first non-empty result among MIC, KB and ETEST is used.
                if (hasMethodColumn)
                {
                    if (!ProcessHasMethodColumn(config, hasMicColumn, hasKbColumn, hasEtestColumn, result, currentRow, listRow, convertResult))
                    {
                        // 保存抗生素字典
                        string item = listRow.Field<string>("DRUG_NAME");
                        // A drug is counted once per raw line whose lookup fails, including lines
                        // whose result is empty or whose method is not recognised. The count is
                        // the number of unmatched lines.
                        if (drugDataMap.ContainsKey(item))
                        {
                            drugDataMap[item]++;
                        }
                        else
                        {
                            drugDataMap[item] = 1;
                        }
                    }
                }
                else
                {
                    if (!ProcessNoMethodColumn(config, hasMicColumn, hasKbColumn, result, currentRow, listRow, convertResult))
                    {
                        // 保存抗生素字典
                        string item = listRow.Field<string>("DRUG_NAME");
                        if (drugDataMap.ContainsKey(item))
                        {
                            drugDataMap[item]++;
                        }
                        else
                        {
                            drugDataMap[item] = 1;
                        }
                    }
                }
            }
            
            // The same table is returned, with all drug columns already added by the loop.
            convertResult.WhonetDataTable = result;
            var drugDict = LisDataConvertResult.GetDictMapItemInstance();
            // Each unmatched name becomes one dictionary row with an empty second value, which is
            // left to be filled in as the mapping.
            if (drugDataMap.Count > 0)
            {
                foreach (var item in drugDataMap)
                {
                    drugDict.Rows.Add(item.Key, "");
                }
            }
            
            // The dictionary entry is stored even when empty; a summary row is added only when at
            // least one name was unmatched.
            convertResult.DictMaps["抗生素字典"] = drugDict;
            if(drugDict.Rows.Count > 0)
            {
                convertResult.SummaryDataTable.Rows.Add(new object[] { "Drug", "抗生素字典", drugDict.Rows.Count });
            }

            var orgDict = LisDataConvertResult.GetDictMapItemInstance();
            if (organismDataMap.Count > 0)
            {
                foreach (var item in organismDataMap)
                {
                    orgDict.Rows.Add(item.Key, "");
                }
            }
            convertResult.DictMaps["细菌字典"] = orgDict;
            if (orgDict.Rows.Count > 0)
            {
                convertResult.SummaryDataTable.Rows.Add(new object[] { "Organism", "细菌字典", orgDict.Rows.Count });
            }

            var specDict = LisDataConvertResult.GetDictMapItemInstance();
            if (specDataMap.Count > 0)
            {
                foreach (var item in specDataMap)
                {
                    specDict.Rows.Add(item.Key, "");
                }
            }
            convertResult.DictMaps["标本字典"] = specDict;
            if (specDict.Rows.Count > 0)
            {
                convertResult.SummaryDataTable.Rows.Add(new object[] { "Specimen", "标本字典", specDict.Rows.Count });
            }

            return convertResult;
        }

        /// <summary>
        /// 处理有药敏方法的列(即 method 列) 
        /// 此时如果没MIC但有KB，只会添加 KB 药敏结果
        /// </summary>
        /// <returns>是否在已知字典里存在该抗生素</returns>
        private static bool ProcessHasMethodColumn(LisDataResolverConfig config, bool hasMicColumn, bool hasKbColumn, bool hasEtestColumn, DataTable result, DataRow currentRow, DataRow listRow, LisDataConvertResult convertResult)
        {
            // METHOD is compared case-insensitively against MIC, K-B, KB, DISK, ETEST and E-TEST.
            // Any other method, or a method whose result column is absent, leaves value empty and
            // drugMapper null, so nothing is written and false is returned.
            string method = listRow.Field<string>("METHOD");
            // 初始抗生素名称
            string originalDrugName = listRow.Field<string>("DRUG_NAME");
            // 处理后的抗生素名称(wolk数据列名)
            string drugName = originalDrugName;

            string complexDrugName = "";
            string value = "";

            bool isExit = false;

            IDictionary<string, string> drugMapper = null;

            // A MIC entry containing "mm" or "MM" is treated as a disk diameter. Example: drug
            // "AMK" with MIC "17mm" gives "AMK_ND" and the KB map, while MIC "8" gives "AMK_NM"
            // and the MIC map. Other spellings such as "Mm" stay MIC.
            if (hasMicColumn && method.Equals("MIC", StringComparison.CurrentCultureIgnoreCase))
            {
                // 初始 MIC 药敏试验值
                value = listRow.Field<string>("MIC");

                if (value.Contains("mm") || value.Contains("MM"))
                {
                    drugName += "_ND";
                    drugMapper = config.KbDrugMap;
                }
                else
                {
                    drugName += "_NM";
                    drugMapper = config.MicDrugMap;
                }
            }
            else if (hasKbColumn && (method.Equals("K-B", StringComparison.CurrentCultureIgnoreCase) || method.Equals("KB", StringComparison.CurrentCultureIgnoreCase) || method.Equals("DISK", StringComparison.CurrentCultureIgnoreCase)))
            {
                // 初始 KB 药敏试验值
                value = listRow.Field<string>("KB");
                drugName += "_ND";
                drugMapper = config.KbDrugMap;
            }
            else if (hasEtestColumn && (method.Equals("ETEST", StringComparison.CurrentCultureIgnoreCase) || method.Equals("E-TEST", StringComparison.CurrentCultureIgnoreCase)))
            {
                // 初始 ETEST 药敏试验值
                value = listRow.Field<string>("ETEST");

                // An ETEST value is split the same way: values containing "mm" or "MM" go to the
                // disk column and map, the rest to the "_NE" column and the ETEST map.
                if (value.Contains("mm") || value.Contains("MM"))
                {
                    drugName += "_ND";
                    drugMapper = config.KbDrugMap;
                }
                else
                {
                    drugName += "_NE";
                    drugMapper = config.EtestDrugMap;
                }
            }

            // The lookup uses the raw drug name, not the suffixed one, in the map chosen by the
            // method. The same drug can therefore map to different columns for MIC, disk and ETEST
            // results.
            if (drugMapper != null && drugMapper.ContainsKey(listRow.Field<string>("DRUG_NAME")))
            {
                complexDrugName = drugMapper[listRow.Field<string>("DRUG_NAME")];
                isExit = true;
            }
            else
            {
                complexDrugName = "";
            }

            // The lookup result is returned even when value is empty. A known drug with no result
            // is not counted, yet adds no column.
            if (!string.IsNullOrEmpty(value))
            {
                // 若字典里没有对应的抗生素名称则复制处理后的抗生素名称(wolk数据列名)
                if (complexDrugName == "")
                {
                    complexDrugName = drugName;
                }

                // The column is created on first use, with the raw drug name as caption. Two raw
                // names mapped to the same column share it.
                if (!result.Columns.Contains(complexDrugName))
                {
                    var column = new DataColumn(complexDrugName, typeof(string));
                    column.Caption = listRow.Field<string>("DRUG_NAME");
                    result.Columns.Add(column);
                }
                // A later line of the same group with the same column overwrites the earlier
                // value, so the last result in file order is kept.
                if (currentRow != null)
                {
                    currentRow[complexDrugName] = value;
                }
            }

            return isExit;
        }

        /// <summary>
        /// 处理没有药敏方法的列(即 method 列) 
        /// 此时如果没MIC但有KB，也会按没有MIC时的逻辑生成 KB 药敏结果
        /// </summary>
        /// <returns>是否在已知字典里存在该抗生素</returns>
        private static bool ProcessNoMethodColumn(LisDataResolverConfig config, bool hasMicColumn, bool hasKbColumn, DataTable result, DataRow currentRow, DataRow listRow, LisDataConvertResult convertResult)
        {
            // Chooses the result by content rather than by method: MIC if non-empty, else KB if
            // non-empty, else ETEST. Example: MIC "" and KB "22" for "GEN" writes "22" to
            // "GEN_ND".
            bool isExist = false;

            string originalDrugName = listRow.Field<string>("DRUG_NAME");
            string drugName = originalDrugName;
            string complexDrugName = "";
            string value = "";
            IDictionary<string, string> drugMapper = null;
            if (hasMicColumn && !string.IsNullOrEmpty(listRow.Field<string>("MIC")))
            {
                value = listRow.Field<string>("MIC");
                if (value.Contains("mm") || value.Contains("MM"))
                {
                    drugName += "_ND";
                    drugMapper = config.KbDrugMap;
                }
                else 
                {
                    drugName += "_NM";
                    drugMapper = config.MicDrugMap;
                }
            }
            else if (hasKbColumn && !string.IsNullOrEmpty(listRow.Field<string>("KB")))
            {
                value = listRow.Field<string>("KB");
                drugName += "_ND";
                drugMapper = config.KbDrugMap;
            }
            else 
            {
                // ETEST is read only when that column exists, and a null becomes "". A line with
                // no result in any column then has an empty value, and still goes through the
                // "_NE" branch for the map lookup.
                value = listRow.Table.Columns.Contains("ETEST") ? (listRow.Field<string>("ETEST") ?? "") : "";
                if (value.Contains("mm") || value.Contains("MM"))
                {
                    drugName += "_ND";
                    drugMapper = config.KbDrugMap;
                }
                else
                {
                    drugName += "_NE";
                    drugMapper = config.EtestDrugMap;
                }
            }

            // The return value depends only on whether the raw drug name is in the map of the
            // chosen branch. A line with no result at all is judged against the ETEST map.
            if (drugMapper != null && drugMapper.ContainsKey(listRow.Field<string>("DRUG_NAME")))
            {
                complexDrugName = drugMapper[listRow.Field<string>("DRUG_NAME")];
                isExist = true;
            }
            else
            {
                complexDrugName = "";
            }

            // As in ProcessHasMethodColumn, an empty result writes nothing and creates no column.
            if (!string.IsNullOrEmpty(value))
            {
                if (complexDrugName == "")
                {
                    complexDrugName = drugName;
                }

                if (!result.Columns.Contains(complexDrugName))
                {
                    var column = new DataColumn(complexDrugName, typeof(string));
                    column.Caption = listRow.Field<string>("DRUG_NAME");
                    result.Columns.Add(column);
                }
                if (currentRow != null)
                {
                    currentRow[complexDrugName] = value;
                }
            }

            return isExist;
        }

        /// <summary>
        /// Always starts with the six key columns in a fixed order, followed by each optional
        /// column found in the raw data in the order listed here. AGE_UNIT gets no column because
        /// its value is appended to AGE.
        /// </summary>
        protected override DataTable GenerateRawWhonetDataTable(DataTable rawLisData)
        {
            DataTable result = new DataTable();
            result.Columns.Add(new DataColumn("PATIENT_ID", typeof(string)));
            result.Columns.Add(new DataColumn("FULL_NAME", typeof(string)));
            result.Columns.Add(new DataColumn("SPEC_NUM", typeof(string)));
            result.Columns.Add(new DataColumn("SPEC_DATE", typeof(string)));
            result.Columns.Add(new DataColumn("SPEC_TYPE", typeof(string)));
            result.Columns.Add(new DataColumn("ORGANISM", typeof(string)));

            // Only column presence is checked here; the values are copied per group in
            // ConvertRawLisDataToRawWhonetData.
            var columns = rawLisData.Columns;

            if (columns.Contains("SEX"))
            {
                result.Columns.Add(new DataColumn("SEX", typeof(string)));
            }
            if (columns.Contains("AGE"))
            {
                result.Columns.Add(new DataColumn("AGE", typeof(string)));
            }
            if (columns.Contains("SPEC_CODE"))
            {
                result.Columns.Add(new DataColumn("SPEC_CODE", typeof(string)));
            }
            
            if (columns.Contains("WARD"))
            {
                result.Columns.Add(new DataColumn("WARD", typeof(string)));
            }
            if (columns.Contains("DEPARTMENT"))
            {
                result.Columns.Add(new DataColumn("DEPARTMENT", typeof(string)));
            }
            if (columns.Contains("ESBL"))
            {
                result.Columns.Add(new DataColumn("ESBL", typeof(string)));
            }
            if (columns.Contains("MRSA_SCRN"))
            {
                result.Columns.Add(new DataColumn("MRSA_SCRN", typeof(string)));
            }
            if (columns.Contains("BETA_LACT"))
            {
                result.Columns.Add(new DataColumn("BETA_LACT", typeof(string)));
            }
            if (columns.Contains("INDUC_CLI"))
            {
                result.Columns.Add(new DataColumn("INDUC_CLI", typeof(string)));
            }
            if (columns.Contains("CARBAPENEM"))
            {
                result.Columns.Add(new DataColumn("CARBAPENEM", typeof(string)));
            }
            if (columns.Contains("MCIM"))
            {
                result.Columns.Add(new DataColumn("MCIM", typeof(string)));
            }
            if (columns.Contains("ECIM"))
            {
                result.Columns.Add(new DataColumn("ECIM", typeof(string)));
            }

            return result;
        }

        /// <summary>
        /// This conversion is not available from this resolver: every call throws
        /// NotSupportedException.
        /// </summary>
        public override LisDataConvertResult ConvertRawLisDataToCamData(DataTable rawLisData, LisDataResolverConfig config)
        {
            throw new NotSupportedException();
        }
    }
}
