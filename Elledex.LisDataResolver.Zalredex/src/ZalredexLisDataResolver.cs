/*
 * Reads a pipe-separated LIS export whose first line holds Chinese column headers and turns it
 * into a WHONET-style table, with one row per isolate and one column per drug and method.
 * ReadRawLisData renames the header columns to standard field names through GetKeyFieldMapList, so
 * ConvertRawLisDataToRawWhonetData can look fields up by names such as PATIENT_ID and METHOD. The
 * conversion walks the rows in file order and starts a new output row whenever the patient,
 * specimen and organism key changes. ProcessColumn writes each drug result into a column named
 * from the config maps, or from the drug name plus a method suffix. Specimen, organism and drug
 * values with no mapping are collected and returned as dictionary tables with summary rows.
 */
using Elledex.LisDataResolver.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;

namespace Elledex.LisDataResolver.Zalredex
{
    /// <summary>
    /// Each override either describes this export format or performs one stage of reading and
    /// converting it.
    /// </summary>
    public class ZalredexLisDataResolver : BaseLisDataResolver
    {
        public override LisDataResolverInfo GetRegisterInfo()
        {
            LisDataResolverInfo resolverInfo = new LisDataResolverInfo();
            // The Id is a fixed GUID, so every call reports the same identity for this resolver.
            resolverInfo.Id = Guid.Parse("{91C8105B-5D6E-4ADC-AC64-ACD36AAAC9FA}");
            resolverInfo.Name = "示例厂商 LIS 系统数据文件解析器";
            resolverInfo.Company = "示例开发商";
            resolverInfo.Authors = "示例开发商";
            resolverInfo.Delimiter = "*";
            resolverInfo.Version = "1.2";
            resolverInfo.Comment = "示例厂商 LIS 数据文件解析器，专用于解析和转换示例厂商 LIS 系统导出的文本格式数据文件。";
            resolverInfo.DataVersions = new string[] { "9999" };
            return resolverInfo;
        }

        public override string GetSeparator(string fullFileName, Encoding encoding)
        {
            // The separator is always the pipe character. The file name and encoding are not read,
            // so any file handed to this resolver is treated as pipe-separated.
            return "|";
        }

        public override IList<string> ReadFileColumns(string fullFileName, string separator, Encoding encoding)
        {
            var lines = File.ReadLines(fullFileName, encoding);
            // An empty file yields null rather than an empty list, so callers must handle null
            // here.
            if (lines.Count() == 0)
            {
                return null;
            }
            var firstLine = lines.First();
            return ReadFileColumnByFirstLine(firstLine, separator, encoding);
        }

        public override IList<string> ReadFileColumnByFirstLine(string firstLine, string separator, Encoding encoding)
        {
            // StringSplitOptions.None keeps empty entries. For example, A||B gives three names
            // with an empty middle one, and a trailing separator adds an empty last name.
            return firstLine.Split(new string[] { separator }, StringSplitOptions.None).ToList();
        }

        public override IList<string> DecodeLisDataColumn(IList<string> lisDataColumnNames, IDictionary<string, string> columnMap)
        {
            var count = lisDataColumnNames.Count;
            // The output keeps the input order and length, with one entry per header.
            var result = new List<string>();
            for (int i = 0; i < count; i++)
            {
                // The header is upper-cased before the lookup, so columnMap keys must be
                // upper-case to match. A header with no entry comes back upper-cased rather than
                // as written.
                var colCode = lisDataColumnNames[i].ToUpper();
                if (columnMap.ContainsKey(colCode))
                {
                    result.Add(columnMap[colCode]);
                }
                else
                {
                    result.Add(colCode);
                }
            }
            return result;
        }

        public override IList<FieldMapItem> GetKeyFieldMapList()
        {
            // Links each standard field name to the exact header text used in the export.
            // ReadRawLisData uses this list to rename columns, and
            // ConvertRawLisDataToRawWhonetData then reads the standard names.
            var result = new List<FieldMapItem>() {
                new FieldMapItem() { StandardFieldName = "PATIENT_ID", LisFieldName = "病员号" },
                new FieldMapItem() { StandardFieldName = "FULL_NAME", LisFieldName = "全称" },
                new FieldMapItem() { StandardFieldName = "SEX", LisFieldName = "性别" },
                new FieldMapItem() { StandardFieldName = "AGE", LisFieldName = "年龄" },
                new FieldMapItem() { StandardFieldName = "WARD", LisFieldName = "申请科室" },
                new FieldMapItem() { StandardFieldName = "SPEC_NUM", LisFieldName = "标本序号" },
                new FieldMapItem() { StandardFieldName = "SPEC_DATE", LisFieldName = "标本日期" },
                new FieldMapItem() { StandardFieldName = "SPEC_TYPE", LisFieldName = "标本种类" },
                new FieldMapItem() { StandardFieldName = "ORGANISM", LisFieldName = "细菌名称" },
                new FieldMapItem() { StandardFieldName = "METHOD", LisFieldName = "药敏方法" },
                new FieldMapItem() { StandardFieldName = "DRUG_NAME", LisFieldName = "抗生素名称" },
                new FieldMapItem() { StandardFieldName = "MIC", LisFieldName = "药敏结果(MIC)" },
                new FieldMapItem() { StandardFieldName = "KB", LisFieldName = "药敏结果(K-B)" },
                new FieldMapItem() { StandardFieldName = "ETEST", LisFieldName = "药敏结果(ETEST)" },
                new FieldMapItem() { StandardFieldName = "DIAGNOSE", LisFieldName = "诊断" },
            };
            return result;
        }

        public override IList<StandardField> GetStantardFieldList()
        {
            // Required marks which standard fields must be present. METHOD, MIC, KB, ETEST and
            // DIAGNOSE are listed as optional.
            var result = new List<StandardField>()
            {
                new StandardField() { FieldName = "PATIENT_ID", FieldComment = "病历号", Required = true },
                new StandardField() { FieldName = "FULL_NAME", FieldComment = "姓名", Required = true },
                new StandardField() { FieldName = "SEX", FieldComment = "性别", Required = true },
                new StandardField() { FieldName = "AGE", FieldComment = "年龄", Required = true },
                new StandardField() { FieldName = "WARD", FieldComment = "科室", Required = true },
                new StandardField() { FieldName = "SPEC_NUM", FieldComment = "标本号", Required = true },
                new StandardField() { FieldName = "SPEC_DATE", FieldComment = "标本日期", Required = true },
                new StandardField() { FieldName = "SPEC_TYPE", FieldComment = "标本类型", Required = true },
                new StandardField() { FieldName = "ORGANISM", FieldComment = "细菌", Required = true },
                new StandardField() { FieldName = "METHOD", FieldComment = "药敏方法", Required = false },
                new StandardField() { FieldName = "DRUG_NAME", FieldComment = "抗生素名称", Required = true },
                new StandardField() { FieldName = "MIC", FieldComment = "药敏结果MIC", Required = false },
                new StandardField() { FieldName = "KB", FieldComment = "药敏结果KB", Required = false },
                new StandardField() { FieldName = "ETEST", FieldComment = "药敏结果ETEST", Required = false },
                new StandardField() { FieldName = "DIAGNOSE", FieldComment = "诊断", Required = false },
            };
            return result;
        }

        public override IList<LisField> GetLisFieldList()
        {
            // Raw header names as they appear in the export, each paired with its standard comment
            // and a Required flag.
            var result = new List<LisField>()
            {
                new LisField() { FieldName = "病员号", FieldComment = "病历号", Required = true },
                new LisField() { FieldName = "全称", FieldComment = "姓名", Required = true },
                new LisField() { FieldName = "性别", FieldComment = "性别", Required = true },
                new LisField() { FieldName = "年龄", FieldComment = "年龄", Required = true },
                new LisField() { FieldName = "申请科室", FieldComment = "科室", Required = true },
                new LisField() { FieldName = "标本序号", FieldComment = "标本号", Required = true },
                new LisField() { FieldName = "标本日期", FieldComment = "标本日期", Required = true },
                new LisField() { FieldName = "标本种类", FieldComment = "标本类型", Required = true },
                new LisField() { FieldName = "细菌名称", FieldComment = "细菌", Required = true },
                new LisField() { FieldName = "药敏方法", FieldComment = "药敏方法", Required = true },
                new LisField() { FieldName = "抗生素名称", FieldComment = "抗生素名称", Required = true },
                new LisField() { FieldName = "药敏结果(MIC)", FieldComment = "药敏结果MIC", Required = false },
                new LisField() { FieldName = "药敏结果(K-B)", FieldComment = "药敏结果KB", Required = false },
                new LisField() { FieldName = "药敏结果(ETEST)", FieldComment = "药敏结果ETEST", Required = false },
                new LisField() { FieldName = "诊断", FieldComment = "诊断", Required = false },
            };
            return result;
        }

        public override DataTable ReadRawLisData(string fullFileName, string separator, Encoding encoding)
        {
            // The list is fetched once and reused for every header cell when naming columns.
            var standardFieldList = GetKeyFieldMapList();
            var result = new DataTable();
            // 读取 LIS 数据文件
            using (FileStream fileStream = new FileStream(fullFileName, FileMode.Open, FileAccess.Read, FileShare.None))
            {
                // The FileShare.None stream above refuses to share the file while it is being
                // read. Opening fails if another handle already holds the file in a conflicting
                // way.
                using (StreamReader streamReader = new StreamReader(fileStream, encoding))
                {
                    var line = "";
                    var rowIndex = 0;
                    while ((line = streamReader.ReadLine()) != null)
                    {
                        // Only the first physical line is treated as the header, so the header
                        // must be on line one.
                        if (rowIndex == 0)
                        {
                            var columnNames = ReadFileColumnByFirstLine(line, separator, encoding);
                            foreach (var columnName in columnNames)
                            {
                                // The header is upper-cased and then matched exactly against
                                // LisFieldName. For example, 药敏结果(MIC) matches and the column
                                // becomes MIC, while an unmatched header such as abc becomes the
                                // column ABC.
                                var upperCaseColName = columnName.ToUpper();
                                var standardField = standardFieldList.FirstOrDefault(w => w.LisFieldName == upperCaseColName);
                                var dc = new DataColumn(standardField != null ? standardField.StandardFieldName : upperCaseColName, typeof(string));
                                // Caption keeps the header as written, so the original text
                                // survives the rename.
                                dc.Caption = columnName;
                                // If two headers resolve to the same name, Add throws
                                // DuplicateNameException, because DataTable column names must be
                                // unique.
                                result.Columns.Add(dc);
                            }
                        }
                        else if (!string.IsNullOrWhiteSpace(line))
                        {
                            // Each data line fills columns by position. A line with more fields
                            // than the header makes DataTable throw, while missing trailing fields
                            // stay null. Blank lines are skipped.
                            result.Rows.Add(line.Split(new string[] { separator }, StringSplitOptions.None));
                        }
                        // rowIndex also counts blank lines, so it only serves to tell the header
                        // line apart from the lines after it.
                        rowIndex++;
                    }
                    streamReader.Close();
                }
            }
            
            // AcceptChanges marks every loaded row as Unchanged, so any later change tracking
            // starts from the file contents.
            result.AcceptChanges();

            return result;
        }

        public override LisDataConvertResult ConvertRawLisDataToRawWhonetData(DataTable rawLisData, LisDataResolverConfig config)
        {
            // These dictionaries count raw values that had no mapping in config. Only the distinct
            // keys reach the output tables; the counts themselves are not emitted.
            var drugStat = new Dictionary<string, int>();
            var specStat = new Dictionary<string, int>();
            var orgStat = new Dictionary<string, int>();
            var result = new LisDataConvertResult() { LisFileName = config.FileName };

            // SEX, AGE, WARD, METHOD, MIC and KB must exist as columns, or conversion stops with
            // an exception naming the missing header.
            var enableSex = rawLisData.Columns.Contains("SEX");
            if (!enableSex)
            {
                throw new Exception("缺少“性别”字段！");
            }
            var enableAge = rawLisData.Columns.Contains("AGE");
            if (!enableAge)
            {
                throw new Exception("缺少“年龄”字段！");
            }
            var enableWard = rawLisData.Columns.Contains("WARD");
            if (!enableWard)
            {
                throw new Exception("缺少“申请科室”字段！");
            }
            // 确保 LisDataTable 至少包括 Method、MIC、KB 这三个必须的字段值
            var methodColExist = rawLisData.Columns.Contains("METHOD");
            if (!methodColExist)
            {
                throw new Exception("缺少“药敏方法”字段！");
            }
            var micColExist = rawLisData.Columns.Contains("MIC");
            if (!micColExist)
            {
                throw new Exception("缺少“药敏结果(MIC)”字段！");
            }
            var kbColExist = rawLisData.Columns.Contains("KB");
            if (!kbColExist)
            {
                throw new Exception("缺少“药敏结果(KB)”字段！");
            }
            // ETEST is optional. Its presence only switches on E-test handling in ProcessColumn.
            var etestColExist = rawLisData.Columns.Contains("ETEST");

            // The assignments below need this table to already contain the columns PATIENT_ID,
            // FULL_NAME, SPEC_NUM, SPEC_DATE, SPEC_TYPE, ORGANISM, SEX, AGE and WARD. Drug columns
            // are added later by ProcessColumn.
            var whonetDataTable = this.GenerateRawWhonetDataTable(rawLisData);
            // The formatted key always contains five underscores, so it never equals this empty
            // starting value. As a result, the first input row always opens a new output row.
            var currentKeyString = "";
            DataRow currentRow = null;
            for (var i = 0; i < rawLisData.Rows.Count; i++)
            {
                var listRow = rawLisData.Rows[i];
                // Rows are grouped only while they are consecutive. For example, rows keyed
                // P1_N1_S1_T1_D1_O1 for drugs AMK then GEN fill one output row. If a different
                // isolate comes between them, the later P1 row opens a second output row. Input
                // sorted by these six fields therefore gives one row per isolate. DBNull cells
                // format as empty key parts.
                var keyString = string.Format("{0}_{1}_{2}_{3}_{4}_{5}",
                    listRow["PATIENT_ID"],
                    listRow["FULL_NAME"],
                    listRow["SPEC_NUM"],
                    listRow["SPEC_TYPE"],
                    listRow["SPEC_DATE"],
                    listRow["ORGANISM"]);
                if (keyString != currentKeyString)
                {
                    currentRow = whonetDataTable.NewRow();
                    // Field<string> returns null for a DBNull cell, so missing values stay null in
                    // the output row.
                    currentRow["PATIENT_ID"] = listRow.Field<string>("PATIENT_ID");
                    currentRow["FULL_NAME"] = listRow.Field<string>("FULL_NAME");
                    currentRow["SPEC_NUM"] = listRow.Field<string>("SPEC_NUM");
                    currentRow["SPEC_DATE"] = listRow.Field<string>("SPEC_DATE");
                    var rawSpecType = listRow.Field<string>("SPEC_TYPE");
                    if (!String.IsNullOrEmpty(rawSpecType))
                    {
                        // A mapped specimen type is written in its mapped form. An unmapped one is
                        // written as it stands and counted in specStat. A null or empty type
                        // leaves the cell unset and is not counted.
                        if (config.SpecimanMap.ContainsKey(rawSpecType))
                        {
                            currentRow["SPEC_TYPE"] = config.SpecimanMap[rawSpecType];
                        }
                        else
                        {
                            if (specStat.ContainsKey(rawSpecType))
                            {
                                specStat[rawSpecType]++;
                            }
                            else
                            {
                                specStat[rawSpecType] = 1;
                            }
                            currentRow["SPEC_TYPE"] = rawSpecType;
                        }
                    }
                    var rawOrganism = listRow.Field<string>("ORGANISM");
                    if (!String.IsNullOrEmpty(rawOrganism))
                    {
                        // Organisms follow the same rule as specimen types: the mapped value is
                        // written when the map has one, otherwise the raw name is written and
                        // counted in orgStat.
                        if (config.OrganismMap.ContainsKey(rawOrganism))
                        {
                            currentRow["ORGANISM"] = config.OrganismMap[rawOrganism];
                        }
                        else
                        {
                            if (orgStat.ContainsKey(rawOrganism))
                            {
                                orgStat[rawOrganism]++;
                            }
                            else
                            {
                                orgStat[rawOrganism] = 1;
                            }
                            currentRow["ORGANISM"] = rawOrganism;
                        }
                    }
                    if (enableSex)
                    {
                        currentRow["SEX"] = listRow.Field<string>("SEX");
                    }
                    if (enableAge)
                    {
                        currentRow["AGE"] = listRow.Field<string>("AGE");
                    }
                    if (enableWard)
                    {
                        currentRow["WARD"] = listRow.Field<string>("WARD");
                    }
                    // The key changes only when a new row starts, so following rows with the same
                    // key keep writing into currentRow.
                    currentKeyString = keyString;
                    whonetDataTable.Rows.Add(currentRow);
                }
                // Called for every input row, including the one that just opened the output row,
                // so each input row contributes at most one drug result to currentRow.
                var isMappedDrug = ProcessColumn(config, etestColExist, whonetDataTable, currentRow, listRow, result);
                if (!isMappedDrug)
                {
                    // Unmapped drugs are counted by raw name even when their result cell is empty
                    // or their method is not recognised.
                    var rawDrugName = listRow.Field<string>("DRUG_NAME");
                    if (drugStat.ContainsKey(rawDrugName))
                    {
                        drugStat[rawDrugName]++;
                    }
                    else
                    {
                        drugStat[rawDrugName] = 1;
                    }
                }
            }

            result.WhonetDataTable = whonetDataTable;

            // 生成药物日志
            var resultDrugDictDataTable = LisDataConvertResult.GetDictMapItemInstance();
            // Each distinct unmapped drug becomes one row holding the raw name and an empty second
            // value. The table is stored even when it is empty, but a summary row is added only
            // when it has rows.
            if (drugStat.Count > 0)
            {
                foreach (var key in drugStat)
                {
                    resultDrugDictDataTable.Rows.Add(new object[] { key.Key, "" });
                }
            }
            result.DictMaps["抗生素字典"] = resultDrugDictDataTable;
            if (resultDrugDictDataTable.Rows.Count > 0)
            {
                result.SummaryDataTable.Rows.Add(new object[] { "Drug", "抗生素字典", resultDrugDictDataTable.Rows.Count });
            }

            // 生成细菌日志
            var resultOrganismDictDataTable = LisDataConvertResult.GetDictMapItemInstance();
            // Organisms use the same pattern, listing each distinct unmapped raw organism name
            // once.
            if (orgStat.Count > 0)
            {
                foreach (var key in orgStat)
                {
                    resultOrganismDictDataTable.Rows.Add(new object[] { key.Key, "" });
                }
            }
            result.DictMaps["细菌字典"] = resultOrganismDictDataTable;
            if (resultOrganismDictDataTable.Rows.Count > 0)
            {
                result.SummaryDataTable.Rows.Add(new object[] { "Organism", "细菌字典", resultOrganismDictDataTable.Rows.Count });
            }


            // 生成标本日志
            var resultSpecDictDataTable = LisDataConvertResult.GetDictMapItemInstance();
            // Specimen types use the same pattern, listing each distinct unmapped raw type once.
            if (specStat.Count > 0)
            {
                foreach (var key in specStat)
                {
                    resultSpecDictDataTable.Rows.Add(new object[] { key.Key, "" });
                }

            }
            result.DictMaps["标本字典"] = resultSpecDictDataTable;
            if (resultSpecDictDataTable.Rows.Count > 0)
            {
                result.SummaryDataTable.Rows.Add(new object[] { "Specimen", "标本字典", resultSpecDictDataTable.Rows.Count });
            }
            return result;
        }

        /// <summary>
        /// 处理药敏结果列
        /// </summary>
        /// <param name="result"></param>
        /// <param name="currentRow"></param>
        /// <param name="listRow"></param>
        /// <returns>返回该条药敏结果对应的药品是否是已映射药品。</returns>
        private static bool ProcessColumn(LisDataResolverConfig config, bool hasEtestColumn, DataTable result, DataRow currentRow, DataRow listRow, LisDataConvertResult convertResult)
        {
            // METHOD and the selected result cell are used with Equals and Contains directly. They
            // must therefore be non-null for any row that reaches those calls.
            var rawDrugMethod = listRow.Field<string>("METHOD");
            var rawDrugName = listRow.Field<string>("DRUG_NAME");
            var drugName = rawDrugName;
            var colName = "";
            var value = "";
            var isMappedDrug = false;
            IDictionary<string, string> columnMap = null;
            // The method comparison ignores case, so mic, MIC and Mic all take this branch.
            if (rawDrugMethod.Equals("MIC", StringComparison.CurrentCultureIgnoreCase))
            {
                value = listRow.Field<string>("MIC");
                // A MIC result containing mm or MM is treated as a zone diameter. For example,
                // 18mm gives the suffix _ND and the KB map, while 0.5 gives _NM and the MIC map.
                // Mixed case such as Mm is not detected.
                var forMappedValue = value.Contains("mm") || value.Contains("MM");
                if (forMappedValue)
                {
                    // MIC/TM：MIC 的结果为 mm 形式相对应 WHONET 的数据是 KB
                    drugName += "_ND";
                    columnMap = config.KbDrugMap;
                }
                else
                {
                    // MIC/TM：MIC 的结果为 numeric 形式相对应 WHONET 的数据是 NM
                    drugName += "_NM";
                    columnMap = config.MicDrugMap;
                }
            }
            else if (
                rawDrugMethod.Equals("KB", StringComparison.CurrentCultureIgnoreCase)
                || rawDrugMethod.Equals("K-B", StringComparison.CurrentCultureIgnoreCase)
                || rawDrugMethod.Equals("DISK", StringComparison.CurrentCultureIgnoreCase)
                )
            {
                // KB, K-B and DISK all read the KB result cell and use the _ND suffix with the KB
                // map.
                value = listRow.Field<string>("KB");
                drugName += "_ND";
                columnMap = config.KbDrugMap;
            }
            else if (hasEtestColumn)
            {
                // E-test rows are handled only when the ETEST column exists. Without that column,
                // or for any other method name, columnMap stays null and value stays empty, so the
                // row writes nothing.
                if (
                    rawDrugMethod.Equals("ETEST", StringComparison.CurrentCultureIgnoreCase)
                    || rawDrugMethod.Equals("E-TEST", StringComparison.CurrentCultureIgnoreCase)
                    )
                {
                    value = listRow.Field<string>("ETEST");
                    // E-test results follow the same mm test as MIC. A millimetre value goes to
                    // the KB map with _ND, and anything else goes to the E-test map with _NE.
                    var forMappedValue = value.Contains("mm") || value.Contains("MM");
                    if (forMappedValue)
                    {
                        // Ett：Ett 的结果为 mm 形式相对应 WHONET 的数据是 KB
                        drugName += "_ND";
                        columnMap = config.KbDrugMap;
                    }
                    else
                    {
                        // Ett：Ett 的结果为 numeric 形式相对应 WHONET 的数据是 NE
                        drugName += "_NE";
                        columnMap = config.EtestDrugMap;
                    }
                }
            }
            string mappedCol;
            // The map is keyed by the raw drug name, not the suffixed one. A hit supplies the
            // target column and marks the drug as mapped.
            if (columnMap != null && columnMap.TryGetValue(rawDrugName, out mappedCol))
            {
                colName = mappedCol;
                isMappedDrug = true;
            }
            else
            {
                colName = "";
            }

            // An empty result writes nothing and adds no column, but the mapped flag is still
            // returned to the caller.
            if (!String.IsNullOrEmpty(value))
            {
                if (colName == "")
                {
                    // Unmapped drugs fall back to the raw name plus its suffix, such as AMK_NM.
                    // This means the same unmapped drug tested by MIC and by disk lands in two
                    // separate columns.
                    colName = drugName;
                }
                // Columns are created on first use, so the output schema grows with the drugs
                // seen. Rows added before a column existed hold DBNull in it.
                if (!result.Columns.Contains(colName))
                {
                    var dc = new DataColumn(colName, typeof(string))
                    {
                        Caption = rawDrugName, // 原始抗生素列名
                    };
                    result.Columns.Add(dc);
                }
                // The conversion loop assigns currentRow before each call, so the result lands in
                // the row for the current isolate.
                if (currentRow != null)
                {
                    currentRow[colName] = value;
                }
            }
            return isMappedDrug;
        }


        public override LisDataConvertResult ConvertRawLisDataToCamData(DataTable rawLisData, LisDataResolverConfig config)
        {
            // This resolver offers only the WHONET conversion. Calling this method always throws
            // NotSupportedException.
            throw new NotSupportedException();
        }
    }
}
