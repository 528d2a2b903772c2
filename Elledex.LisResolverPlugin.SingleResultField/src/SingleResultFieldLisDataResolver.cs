/*
 * Turns a delimited laboratory export, in which each line holds one drug result for one isolate,
 * into a table with one row per isolate and one column per drug and test method. ReadRawLisData
 * needs an encoding and a delimiter, which GetFileEncodeType and GetSeparator can detect from the
 * file. It names columns after the upper-cased header. ConvertRawLisDataToRawWhonetData looks
 * columns up by standard names such as METHOD and RESULT, then groups adjacent lines by patient,
 * specimen and organism. It lets ProcessColumn choose each result column from the method and the
 * config's drug maps, and it returns specimen, organism and drug names the config could not map as
 * dictionary tables.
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
    /// Holds no state but the host channel field, so one instance can handle several files in turn;
    /// each file-reading call opens the file it is given afresh.
    /// </summary>
    public class SingleResultFieldLisDataResolver : ILisDataResolver
    {
        /// <summary>
        /// Returns a new descriptor on each call. The Id is a fixed Guid, so it is the same across
        /// calls and runs, and the Comment text lists the columns an export must contain.
        /// </summary>
        public LisDataResolverInfo GetRegisterInfo()
        {
            var info = new LisDataResolverInfo
            {
                Id = new Guid("{00000001-3818-47A1-BB11-E4DBB38FA064}"),
                Name = "单药敏结果字段通用 LIS 数据文件解析器",
                Company = "示例软件工作室",
                Authors = "示例软件工作室",
                Delimiter = "*",
                Version = "1.0",
                Comment =
                @"文件的格式要满足如下条件（标记为“*”星号的字段是必须存在的，否则无法转换成功），
该文件的特点是通过“药敏方法”字段和仅有的一个“药敏结果”字段来表示KB、MIC和ETEST结果，特殊情况的 ESBL 结果也存在这个字段中，各字段说明如下：

|-----------------------------------------------------------------------------------------------------|
|   字段名   |                               说明                              |        样例          |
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
| *药敏方法  | 可以为：“KB”、“MIC”、“ETEST”，表示药敏结果是什么方法做的  |  KB、MIC、ETEST      |
| *药敏结果  | 用于保存药敏结果，结果的值取决于“药敏方法”字段，              |  0.25、17、32、+、-  |
|            | 特殊药敏试验如ESBL可以用 +、- 号表示                            |                      |
|  诊断      | 可选字段，保存诊断结果                                          |  新型冠状病毒感染    |
|-----------------------------------------------------------------------------------------------------|

系统会自动检测数据分隔符，但可能会有意外情况出现需要您手动设置，目前支持的分隔符有：“TAB制表符”、“|”、“;”、“,”、“@”、“·”< --注意这个符号不是“单引号”而是键盘上 ESC 键下面，数字1前面的那个字符。",
                DataVersions = new string[] { "9999" },
            };

            return info;
        }

        /// <summary>
        /// Counts every line before taking the first, so the file is read to the end once and then
        /// opened again for the header. An empty file yields null instead of a delimiter, and the
        /// encoding decides how the lines are decoded.
        /// </summary>
        public string GetSeparator(string fullFileName, Encoding encoding)
        {
            var lines = File.ReadLines(fullFileName, encoding);
            if (lines.Count() == 0)
            {
                return null;
            }
            var firstLine = lines.First();
            return GetSeparatorByFirstLine(firstLine, encoding);
        }

        /// <summary>
        /// Lists the fourteen standard names, each with an empty LisFieldName, in the same order as
        /// GetStantardFieldList. ReadRawLisData skips entries whose LisFieldName is empty, so this
        /// list renames no header, and columns reach the conversion under their upper-cased header
        /// text.
        /// </summary>
        public IList<FieldMapItem> GetKeyFieldMapList()
        {
            return new List<FieldMapItem>()
            {
                new FieldMapItem()
                {
                     StandardFieldName= "PATIENT_ID",
                      LisFieldName="",
                },
                new FieldMapItem()
                {
                     StandardFieldName= "FULL_NAME",
                      LisFieldName="",
                },
                new FieldMapItem()
                {
                     StandardFieldName= "SEX",
                      LisFieldName="",
                },
                new FieldMapItem()
                {
                     StandardFieldName= "AGE",
                      LisFieldName="",
                },
                new FieldMapItem()
                {
                     StandardFieldName= "AGE_UNIT",
                      LisFieldName="",
                },
                new FieldMapItem()
                {
                     StandardFieldName= "WARD",
                      LisFieldName="",
                },
                new FieldMapItem()
                {
                     StandardFieldName= "SPEC_NUM",
                      LisFieldName="",
                },
                new FieldMapItem()
                {
                     StandardFieldName= "SPEC_DATE",
                      LisFieldName="",
                },
                new FieldMapItem()
                {
                     StandardFieldName= "SPEC_TYPE",
                      LisFieldName="",
                },
                new FieldMapItem()
                {
                     StandardFieldName= "ORGANISM",
                      LisFieldName="",
                },
                new FieldMapItem()
                {
                     StandardFieldName= "DRUG_NAME",
                      LisFieldName="",
                },
                new FieldMapItem()
                {
                     StandardFieldName= "METHOD",
                      LisFieldName="",
                },
                new FieldMapItem()
                {
                     StandardFieldName= "RESULT",
                      LisFieldName="",
                },
                new FieldMapItem()
                {
                     StandardFieldName= "DIAGNOSE",
                      LisFieldName="",
                },

            };
        }

        /// <summary>
        /// Describes the fourteen expected fields and marks only AGE_UNIT and DIAGNOSE as optional.
        /// ConvertRawLisDataToRawWhonetData checks only METHOD and RESULT up front and treats SEX,
        /// AGE and WARD as optional columns.
        /// </summary>
        public IList<StandardField> GetStantardFieldList()
        {
            return new List<StandardField>()
            {
                new StandardField()
                {
                    FieldName="PATIENT_ID", FieldComment="病历号", Required=true
                },
                new StandardField()
                {
                    FieldName="FULL_NAME", FieldComment="姓名", Required=true
                },
                new StandardField()
                {
                    FieldName="SEX", FieldComment="性别", Required=true
                },
                new StandardField()
                {
                    FieldName="AGE", FieldComment="年龄", Required=true
                },
                new StandardField()
                {
                    FieldName="AGE_UNIT", FieldComment="年龄单位", Required=false
                },
                new StandardField()
                {
                    FieldName="WARD", FieldComment="科室", Required=true
                },
                new StandardField()
                {
                    FieldName="SPEC_NUM", FieldComment="标本号", Required=true
                },
                new StandardField()
                {
                    FieldName="SPEC_DATE", FieldComment="标本日期", Required=true
                },
                new StandardField()
                {
                    FieldName="SPEC_TYPE", FieldComment="标本类型", Required=true
                },
                new StandardField()
                {
                    FieldName="ORGANISM", FieldComment="细菌", Required=true
                },
                new StandardField()
                {
                    FieldName="DRUG_NAME", FieldComment="抗生素名称", Required=true
                },
                new StandardField()
                {
                    FieldName="METHOD", FieldComment="药敏方法", Required=true
                },
                new StandardField()
                {
                    FieldName="RESULT", FieldComment="通用药敏结果(KB|MIC|ETEST)", Required=true
                },
                new StandardField()
                {
                    FieldName="DIAGNOSE", FieldComment="诊断", Required=false
                },
            };
        }

        /// <summary>
        /// Returns null, not an empty list, so callers must handle a null result.
        /// </summary>
        public IList<LisField> GetLisFieldList()
        {
            return null;
        }

        /// <summary>
        /// Picks the candidate delimiter that occurs most often in the header. Example:
        /// "ID\tNAME\tAGE,UNIT" counts two tabs and one comma and returns "\t". A header with none
        /// of the eight candidates returns null. On a tie, the winner is whichever tied entry the
        /// dictionary enumerates first, because OrderByDescending keeps that order.
        /// </summary>
        private string GetSeparatorByFirstLine(string firstLine, Encoding encoding)
        {
            // Each candidate is a single character, so a multi-character delimiter is never
            // detected here, although ReadFileColumnByFirstLine can split on one.
            var separatorArray = new char[] { '\t', ';', ',', '|', '@', '`', '#', '^' };
            var sepCount = new Dictionary<string, int>();
            var len = firstLine.Length;
            for (int i = 0; i < len; i++)
            {
                if (separatorArray.Contains(firstLine[i]))
                {
                    if (sepCount.ContainsKey(firstLine[i].ToString()))
                    {
                        sepCount[firstLine[i].ToString()]++;
                    }
                    else
                    {
                        sepCount[firstLine[i].ToString()] = 1;
                    }
                }
            }
            var sortList = sepCount.OrderByDescending(w => w.Value);
            if (sortList == null || sortList.Count() == 0)
            {
                return null;
            }

            // The key is the winning character turned into a one-character string, ready to pass
            // as the separator elsewhere.
            return sortList.First().Key;
        }

        /// <summary>
        /// Reads the file the same way GetSeparator does. An empty file yields null, and otherwise
        /// the header line is split with the given separator.
        /// </summary>
        public IList<string> ReadFileColumns(string fullFileName, string separator, Encoding encoding)
        {
            var lines = File.ReadLines(fullFileName, encoding);
            if (lines.Count() == 0)
            {
                return null;
            }
            var firstLine = lines.First();
            return ReadFileColumnByFirstLine(firstLine, separator, encoding);
        }

        /// <summary>
        /// Splits on the whole separator string and keeps empty entries, so column positions line
        /// up with data lines split the same way. Example: with "|", "ID||AGE" gives three names,
        /// and the middle one is empty.
        /// </summary>
        public IList<string> ReadFileColumnByFirstLine(string firstLine, string separator, Encoding encoding)
        {

            var cols = firstLine.Split(new string[] { separator }, StringSplitOptions.None);

            return cols.ToList();
        }

        /// <summary>
        /// Upper-cases each name, then replaces it with its columnMap value when the upper-cased
        /// form is a key; otherwise the upper-cased name is kept. The output has the same length
        /// and order as the input, and columnMap keys must be upper-case to match. Example: ["Sex",
        /// "Foo"] with {"SEX": "SEX_STD"} gives ["SEX_STD", "FOO"].
        /// </summary>
        public IList<string> DecodeLisDataColumn(IList<string> lisDataColumnNames, IDictionary<string, string> columnMap)
        {
            var ret = new List<string>();
            var len = lisDataColumnNames.Count;
            for (int n = 0; n < len; n++)
            {
                var fieldName = lisDataColumnNames[n].ToUpper();

                if (columnMap.ContainsKey(fieldName))
                {
                    ret.Add(columnMap[fieldName]);
                }
                else
                {
                    ret.Add(fieldName);
                }
            }

            return ret;
        }

        /// <summary>
        /// 读取LIS原始数据文件，首行作为字段名称
        /// </summary>
        /// <param name="fullFileName">文件的绝对路径</param>
        /// <param name="separator">文件分隔符</param>
        /// <param name="encoding">文件编码格式</param>
        /// <returns></returns>
        public DataTable ReadRawLisData(string fullFileName, string separator, Encoding encoding)
        {
            // Fetched once, before the file is opened, and consulted for every header cell.
            var keyFieldMaps = GetKeyFieldMapList();
            DataTable ret = new DataTable();
            // FileShare.None stops any other handle from opening the file while it is read, and
            // this open throws an IOException if the file is already open elsewhere.
            using (FileStream fs = new FileStream(fullFileName, FileMode.Open, FileAccess.Read, FileShare.None))
            {
                using (StreamReader streamReader = new StreamReader(fs, encoding))
                {
                    string textLine;
                    int lineIndex = 0;
                    while ((textLine = streamReader.ReadLine()) != null)
                    {
                        // Only the very first line is the header, even when it is blank. Later
                        // blank lines are skipped, but they still advance the counter.
                        if (lineIndex == 0)
                        {
                            foreach (var col in ReadFileColumnByFirstLine(textLine, separator, encoding))
                            {
                                var upperCaseColName = col.ToUpper();
                                // Header names are upper-cased before matching, so "result" and
                                // "Result" both become the RESULT column the conversion requires.
                                // Two headers that differ only in case end up with the same name,
                                // and Columns.Add then throws a DuplicateNameException.
                                var standardField = keyFieldMaps.FirstOrDefault(w => !string.IsNullOrEmpty(w.LisFieldName) && w.LisFieldName == upperCaseColName);
                                // Every column is typed string, so values keep their raw text, for
                                // example ages such as "20d" and results such as "0.25".
                                var column = new DataColumn(standardField == null ? upperCaseColName : standardField.StandardFieldName, typeof(string));
                                // Caption keeps the header exactly as written, while ColumnName
                                // holds the upper-cased name that the conversion looks up.
                                column.Caption = col;
                                ret.Columns.Add(column);
                            }
                        }
                        else if (!string.IsNullOrWhiteSpace(textLine))
                        {
                            // Data lines are split the same way as the header. A line with more
                            // fields than header columns makes Rows.Add throw. A line with fewer
                            // fields leaves the trailing columns empty. Blank lines are skipped.
                            ret.Rows.Add(textLine.Split(new string[] { separator }, StringSplitOptions.None));
                        }
                        lineIndex++;
                    }
                    streamReader.Close();
                }
            }

            // Marks all loaded rows as Unchanged, so the table starts with no pending edits.
            ret.AcceptChanges();

            return ret;
        }

        /// <summary>
        /// Builds the output table by walking the raw rows in file order. Adjacent rows that share
        /// patient, name, specimen number, type, date and organism collapse into one output row.
        /// Each raw row then adds one drug result to the current output row through ProcessColumn.
        /// Unmapped specimen and organism names are recorded once per output row, and unmapped drug
        /// names once per raw row.
        /// </summary>
        public LisDataConvertResult ConvertRawLisDataToRawWhonetData(DataTable rawLisData, LisDataResolverConfig config)
        {
            // Each dictionary holds a name only once, so a name that stays unmapped many times
            // produces a single dictionary row.
            var drugNotMapList = new Dictionary<string, int>();
            var organismNotMapList = new Dictionary<string, int>();
            var specimanNotMapList = new Dictionary<string, int>();

            var convertResult = new LisDataConvertResult();
            convertResult.LisFileName = config.FileName;

            // Optional columns are probed once here. GenerateRawWhonetDataTable creates the
            // matching output columns from the same checks, so the writes below never target a
            // missing column.
            var hasGenderCol = rawLisData.Columns.Contains("SEX");
            var hasAgeCol = rawLisData.Columns.Contains("AGE");
            var hasAgeUnitCol = rawLisData.Columns.Contains("AGE_UNIT");
            var hasSpecCode = rawLisData.Columns.Contains("SPEC_CODE");
            var hasWard = rawLisData.Columns.Contains("WARD");
            var hasDepart = rawLisData.Columns.Contains("DEPARTMENT");
            var hasESBL = rawLisData.Columns.Contains("ESBL");
            var hasMRSA_SCRN = rawLisData.Columns.Contains("MRSA_SCRN");
            var hasBETA_LACT = rawLisData.Columns.Contains("BETA_LACT");
            var hasInduc_CLI = rawLisData.Columns.Contains("INDUC_CLI");
            var hasCARBAPENEM = rawLisData.Columns.Contains("CARBAPENEM");
            var hasMCIM = rawLisData.Columns.Contains("MCIM");
            var hasECIM = rawLisData.Columns.Contains("ECIM");
            // METHOD and RESULT are checked before any row is read, so a table lacking either
            // fails with no partial output. PATIENT_ID, FULL_NAME, SPEC_NUM, SPEC_TYPE, SPEC_DATE,
            // ORGANISM and DRUG_NAME must also be present: they are read directly, and the row
            // indexer throws on the first row if one is absent.
            var hasMethod = rawLisData.Columns.Contains("METHOD");
            if (!hasMethod)
            {
                throw new Exception("缺少关键字段“药敏方法”，无法转换！");
            }
            var hasResult = rawLisData.Columns.Contains("RESULT");
            if (!hasResult)
            {
                throw new Exception("缺少关键字段“药敏结果”，无法转换！");
            }
            var hasDiagnose = rawLisData.Columns.Contains("DIAGNOSE");


            // Starts with the identity and optional columns only; ProcessColumn appends drug
            // result columns later, as results are met.
            var result = GenerateRawWhonetDataTable(rawLisData);

            // The key built below always contains five underscores, so it never equals this empty
            // start value. The first row therefore always opens a new output row, which also
            // ensures currentRow is set before ProcessColumn uses it.
            var curKey = "";
            DataRow currentRow = null;
            for (int i = 0; i < rawLisData.Rows.Count; i++)
            {
                DataRow listRow = rawLisData.Rows[i];

                // Grouping is by adjacency only, so rows for one isolate must be contiguous.
                // Example: keys A, A, B, A yield three output rows, and the last A is a row
                // separate from the first. Null or DBNull cells format as empty text in the key.
                var newKey = $"{listRow["PATIENT_ID"]}" +
                    $"_{listRow["FULL_NAME"]}" +
                    $"_{listRow["SPEC_NUM"]}" +
                    $"_{listRow["SPEC_TYPE"]}" +
                    $"_{listRow["SPEC_DATE"]}" +
                    $"_{listRow["ORGANISM"]}";

                if (newKey != curKey)
                {
                    // Identity fields are copied only from the first raw row of a group; later
                    // rows in the group contribute drug results alone.
                    currentRow = result.NewRow();
                    currentRow["PATIENT_ID"] = listRow.Field<string>("PATIENT_ID");
                    currentRow["FULL_NAME"] = listRow.Field<string>("FULL_NAME");
                    currentRow["SPEC_NUM"] = listRow.Field<string>("SPEC_NUM");
                    currentRow["SPEC_DATE"] = listRow.Field<string>("SPEC_DATE");
                    // An empty specimen type leaves the cell null. Otherwise a hit in
                    // config.SpecimanMap replaces the name with the mapped value, while a miss
                    // keeps the raw name and records it for the specimen dictionary.
                    var specimanTypeName = listRow.Field<string>("SPEC_TYPE");
                    if (!string.IsNullOrEmpty(specimanTypeName))
                    {
                        if (config.SpecimanMap.ContainsKey(specimanTypeName))
                        {
                            currentRow["SPEC_TYPE"] = config.SpecimanMap[specimanTypeName];
                        }
                        else
                        {

                            if (specimanNotMapList.ContainsKey(specimanTypeName))
                            {
                                specimanNotMapList[specimanTypeName]++;
                            }
                            else
                            {
                                specimanNotMapList[specimanTypeName] = 1;
                            }
                            currentRow["SPEC_TYPE"] = specimanTypeName;
                        }
                    }

                    // Uses the same map-or-record pattern as the specimen type, against
                    // config.OrganismMap.
                    var organismName = listRow.Field<string>("ORGANISM");
                    if (!string.IsNullOrEmpty(organismName))
                    {
                        if (config.OrganismMap.ContainsKey(organismName))
                        {
                            currentRow["ORGANISM"] = config.OrganismMap[organismName];
                        }
                        else
                        {

                            if (organismNotMapList.ContainsKey(organismName))
                            {
                                organismNotMapList[organismName]++;
                            }
                            else
                            {
                                organismNotMapList[organismName] = 1;
                            }
                            currentRow["ORGANISM"] = organismName;
                        }
                    }


                    if (hasGenderCol)
                    {
                        currentRow["SEX"] = listRow.Field<string>("SEX");
                    }
                    if (hasAgeCol)
                    {
                        // With an AGE_UNIT column, the two values are joined as text: AGE "20" and
                        // AGE_UNIT "d" give "20d". A null unit adds nothing, so "20" stays "20".
                        currentRow["AGE"] = hasAgeUnitCol ? listRow.Field<string>("AGE") + listRow.Field<string>("AGE_UNIT") : listRow.Field<string>("AGE");
                    }
                    if (hasSpecCode)
                    {
                        currentRow["SPEC_CODE"] = listRow.Field<string>("SPEC_CODE");
                    }
                    if (hasWard)
                    {
                        currentRow["WARD"] = listRow.Field<string>("WARD");
                    }
                    if (hasDepart)
                    {
                        currentRow["DEPARTMENT"] = listRow.Field<string>("DEPARTMENT");
                    }
                    if (hasESBL)
                    {
                        currentRow["ESBL"] = listRow.Field<string>("ESBL");
                    }
                    if (hasMRSA_SCRN)
                    {
                        currentRow["MRSA_SCRN"] = listRow.Field<string>("MRSA_SCRN");
                    }
                    if (hasBETA_LACT)
                    {
                        currentRow["BETA_LACT"] = listRow.Field<string>("BETA_LACT");
                    }
                    if (hasInduc_CLI)
                    {
                        currentRow["INDUC_CLI"] = listRow.Field<string>("INDUC_CLI");
                    }
                    if (hasCARBAPENEM)
                    {
                        currentRow["CARBAPENEM"] = listRow.Field<string>("CARBAPENEM");
                    }
                    if (hasMCIM)
                    {
                        currentRow["MCIM"] = listRow.Field<string>("MCIM");
                    }
                    if (hasECIM)
                    {
                        currentRow["ECIM"] = listRow.Field<string>("ECIM");
                    }
                    if (hasDiagnose)
                    {
                        // The source column DIAGNOSE is written to an output column named
                        // DIAGNOSIS, the name GenerateRawWhonetDataTable gives it.
                        currentRow["DIAGNOSIS"] = listRow.Field<string>("DIAGNOSE");
                    }
                    curKey = newKey;
                    // The row is added once its identity fields are filled. ProcessColumn can
                    // still write into it later, because currentRow keeps the reference.
                    result.Rows.Add(currentRow);
                }

                // Runs for every raw row, including the one that opened the group. It returns true
                // only when the drug is found in the map chosen for that row's method, so a drug
                // counts as unmapped under one method even if another method's map has it.
                var isMapConfig = ProcessColumn(config, result, currentRow, listRow, convertResult);
                if (!isMapConfig)
                {
                    var drugName = listRow.Field<string>("DRUG_NAME");
                    if (drugNotMapList.ContainsKey(drugName))
                    {
                        drugNotMapList[drugName]++;
                    }
                    else
                    {
                        drugNotMapList[drugName] = 1;
                    }
                }
            }
            convertResult.WhonetDataTable = result;

            //DictMaps
            var drugMapsTable = LisDataConvertResult.GetDictMapItemInstance();
            // Each dictionary table gets one row per distinct unmapped name with an empty second
            // value. Every DictMaps key is set, even when its table is empty.
            if (drugNotMapList.Count > 0)
            {
                foreach (var pair in drugNotMapList)
                {
                    drugMapsTable.Rows.Add(new object[] { pair.Key, "" });
                }
            }
            convertResult.DictMaps["抗生素字典"] = drugMapsTable;
            // Summary rows appear only for categories that have unmapped names. The count is the
            // number of distinct names, not the number of affected rows.
            if (drugMapsTable.Rows.Count > 0)
            {
                convertResult.SummaryDataTable.Rows.Add(new object[] { "Drug", "抗生素字典", drugMapsTable.Rows.Count });
            }

            var organismMapsTable = LisDataConvertResult.GetDictMapItemInstance();
            if (organismNotMapList.Count > 0)
            {
                foreach (var pair in organismNotMapList)
                {
                    organismMapsTable.Rows.Add(new object[] { pair.Key, "" });
                }
            }
            convertResult.DictMaps["细菌字典"] = organismMapsTable;
            if (organismMapsTable.Rows.Count > 0)
            {
                convertResult.SummaryDataTable.Rows.Add(new object[] { "Organism", "细菌字典", organismMapsTable.Rows.Count });
            }

            var specimanMapsTable = LisDataConvertResult.GetDictMapItemInstance();
            if (specimanNotMapList.Count > 0)
            {
                foreach (var pair in specimanNotMapList)
                {
                    specimanMapsTable.Rows.Add(new object[] { pair.Key, "" });
                }
            }
            convertResult.DictMaps["标本字典"] = specimanMapsTable;
            if (specimanMapsTable.Rows.Count > 0)
            {
                convertResult.SummaryDataTable.Rows.Add(new object[] { "Specimen", "标本字典", specimanMapsTable.Rows.Count });
            }

            return convertResult;
        }

        /// <summary>
        /// Writes one raw row's result into the current output row. The column name is the drug
        /// name plus a method suffix: _ND for KB, DISK or K-B, _NM for MIC, and _NE for ETEST or
        /// E-TEST. When the map for that method has the drug, the mapped name is used instead.
        /// Example: DRUG_NAME "DrugA", METHOD "mic", RESULT "0.25" with no map entry writes "0.25"
        /// to column "DrugA_NM" and returns false.
        /// </summary>
        private static bool ProcessColumn(LisDataResolverConfig config, DataTable result, DataRow currentRow, DataRow listRow, LisDataConvertResult convertResult)
        {
            var method = listRow.Field<string>("METHOD");
            var def = listRow.Field<string>("RESULT");
            var drugName = listRow.Field<string>("DRUG_NAME");
            var colName = drugName;
            var columnName = "";
            bool isMapConfig = false;

            // An empty method throws for the whole conversion, not just this row, even when the
            // result is empty too.
            if (string.IsNullOrEmpty(method))
            {
                throw new Exception("发现“药敏方法”字段有空项，这将导致无法识别药敏结果，请修正！");
            }

            // Upper-casing lets "Mic" and "e-test" match the cases below.
            method = method.ToUpper();
            IDictionary<string, string> drugMap = null;

            // A result containing "mm" or "MM" is treated as a disk zone whatever METHOD says, so
            // "18mm" under METHOD "MIC" goes to the _ND column through KbDrugMap. Mixed case such
            // as "Mm" does not match, and the method then decides. This branch also skips the
            // unknown-method check, and the stored text keeps its unit.
            if (!string.IsNullOrEmpty(def) && (def.Contains("mm") || def.Contains("MM")))
            {
                colName += "_ND";
                drugMap = config.KbDrugMap;
            }
            else
            {
                switch (method)
                {
                    case "MIC": colName += "_NM"; drugMap = config.MicDrugMap; break;
                    case "KB":
                    case "DISK":
                    case "K-B":
                        colName += "_ND";
                        drugMap = config.KbDrugMap;
                        break;
                    case "ETEST":
                    case "E-TEST":
                        colName += "_NE";
                        drugMap = config.EtestDrugMap;
                        break;
                    // Any other method aborts the whole conversion; only results containing "mm"
                    // or "MM" get past this check.
                    default: throw new Exception($"发现了无法识别的“药敏方法”{method}，请修正！");
                }
            }
            if ((drugMap != null) && drugMap.ContainsKey(drugName))
            {
                columnName = drugMap[drugName];
                isMapConfig = true;
            }
            else
            {
                columnName = "";
            }
            //彼时是可以插入新的药敏结果列以备后续映射
            if (!string.IsNullOrEmpty(def))
            {
                // A drug with no map entry falls back to the suffixed name. An empty result writes
                // nothing and adds no column, yet the return value still reports whether the drug
                // was mapped.
                if (columnName == "")
                {
                    columnName = colName;
                }
                // Columns are created on first use, so output rows added earlier hold null in the
                // new column. Two drugs mapped to the same name, or one drug met twice in a group,
                // share a cell, and the later raw row's value wins.
                if (!result.Columns.Contains(columnName))
                {
                    var column = new DataColumn(columnName, typeof(string));
                    column.Caption = drugName;
                    result.Columns.Add(column);
                }

                if (currentRow != null)
                {
                    currentRow[columnName] = def;
                }
            }
            return isMapConfig;
        }

        /// <summary>
        /// Always creates the six identity columns, then adds each optional column only if the raw
        /// table has it. AGE_UNIT gets no column because its text is merged into AGE, and DIAGNOSE
        /// becomes DIAGNOSIS.
        /// </summary>
        private static DataTable GenerateRawWhonetDataTable(DataTable rawLisData)
        {
            var result = new DataTable();
            result.Columns.Add(new DataColumn("PATIENT_ID", typeof(string)));
            result.Columns.Add(new DataColumn("FULL_NAME", typeof(string)));
            result.Columns.Add(new DataColumn("SPEC_NUM", typeof(string)));
            result.Columns.Add(new DataColumn("SPEC_DATE", typeof(string)));
            result.Columns.Add(new DataColumn("SPEC_TYPE", typeof(string)));
            result.Columns.Add(new DataColumn("ORGANISM", typeof(string)));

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
            if (columns.Contains("DIAGNOSE"))
            {
                result.Columns.Add(new DataColumn("DIAGNOSIS", typeof(string)));
            }

            return result;
        }

        /// <summary>
        /// Guesses the encoding from a byte order mark in the first two bytes: EF BB gives UTF-8
        /// (the third mark byte is not read), FE FF gives big-endian UTF-16, and FF FE gives
        /// little-endian UTF-16. Files shorter than two bytes, or without one of these marks, get
        /// Encoding.Default. That is the ANSI code page on .NET Framework and UTF-8 on .NET Core
        /// and later.
        /// </summary>
        public Encoding GetFileEncodeType(string fullFileName)
        {
            Byte[] buffer;
            using (FileStream fs = new FileStream(fullFileName, FileMode.Open, FileAccess.Read))
            {
                using (BinaryReader br = new BinaryReader(fs))
                {
                    buffer = br.ReadBytes(2);
                    if (buffer.Length < 2)
                    {
                        return Encoding.Default;
                    }
                    // All three recognised first bytes are at least 0xEF, so this test only
                    // screens out files that cannot start with one of the marks.
                    if (buffer[0] >= 0xEF)
                    {
                        if (buffer[0] == 0xEF && buffer[1] == 0xBB)
                        {
                            return Encoding.UTF8;
                        }
                        else if (buffer[0] == 0xFE && buffer[1] == 0xFF)
                        {
                            return Encoding.BigEndianUnicode;
                        }
                        else if (buffer[0] == 0xFF && buffer[1] == 0xFE)
                        {
                            return Encoding.Unicode;
                        }
                        else
                        {
                            return Encoding.Default;
                        }
                    }
                    else
                    {
                        return Encoding.Default;
                    }
                }
            }
        }

        /// <summary>
        /// Set by the host through SetMainAppChannel; it is null until then.
        /// </summary>
        private IMainAppChannel _mainAppChannel;

        /// <summary>
        /// Each call replaces the stored channel.
        /// </summary>
        public void SetMainAppChannel(IMainAppChannel mainAppChannel)
        {
            _mainAppChannel = mainAppChannel;
        }

        /// <summary>
        /// Only ConvertRawLisDataToRawWhonetData is offered as a conversion; this method throws
        /// NotSupportedException for any input.
        /// </summary>
        public LisDataConvertResult ConvertRawLisDataToCamData(DataTable rawLisData, LisDataResolverConfig config)
        {
            throw new NotSupportedException();
        }
    }
}
