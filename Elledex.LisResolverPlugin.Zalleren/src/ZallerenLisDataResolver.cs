/*
 * Reads tab-separated laboratory result files and regroups them into one row per isolate, with one
 * column per drug result. ReadRawLisData takes the first line as the header and renames known
 * headers to standard names through GetKeyFieldMapList. It then loads every other non-blank line
 * as strings. ConvertRawLisDataToRawWhonetData walks those rows and starts a new output row
 * whenever the patient, specimen and organism key changes, while ProcessColumn adds or fills a
 * drug column for each line. Specimen, organism and drug names are translated through the config
 * maps, and names with no mapping are counted and returned as dictionary tables, each non-empty
 * one with a summary row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using Elledex.Convention.Services;
using Elledex.LisDataResolver;
using Elledex.LisDataResolver.Models;

namespace Elledex.LisResolverPlugin.Zalleren
{
    public class ZallerenLisDataResolver : ILisDataResolver
    {
        public LisDataResolverInfo GetRegisterInfo()
        {
            // A new descriptor is built on every call, so callers that change the returned object
            // do not affect later calls.
            return new LisDataResolverInfo()
            {
                Id = new Guid("{8484D2F1-7286-46D0-9842-A59ADE635F6D}"),
                Name = "示范实验室 LIS 数据文件解析器",
                Company = "示例软件有限公司",
                Authors = "示例软件有限公司",
                Delimiter = "*",
                Version = "1.0",
                Comment = "示范实验室 LIS 数据文件解析器。",
                DataVersions = new string[] { "9999" }
            };
        }

        public string GetSeparator(string fullFileName, Encoding encoding)
        {
            // The separator is fixed and does not depend on the file or encoding passed in;
            // ReadFileColumns and ReadRawLisData split on whatever separator they receive.
            return "\t";
        }

        /// <summary>
        /// 获取关键字段映射列表
        /// </summary>
        public IList<FieldMapItem> GetKeyFieldMapList()
        {
            // Each pair links a standard field name to the upper-case header expected in the file.
            // ReadRawLisData compares upper-cased headers against LisFieldName exactly, so
            // LisFieldName values must stay upper case to be matched.
            return new List<FieldMapItem>
            {
                new FieldMapItem
                {
                    // For example, a header "PatientId" becomes "PATIENTID", which matches here,
                    // so the loaded column is named "PATIENT_ID".
                    StandardFieldName = "PATIENT_ID",
                    LisFieldName = "PATIENTID"
                },
                new FieldMapItem
                {
                    StandardFieldName = "FULL_NAME",
                    LisFieldName = "PATIENTNAME"
                },
                new FieldMapItem
                {
                    StandardFieldName = "SEX",
                    LisFieldName = "PATIENTSEX"
                },
                new FieldMapItem
                {
                    StandardFieldName = "AGE",
                    LisFieldName = "PATIENTAGE"
                },
                new FieldMapItem
                {
                    StandardFieldName = "AGE_UNIT",
                    LisFieldName = "AGEUNIT"
                },
                new FieldMapItem
                {
                    StandardFieldName = "WARD",
                    LisFieldName = "TODEPARTMENT"
                },
                new FieldMapItem
                {
                    StandardFieldName = "SPEC_NUM",
                    LisFieldName = "SAMPLEID"
                },
                new FieldMapItem
                {
                    StandardFieldName = "SPEC_DATE",
                    LisFieldName = "PYRQ"
                },
                new FieldMapItem
                {
                    StandardFieldName = "SPEC_TYPE",
                    LisFieldName = "SAMPLESOURCE"
                },
                new FieldMapItem
                {
                    StandardFieldName = "ORGANISM",
                    LisFieldName = "ORGNAME"
                },
                new FieldMapItem
                {
                    StandardFieldName = "DRUG_NAME",
                    LisFieldName = "ANTINAME"
                },
                new FieldMapItem
                {
                    StandardFieldName = "MIC",
                    LisFieldName = "VALUE_MIC"
                },
                new FieldMapItem
                {
                    StandardFieldName = "KB",
                    LisFieldName = "VALUE"
                },
                new FieldMapItem
                {
                    StandardFieldName = "ETEST",
                    LisFieldName = "VALUE_ETEST"
                },
                new FieldMapItem
                {
                    StandardFieldName = "DIAGNOSE",
                    LisFieldName = "DIGNAME"
                }
            };
        }

        /// <summary>
        /// 获取系统标准字段列表
        /// </summary>
        public IList<StandardField> GetStantardFieldList()
        {
            // This list runs parallel to GetKeyFieldMapList and GetLisFieldList: the same fields
            // in the same order, with the same Required flags.
            return new List<StandardField>
            {
                new StandardField
                {
                    // ConvertRawLisDataToRawWhonetData reads this column and the other key columns
                    // by name for every row, so a table without them fails there.
                    FieldName = "PATIENT_ID",
                    FieldComment = "病历号",
                    Required = true
                },
                new StandardField
                {
                    FieldName = "FULL_NAME",
                    FieldComment = "姓名",
                    Required = true
                },
                new StandardField
                {
                    FieldName = "SEX",
                    FieldComment = "性别",
                    Required = true
                },
                new StandardField
                {
                    FieldName = "AGE",
                    FieldComment = "年龄",
                    Required = true
                },
                new StandardField
                {
                    FieldName = "AGE_UNIT",
                    FieldComment = "年龄单位",
                    Required = false
                },
                new StandardField
                {
                    FieldName = "WARD",
                    FieldComment = "科室",
                    Required = true
                },
                new StandardField
                {
                    FieldName = "SPEC_NUM",
                    FieldComment = "标本号",
                    Required = true
                },
                new StandardField
                {
                    FieldName = "SPEC_DATE",
                    FieldComment = "标本日期",
                    Required = true
                },
                new StandardField
                {
                    FieldName = "SPEC_TYPE",
                    FieldComment = "标本类型",
                    Required = true
                },
                new StandardField
                {
                    FieldName = "ORGANISM",
                    FieldComment = "细菌",
                    Required = true
                },
                new StandardField
                {
                    FieldName = "DRUG_NAME",
                    FieldComment = "抗生素名称",
                    Required = true
                },
                new StandardField
                {
                    FieldName = "MIC",
                    FieldComment = "药敏结果MIC",
                    Required = false
                },
                new StandardField
                {
                    FieldName = "KB",
                    FieldComment = "药敏结果KB",
                    Required = false
                },
                new StandardField
                {
                    FieldName = "ETEST",
                    FieldComment = "药敏结果ETEST",
                    Required = false
                },
                new StandardField
                {
                    FieldName = "DIAGNOSE",
                    FieldComment = "诊断",
                    Required = false
                }
            };
        }

        /// <summary>
        /// 获取 LIS 字段列表
        /// </summary>
        public IList<LisField> GetLisFieldList()
        {
            // Names here are the upper-case file headers matched by GetKeyFieldMapList, with the
            // same comments and Required flags as the standard list.
            return new List<LisField>
            {
                new LisField
                {
                    FieldName = "PATIENTID",
                    FieldComment = "病历号",
                    Required = true
                },
                new LisField
                {
                    FieldName = "PATIENTNAME",
                    FieldComment = "姓名",
                    Required = true
                },
                new LisField
                {
                    FieldName = "PATIENTSEX",
                    FieldComment = "性别",
                    Required = true
                },
                new LisField
                {
                    FieldName = "PATIENTAGE",
                    FieldComment = "年龄",
                    Required = true
                },
                new LisField
                {
                    FieldName = "AGEUNIT",
                    FieldComment = "年龄单位",
                    Required = false
                },
                new LisField
                {
                    FieldName = "TODEPARTMENT",
                    FieldComment = "科室",
                    Required = true
                },
                new LisField
                {
                    FieldName = "SAMPLEID",
                    FieldComment = "标本号",
                    Required = true
                },
                new LisField
                {
                    FieldName = "PYRQ",
                    FieldComment = "标本日期",
                    Required = true
                },
                new LisField
                {
                    FieldName = "SAMPLESOURCE",
                    FieldComment = "标本类型",
                    Required = true
                },
                new LisField
                {
                    FieldName = "ORGNAME",
                    FieldComment = "细菌",
                    Required = true
                },
                new LisField
                {
                    FieldName = "ANTINAME",
                    FieldComment = "抗生素名称",
                    Required = true
                },
                new LisField
                {
                    FieldName = "VALUE_MIC",
                    FieldComment = "药敏结果MIC",
                    Required = false
                },
                new LisField
                {
                    FieldName = "VALUE",
                    FieldComment = "药敏结果KB",
                    Required = false
                },
                new LisField
                {
                    FieldName = "VALUE_ETEST",
                    FieldComment = "药敏结果ETEST",
                    Required = false
                },
                new LisField
                {
                    FieldName = "DIGNAME",
                    FieldComment = "诊断",
                    Required = false
                }
            };
        }

        public IList<string> ReadFileColumns(string fullFileName, string separator, Encoding encoding)
        {
            // File.ReadLines is lazy, so Count and First each open and read the file again.
            var lines = File.ReadLines(fullFileName, encoding);
            if (lines.Count() == 0)
            {
                // An empty file yields null rather than an empty list, so callers must check for
                // null.
                return null;
            }
            var firstLine = lines.First();
            // Only the first line is used; the rest of the file is not read for columns.
            return ReadFileColumnByFirstLine(firstLine, separator, encoding);
        }

        public IList<string> ReadFileColumnByFirstLine(string firstLine, string separator, Encoding encoding)
        {
            // StringSplitOptions.None keeps empty fields, so "A\t\tB" yields three names with an
            // empty middle one, matching the positional split ReadRawLisData uses for data lines.
            return firstLine.Split(new string[] { separator }, StringSplitOptions.None).ToList();
        }

        /// <summary>
        /// Translates header names into mapped names position by position, so the result always has
        /// the same count and order as the input.
        /// </summary>
        public IList<string> DecodeLisDataColumn(IList<string> lisDataColumnNames, IDictionary<string, string> columnMap)
        {
            var columns = new List<string>();
            var cnt = lisDataColumnNames.Count;
            for (var i = 0; i < cnt; i++)
            {
                // Names are upper-cased before lookup, so columnMap keys must be upper case unless
                // the map itself ignores case. For example, "sampleid" is looked up as "SAMPLEID".
                var item = lisDataColumnNames[i].ToUpper();
                if (columnMap.ContainsKey(item))
                {
                    columns.Add(columnMap[item]);
                }
                else
                {
                    // Unmapped names are kept in their upper-cased form rather than dropped, so
                    // positions stay aligned with the data fields.
                    columns.Add(item);
                }
            }
            return columns;
        }

        /// <summary>
        /// 读取原始 LIS 数据
        /// </summary>
        public DataTable ReadRawLisData(string fullFileName, string separator, Encoding encoding)
        {
            // Fetched once before reading so the header loop does not rebuild the list for every
            // column.
            var keyFieldMapList = GetKeyFieldMapList();
            DataTable result = new DataTable();
            var rawLisDataTable = result;
            // FileShare.None opens the file exclusively; another process holding it open makes
            // this constructor throw.
            using (var fileStream = new FileStream(fullFileName, FileMode.Open, FileAccess.Read, FileShare.None))
            {
                using (var reader = new StreamReader(fileStream, encoding))
                {
                    string lineString = null;
                    var lineIndex = 0;
                    while ((lineString = reader.ReadLine()) != null)
                    {
                        // Only the very first line is treated as the header, even if it is blank;
                        // later blank lines are skipped as data.
                        if (lineIndex==0)
                        {
                            // The header is split with the same separator as the data lines, so
                            // field N of each data line lands in column N.
                            var lisCols = ReadFileColumnByFirstLine(lineString, separator, encoding);
                            foreach (var item in lisCols)
                            {
                                var upperCaseColName = item.ToUpper();
                                var fieldMapItem = keyFieldMapList.FirstOrDefault(w => w.LisFieldName == upperCaseColName);
                                // Headers found in the key map take the standard name, and all
                                // others keep their upper-cased text. Extra columns such as ESBL
                                // or MIC can therefore reach the conversion step directly. Two
                                // headers resolving to the same name make Columns.Add throw.
                                var dataColumn = new DataColumn(fieldMapItem == null ? upperCaseColName : fieldMapItem.StandardFieldName, typeof(string));
                                // The caption keeps the header exactly as written in the file,
                                // while the column name may have been renamed.
                                dataColumn.Caption = item;
                                rawLisDataTable.Columns.Add(dataColumn);
                            }
                        }
                        else if (!string.IsNullOrWhiteSpace(lineString)){
                            // Each data line fills columns by position. A line with more fields
                            // than the header makes Rows.Add throw. A shorter line leaves the
                            // remaining columns null, and a blank line is skipped.
                            rawLisDataTable.Rows.Add(lineString.Split(new string[] { separator }, StringSplitOptions.None));
                        }                        
                        // The counter advances for blank lines too; it is only used to tell the
                        // header from the rest.
                        lineIndex++;
                    }
                    reader.Close();
                }
            }
            // Marks every loaded row as Unchanged, so the returned table reports no pending
            // additions.
            rawLisDataTable.AcceptChanges();
            return result;
        }

        /// <summary>
        /// 转换原始 Lis 数据为原始 Whonet 数据表
        /// </summary>
        /// <param name="rawLisData">原始 Lis 数据</param>
        /// <param name="config">抗生素、细菌、标本映射配置</param>
        /// <returns>原始 Whonet 数据表</returns>
        public LisDataConvertResult ConvertRawLisDataToRawWhonetData(DataTable rawLisData, LisDataResolverConfig config)
        {
            // These tallies count names with no mapping, keyed by the raw LIS name. Their counts
            // are only used to collect the distinct names reported at the end.
            var notMatchDrugMap = new Dictionary<string, int> { };
            var notMatchSpecimanMap = new Dictionary<string, int> { };
            var notMatchOrganismMap = new Dictionary<string, int> { };
            // The result carries the source file name from config, the output table, and the
            // dictionaries of unmatched names filled in below.
            LisDataConvertResult summaryData = new LisDataConvertResult() { LisFileName = config.FileName };
            //<summary>指示原始 LIS 数据是否存在性别字段</summary>
            var hasSexColumn = rawLisData.Columns.Contains("SEX");

            //<summary>指示原始 LIS 数据是否存在年龄字段</summary>
            var hasAgeColumn = rawLisData.Columns.Contains("AGE");

            //<summary>指示原始 LIS 数据是否存在年龄单位字段</summary>
            var hasAgeUnitColumn = rawLisData.Columns.Contains("AGE_UNIT");

            //<summary>指示原始 LIS 数据是否存在标本编码字段</summary>
            var hasSpecCodeColumn = rawLisData.Columns.Contains("SPEC_CODE");

            //<summary>指示原始 LIS 数据是否存在科室字段</summary>
            var hasWardColumn = rawLisData.Columns.Contains("WARD");

            //<summary>指示原始 LIS 数据是否存在科室字段</summary>
            var hasDepartmentColumn = rawLisData.Columns.Contains("DEPARTMENT");

            //<summary>指示原始 LIS 数据是否存在ESBL字段</summary>
            var hasEsblColumn = rawLisData.Columns.Contains("ESBL");

            //<summary>指示原始 LIS 数据是否存在MRSA_SCRN字段</summary>
            var hasMrsaScrnColumn = rawLisData.Columns.Contains("MRSA_SCRN");

            //<summary>指示原始 LIS 数据是否存在BETA_LACT字段</summary>
            var hasBetaLactColumn = rawLisData.Columns.Contains("BETA_LACT");

            //<summary>指示原始 LIS 数据是否存在INDUC_CLI字段</summary>
            var hasInducCliColumn = rawLisData.Columns.Contains("INDUC_CLI");

            //<summary>指示原始 LIS 数据是否存在CARBAPENEM字段</summary>
            var hasCarbapenemColumn = rawLisData.Columns.Contains("CARBAPENEM");

            //<summary>指示原始 LIS 数据是否存在MCIM字段</summary>
            var hasMcimColumn = rawLisData.Columns.Contains("MCIM");

            //<summary>指示原始 LIS 数据是否存在ECIM字段</summary>
            var hasEcimColumn = rawLisData.Columns.Contains("ECIM");

            //<summary>指示原始 LIS 数据是否存在MIC字段</summary>
            var hasMicColumn = rawLisData.Columns.Contains("MIC");

            //<summary>指示原始 LIS 数据是否存在KB字段</summary>
            var hasKbColumn = rawLisData.Columns.Contains("KB");

            //<summary>指示原始 LIS 数据是否存在ETEST字段</summary>
            var hasEtestColumn = rawLisData.Columns.Contains("ETEST");

            //<summary>指示原始 LIS 数据是否存在ANTIRESULT字段</summary>
            var hasAntiResultColumn = rawLisData.Columns.Contains("ANTIRESULT");

            // The output starts with fixed and optional patient columns only; drug result columns
            // are added by ProcessColumn as they are first seen.
            DataTable result = GenerateRawWhonetDataTable(rawLisData);
            // The key built below always contains five underscores, so it can never equal this
            // empty start value, and the first row always opens a new output row.
            var oldSn = "";
            DataRow currentRow = null;
            // Output rows are only merged for consecutive input lines with the same key, so the
            // lines of one isolate must be adjacent. A key that comes back after a different one
            // starts a second output row.
            for (int i = 0; i < rawLisData.Rows.Count; i++)
            {
                var item = rawLisData.Rows[i];
                // The key joins six columns with underscores, e.g. "1001_A_17_BLOOD_D1_ECO". Every
                // line with that same key adds its drug result to the same output row.
                var concatedSn = $"{item["PATIENT_ID"]}_{item["FULL_NAME"]}_{item["SPEC_NUM"]}_{item["SPEC_TYPE"]}_{item["SPEC_DATE"]}_{item["ORGANISM"]}";
                if (concatedSn != oldSn)
                {
                    currentRow = result.NewRow();
                    currentRow["PATIENT_ID"] = item.Field<string>("PATIENT_ID");
                    currentRow["FULL_NAME"] = item.Field<string>("FULL_NAME");
                    currentRow["SPEC_NUM"] = item.Field<string>("SPEC_NUM");
                    currentRow["SPEC_DATE"] = item.Field<string>("SPEC_DATE");
                    var specName = item.Field<string>("SPEC_TYPE");
                    // A null or empty specimen leaves SPEC_TYPE null in the output and is not
                    // counted as unmatched.
                    if (!string.IsNullOrEmpty(specName))
                    {
                        // Mapped names replace the LIS text. Unmapped ones keep the raw text and
                        // are tallied once per output row, not once per input line.
                        if (config.SpecimanMap.ContainsKey(specName))
                        {
                            currentRow["SPEC_TYPE"] = config.SpecimanMap[specName];
                        }
                        else
                        {
                            if (notMatchSpecimanMap.ContainsKey(specName))
                            {
                                notMatchSpecimanMap[specName]++;
                            }
                            else
                            {
                                notMatchSpecimanMap[specName] = 1;
                            }
                            currentRow["SPEC_TYPE"] = specName;
                        }
                    }
                    var organismName = item.Field<string>("ORGANISM");
                    // Organism names follow the same rule as specimens: mapped text if found,
                    // otherwise the raw name kept and tallied once per output row.
                    if (!string.IsNullOrEmpty(organismName))
                    {
                        if (config.OrganismMap.ContainsKey(organismName))
                        {
                            currentRow["ORGANISM"] = config.OrganismMap[organismName];
                        }
                        else
                        {
                            if (notMatchOrganismMap.ContainsKey(organismName))
                            {
                                notMatchOrganismMap[organismName]++;
                            }
                            else
                            {
                                notMatchOrganismMap[organismName] = 1;
                            }
                            currentRow["ORGANISM"] = organismName;
                        }
                    }
                    // Optional columns are copied only when the input has them;
                    // GenerateRawWhonetDataTable adds the same columns under the same conditions,
                    // so the assignments find their targets.
                    if (hasSexColumn)
                    {
                        currentRow["SEX"] = item.Field<string>("SEX");
                    }
                    // Age and unit are joined into one string, e.g. "35" and "Y" give "35Y". A
                    // null unit concatenates as empty, giving "35". AGE_UNIT has no output column
                    // of its own.
                    if (hasAgeColumn && hasAgeUnitColumn)
                    {
                        currentRow["AGE"] = item.Field<string>("AGE") + item.Field<string>("AGE_UNIT");
                    }
                    else if (hasAgeColumn)
                    {
                        currentRow["AGE"] = item.Field<string>("AGE");
                    }
                    if (hasSpecCodeColumn)
                    {
                        currentRow["SPEC_CODE"] = item.Field<string>("SPEC_CODE");
                    }
                    if (hasWardColumn)
                    {
                        currentRow["WARD"] = item.Field<string>("WARD");
                    }
                    if (hasDepartmentColumn)
                    {
                        currentRow["DEPARTMENT"] = item.Field<string>("DEPARTMENT");
                    }
                    if (hasEsblColumn)
                    {
                        currentRow["ESBL"] = item.Field<string>("ESBL");
                    }
                    if (hasMrsaScrnColumn)
                    {
                        currentRow["MRSA_SCRN"] = item.Field<string>("MRSA_SCRN");
                    }
                    if (hasBetaLactColumn)
                    {
                        currentRow["BETA_LACT"] = item.Field<string>("BETA_LACT");
                    }
                    if (hasInducCliColumn)
                    {
                        currentRow["INDUC_CLI"] = item.Field<string>("INDUC_CLI");
                    }
                    if (hasCarbapenemColumn)
                    {
                        currentRow["CARBAPENEM"] = item.Field<string>("CARBAPENEM");
                    }
                    if (hasMcimColumn)
                    {
                        currentRow["MCIM"] = item.Field<string>("MCIM");
                    }
                    if (hasEcimColumn)
                    {
                        currentRow["ECIM"] = item.Field<string>("ECIM");
                    }

                    // The key is stored before the row is added, so the following lines with the
                    // same key skip this block and only contribute drug values.
                    oldSn = concatedSn;
                    result.Rows.Add(currentRow);
                }

                // Every line, including the one that opened the row, goes through ProcessColumn. A
                // false return means the drug name was not found in the map chosen for its result
                // type.
                if (!ProcessColumn(config, hasMicColumn, hasKbColumn, hasEtestColumn, hasAntiResultColumn, result, currentRow, item, summaryData))
                {
                    var lisDrugName = item.Field<string>("DRUG_NAME");
                    // Lines without a drug name are not tallied.
                    if (lisDrugName == null)
                    {
                        continue;
                    }
                    // Drug names are tallied once per unmatched input line, unlike specimens and
                    // organisms.
                    if (notMatchDrugMap.ContainsKey(lisDrugName))
                    {
                        notMatchDrugMap[lisDrugName]++;
                    }
                    else
                    {
                        notMatchDrugMap[lisDrugName] = 1;
                    }
                }
            }
            summaryData.WhonetDataTable = result;
            // Each dictionary table gets one row per distinct unmatched name, with an empty second
            // value.
            var drugDictData = LisDataConvertResult.GetDictMapItemInstance();
            if (notMatchDrugMap.Count > 0)
            {
                foreach (var item in notMatchDrugMap)
                {
                    drugDictData.Rows.Add(new object[] { item.Key, "" });
                }
            }

            // The dictionary entry is set even when the table is empty, so callers always find all
            // three keys.
            summaryData.DictMaps["抗生素字典"] = drugDictData;
            if (drugDictData.Rows.Count > 0)
            {
                // A summary row of category, dictionary key and count is added only when there is
                // at least one unmatched name.
                summaryData.SummaryDataTable.Rows.Add(new object[] { "Drug", "抗生素字典", drugDictData.Rows.Count });
            }

            var organismDictData = LisDataConvertResult.GetDictMapItemInstance();
            if (notMatchOrganismMap.Count > 0)
            {
                foreach (var item in notMatchOrganismMap)
                {
                    organismDictData.Rows.Add(new object[] { item.Key, "" });
                }
            }

            // The organism dictionary follows the same pattern as the drug one.
            summaryData.DictMaps["细菌字典"] = organismDictData;
            if (organismDictData.Rows.Count > 0)
            {
                summaryData.SummaryDataTable.Rows.Add(new object[] { "Organism", "细菌字典", organismDictData.Rows.Count });
            }

            var specimanDictData = LisDataConvertResult.GetDictMapItemInstance();
            if (notMatchSpecimanMap.Count > 0)
            {
                foreach (var item in notMatchSpecimanMap)
                {
                    specimanDictData.Rows.Add(new object[] { item.Key, "" });
                }
            }

            // The specimen dictionary follows the same pattern; all three categories are written
            // before returning.
            summaryData.DictMaps["标本字典"] = specimanDictData;
            if (specimanDictData.Rows.Count > 0)
            {
                summaryData.SummaryDataTable.Rows.Add(new object[] { "Specimen", "标本字典", specimanDictData.Rows.Count });
            }

            return summaryData;
        }

        /// <summary>
        /// Picks one result value from the line, decides which drug map and fallback column name
        /// apply, creates the drug column on the output table if needed and writes the value into
        /// currentRow. It returns true only when the drug name is a key in the chosen map.
        /// </summary>
        private static bool ProcessColumn(LisDataResolverConfig config, bool hasMicColumn, bool hasKbColumn, bool hasEtestColumn, bool hasAntiResultColumn, DataTable result, DataRow currentRow, DataRow listRow, LisDataConvertResult convertResult)
        {
            var isDrugMatch = false;

            // The drug name is both the lookup key in the chosen map and the base of the fallback
            // column name.
            var lisDrugName = listRow.Field<string>("DRUG_NAME");
            var drugColumn = lisDrugName;
            string whonetColumn;
            IDictionary<string, string> drugMap = null;
            string varValue; //原始药敏
            // The first non-empty source wins, in this order: MIC, KB, ANTIRESULT, ETEST. A line
            // holding both MIC and KB values writes only the MIC one.
            if (hasMicColumn && !string.IsNullOrEmpty(listRow.Field<string>("MIC")))
            {
                varValue = listRow.Field<string>("MIC");
                // A MIC value containing "mm" or "MM" is treated as a disc diameter. For example,
                // "18mm" for drug "AMK" goes to the KB map or the fallback column "AMK_ND", while
                // "0.5" goes to the MIC map or "AMK_NM".
                if (varValue.Contains("mm") || varValue.Contains("MM"))
                {
                    drugColumn = lisDrugName + "_ND";
                    drugMap = config.KbDrugMap;
                }
                else
                {
                    drugColumn = lisDrugName + "_NM";
                    drugMap = config.MicDrugMap;
                }
            }
            else if (hasKbColumn && !string.IsNullOrEmpty(listRow.Field<string>("KB")))
            {
                // KB values are always treated as diameters, with the "_ND" suffix and the KB map.
                varValue = listRow.Field<string>("KB");
                drugColumn = lisDrugName + "_ND";
                drugMap = config.KbDrugMap;
            }
            else if (hasAntiResultColumn && !string.IsNullOrEmpty(listRow.Field<string>("ANTIRESULT")))
            {
                // ANTIRESULT values are handled exactly like KB values.
                varValue = listRow.Field<string>("ANTIRESULT");
                drugColumn = lisDrugName + "_ND";
                drugMap = config.KbDrugMap;
            }
            else if (hasEtestColumn && !string.IsNullOrEmpty(listRow.Field<string>("ETEST")))
            {
                // ETEST values use the "_NE" suffix and the Etest map unless they carry "mm", in
                // which case they are handled as diameters like MIC.
                varValue = listRow.Field<string>("ETEST");
                if (varValue.Contains("mm") || varValue.Contains("MM"))
                {
                    drugColumn = lisDrugName + "_ND";
                    drugMap = config.KbDrugMap;
                }
                else
                {
                    drugColumn = lisDrugName + "_NE";
                    drugMap = config.EtestDrugMap;
                }
            }
            else
            {
                // With no result value, drugMap stays null, so the method returns false and the
                // caller tallies the drug as unmatched.
                whonetColumn = "";
                varValue = null;
            }

            // A mapped drug uses the map's value as the output column name, so several LIS drug
            // names that map to the same value share one column.
            if (drugMap != null && drugMap.ContainsKey(lisDrugName))
            {
                whonetColumn = drugMap[lisDrugName];
                isDrugMatch = true;
            }
            else
            {
                whonetColumn = "";
            }
            // An empty value writes nothing and adds no column, even when the drug is mapped.
            if (!string.IsNullOrEmpty(varValue))
            {
                // An unmapped drug still gets a column under its suffixed LIS name, so its values
                // are kept beside the mapped ones.
                if (whonetColumn == "")
                {
                    whonetColumn = drugColumn;
                }
                // Columns are created on first use. Later output rows that lack this drug simply
                // leave it null.
                if (!result.Columns.Contains(whonetColumn))
                {
                    var col = new DataColumn(whonetColumn, typeof(string));
                    // The caption records the LIS drug name that first created the column.
                    col.Caption = lisDrugName;
                    result.Columns.Add(col);
                }
                if (currentRow != null)
                {
                    // If the same column is hit again within one output row, the later line
                    // overwrites the earlier value.
                    currentRow[whonetColumn] = varValue;
                }
            }
            return isDrugMatch;
        }

        /// <summary>
        /// 生成原始 Whonet 数据表
        /// </summary>
        /// <param name="rawLisData">LIS 原始数据</param>
        private static DataTable GenerateRawWhonetDataTable(DataTable rawLisData)
        {
            // These six key columns are always present; the conversion writes them for every row
            // without checking.
            DataTable result = new DataTable();
            result.Columns.Add(new DataColumn("PATIENT_ID", typeof(string)));
            result.Columns.Add(new DataColumn("FULL_NAME", typeof(string)));
            result.Columns.Add(new DataColumn("SPEC_NUM", typeof(string)));
            result.Columns.Add(new DataColumn("SPEC_DATE", typeof(string)));
            result.Columns.Add(new DataColumn("SPEC_TYPE", typeof(string)));
            result.Columns.Add(new DataColumn("ORGANISM", typeof(string)));

            var dataColumnCollection = rawLisData.Columns;
            // Each optional column is added only if the raw table has it, and in the same cases
            // the conversion copies it. AGE_UNIT is not added, because it is merged into AGE.
            if (dataColumnCollection.Contains("SEX"))
            {
                result.Columns.Add(new DataColumn("SEX", typeof(string)));
            }
            if (dataColumnCollection.Contains("AGE"))
            {
                result.Columns.Add(new DataColumn("AGE", typeof(string)));
            }
            if (dataColumnCollection.Contains("SPEC_CODE"))
            {
                result.Columns.Add(new DataColumn("SPEC_CODE", typeof(string)));
            }
            if (dataColumnCollection.Contains("WARD"))
            {
                result.Columns.Add(new DataColumn("WARD", typeof(string)));
            }
            if (dataColumnCollection.Contains("DEPARTMENT"))
            {
                result.Columns.Add(new DataColumn("DEPARTMENT", typeof(string)));
            }
            if (dataColumnCollection.Contains("ESBL"))
            {
                result.Columns.Add(new DataColumn("ESBL", typeof(string)));
            }
            if (dataColumnCollection.Contains("MRSA_SCRN"))
            {
                result.Columns.Add(new DataColumn("MRSA_SCRN", typeof(string)));
            }
            if (dataColumnCollection.Contains("BETA_LACT"))
            {
                result.Columns.Add(new DataColumn("BETA_LACT", typeof(string)));
            }
            if (dataColumnCollection.Contains("INDUC_CLI"))
            {
                result.Columns.Add(new DataColumn("INDUC_CLI", typeof(string)));
            }
            if (dataColumnCollection.Contains("CARBAPENEM"))
            {
                result.Columns.Add(new DataColumn("CARBAPENEM", typeof(string)));
            }
            if (dataColumnCollection.Contains("MCIM"))
            {
                result.Columns.Add(new DataColumn("MCIM", typeof(string)));
            }
            if (dataColumnCollection.Contains("ECIM"))
            {
                result.Columns.Add(new DataColumn("ECIM", typeof(string)));
            }
            return result;
        }

        /// <summary>
        /// 获取文件编码
        /// </summary>
        public Encoding GetFileEncodeType(string fullFileName)
        {
            // The stream is opened read-only to sniff the first bytes; the using blocks close it
            // before the file is read again with the chosen encoding.
            using (FileStream fs = new FileStream(fullFileName, FileMode.Open, FileAccess.Read))
            {
                using (BinaryReader reader = new BinaryReader(fs))
                {
                    // Only two bytes are inspected. "EF BB" is taken as UTF-8 without checking the
                    // third byte of the UTF-8 mark.
                    byte[] bom = reader.ReadBytes(2);
                    // Files of zero or one byte fall back to Encoding.Default, the platform's
                    // default encoding.
                    if (bom.Length < 2)
                    {
                        return Encoding.Default;
                    }
                    // All three recognised marks begin with a byte of 0xEF or higher, so smaller
                    // first bytes go straight to the default encoding.
                    if (bom[0] >= 0xEF)
                    {
                        if (bom[0] == 0xEF && bom[1] == 0xBB)
                        {
                            return Encoding.UTF8;
                        }
                        else if (bom[0] == 0xFE && bom[1] == 0xFF)
                        {
                            // FE FF marks big-endian UTF-16.
                            return Encoding.BigEndianUnicode;
                        }
                        else if (bom[0] == 0xFF && bom[1] == 0xFE)
                        {
                            // FF FE marks little-endian UTF-16, which Encoding.Unicode represents.
                            return Encoding.Unicode;
                        }
                        else
                        {
                            // Any other pair at or above 0xEF, such as EF 00, gets the default
                            // encoding.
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

        private IMainAppChannel _mainAppChannel;

        public void SetMainAppChannel(IMainAppChannel mainAppChannel)
        {
            _mainAppChannel = mainAppChannel;
        }

        public LisDataConvertResult ConvertRawLisDataToCamData(DataTable rawLisData, LisDataResolverConfig config)
        {
            throw new NotSupportedException();
        }
    }
}
