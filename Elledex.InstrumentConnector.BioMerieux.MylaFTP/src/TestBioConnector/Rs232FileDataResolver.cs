/*
 * Turns an instrument export file into a MylaComDataModel wrapped in a resolve result.
 * BioMylaDataResolver checks that the named file exists and has a non-empty first line, then uses
 * that line to send XML files to XmlFileDataResolver and every other file to
 * Rs232FileDataResolver. Rs232FileDataResolver reads the whole file, records its size, name and
 * SHA-1 hash, splits the text on '|' into key/value items, and walks them with one index passed
 * from reader to reader: header, then specimen, then test, with each result group read by a nested
 * call. Each section reader fills fields of the same data model and returns the index where the
 * next reader must start.
 */
using System;
using System.IO;
using Elledex.InstrumentConnector.BioMerieux.MylaFTP.Models;
using System.Collections.Generic;
using TestBioConnector;


namespace TestBioConnector {
    /// <summary>
    /// Holds the '|' separator and the two-letter keys the section readers match against; every key
    /// is compared with the first two characters of a '|'-delimited segment, so a new key must also
    /// be exactly two characters long.
    /// </summary>
    public class Rs232DataFlags {
        public const char SEPARATOR = '|'; // 单位分割符号

        // 功能区段标记
        public const string SECTION_HEADER  = "header"; // 文件头区段
        public const string SECTION_SPECIMEN  = "specimen"; // 标本信息区段
        public const string SECTION_TEST  = "test";  // 检测信息区段
        public const string SECTION_CARD  = "card";  // 卡片信息区段
        public const string SECTION_RESULT  = "result"; // 测试结果区段

        // 参数标记码
        public const string  CODE_MESSAGE_TYPE = "mt";    // 消息类型(不在后续列表中)
        public const string  CODE_INSTRUMENT_CODE = "ii"; // 仪器系统代码
        public const string  CODE_INSTRUMENT_SERIAL_NUMBER = "is"; // 仪器序列号
        public const string  CODE_TEST_GROUP_CODE = "it"; // 检测组代码(含组内区分系统代码)
        public const string  CODE_PATIENT_ID = "pi";      // 病人 ID (在临床中可能使用的 ID，与微生物唯一的 Lab ID 相对)
        public const string  CODE_PATIENT_ALTERNATE_ID = "pv"; // 病人备用 ID, 如现住院号
        public const string  CODE_PATIENT_NAME = "pn";    // 病人姓名
        public const string  CODE_PATIENT_LOCATION_CODE = "pl"; // 病人病房ID
        public const string  CODE_PATIENT_LOCATION_NAME = "p2";   // 病人病房名称
        public const string  CODE_PATIENT_PHYSICIAN_CODE = "pp";  // 病人主治医生 ID
        public const string  CODE_PATIENT_PHYSICIAN_NAME = "p5";  // 病人主治医生名称
        public const string  CODE_PATIENT_COMMENT_CODE = "pc";    // 病人注释代码(含组内区分系统代码)
        public const string  CODE_PATIENT_COMMENT_TEXT = "pt";    // 病人注释文本 (在报告注释中填入的其它信息)
        public const string  CODE_PATIENT_WILD_1= "w1";           // 通用字段 1,用来携带病人性别(在报告中填入的其它信息)

        //标本信息区段
        public const string  SEPARATOR_SPECIMEN = "si";   // 标本分割码
        public const string  CODE_SPECIMEN_SYSTEM_CODE = "s0";    // 标本系统代码
        public const string  CODE_SPECIMEN_SOURCE_CODE = "ss";    // 标本标准代码(含组内区分系统代码)
        public const string  CODE_SPECIMEN_COMMENT_NAME = "s5";   // 标本名称
        public const string  CODE_SPECIMEN_COLLECTION_DATE = "s1"; // 标本采集日期
        public const string  CODE_SPECIMEN_COLLECTION_TIME = "s2"; // 标本采集时间
        public const string  CODE_SPECIMEN_RECEIPT_DATE = "s3";   // 标本接收日期
        public const string  CODE_SPECIMEN_RECEIPT_TIME = "s4";   // 标本接收时间
        public const string  CODE_SPECIMEN_COMMENT_CODE = "sc";   // 标本注释代码(含组内区分代码)
        public const string  CODE_SPECIMEN_COMMENT_TEXT = "sn";   // 标本注释文本

        // 检测信息区段
        public const string  CODE_LAB_ID = "ci";          // Lab ID (微生物唯一的 ID 使用与病人相同的 ID)
        public const string  CODE_LAB_ID_SYSTEM_CODE = "c0";       // LabID 系统代码
        public const string  CODE_CULTURE_TYPE_CODE = "ct";   // 分离株类型标准代码(含组内区分代码)
        public const string  CODE_CULTURE_TYPE_NAME = "cn";   // 分离株类型名称

        /// <summary>
        /// Opens the test section: ReadSectionTest returns at once unless this key is at its start
        /// index, and both earlier readers stop on it.
        /// </summary>
        public const string  SEPARATOR_TEST = "ta";          // 测试分割码
        public const string  CODE_TEST_TYPE_CODE = "rt";        // 测试类型代码(含组内区分系统代码)
        public const string  CODE_ISOLATE_SYSTEM_CODE = "rr";   // 分离株系统代码(一个分离株可以有多个测试,可以用分离株代码来追踪关联测试)
        public const string  CODE_TEST_STATUS_CODE = "t4";      // 检测状态代码(含组内区分系统代码)
        public const string  CODE_TEST_STATUS_NAME = "t5";      // 检测状态名称
        public const string  CODE_ISOLATE_INITIAL_READING_DATE = "r1"; //分离株初次阅读日期
        public const string  CODE_ISOLATE_INITIAL_READING_TIME = "r2"; //分离株初次阅读时间
        public const string  CODE_ISOLATE_FINAL_CALL_DATE = "r3";   // 分离株终次阅读日期
        public const string  CODE_ISOLATE_FINAL_CALL_TIME = "r4";   // 分离株终次阅读时间

        // 卡片信息
        public const string  SEPARATOR_CARD = "ts";  // 卡片分割码
        public const string  CODE_CARD_TYPE_CODE = "tu";      // 卡片类型代码或名称
        public const string  CODE_CARD_BARCODE = "tp";        // 卡片条码
        public const string  CODE_CARD_LOT_NUMBER = "tg";     // 卡片批号(含组内区分系统代码)
        public const string  CODE_CARD_EXPIRATION_DATE = "te";  //卡片有效日期
        public const string  CODE_CARD_INITIAL_READING_DATE = "th"; //卡片初次阅读日期
        public const string  CODE_CARD_INITIAL_READING_TIME = "tk"; //卡片初次阅读时间
        public const string  CODE_CARD_FINAL_CALL_DATE = "td";  // 卡片终次阅读日期
        public const string  CODE_CARD_FINAL_CALL_TIME = "tm";  // 卡片终次阅读时间
        public const string  CODE_CARD_SETUP_TECH_CODE = "tq";  // 卡片准备技师ID(含组内区分系统代码)
        public const string  CODE_CARD_SETUP_TECH_NAME = "tr";        // 卡片准备技师名称

        // 测试结果

        public const string  CODE_ISOLATE_NUMBER = "t1";    // 分离株号
        public const string  CODE_FINAL_ORGANISM_CODE = "o1";   // 最终结果菌株代码(含组内区分系统代码)
        public const string  CODE_FINAL_ORGANISM_NAME = "o2";   // 最终结果菌株名称
        public const string  CODE_FINAL_BIONUMBER = "o3";       // 最终结果菌株生化号
        public const string  CODE_ORGANISM_QUANTITY_CODE = "o4";    // 菌落数范围代码(含组内区分系统代码)
        public const string  CODE_ORGANISM_QUANTITY_NAME = "o5";    // 菌落数名称
        public const string  CODE_MCFARLAND = "mc";                 // MCFARLAND 值 (ID 测试的MCFARLAND 值)
        public const string  CODE_MCFARLAND_RANGE_MIN = "mn";       // MCFARLAND 范围最低
        public const string  CODE_MCFARLAND_RANGE_MAX = "mx";       // MCFARLAND 范围最高
        public const string  CODE_PERCENT_PROBABILITY = "o9";       // 可能性百分比
        public const string  CODE_ID_CONFIDENCE_NAME = "oc";        // ID 可信度名称
        public const string  CODE_AES_CONFIDENCE_NAME = "ac";       // AES 可信度名称 AdvanceExpertSystem 不确定性名称
        public const string  CODE_ANTIBIOTIC_FAMILY_NAME = "af";    // 抗组名称
        public const string  CODE_PHENOTYPE_NAMES = "ap";           // 耐药表型名称列表(这个记录为可重复值,需要逐行阅读，后续是两个部分,一部分是文字描述,另一部分是规则编号)


        // 结果区段
        public const string  SEPARATOR_RESULT = "ra";   // 结果分割码
        public const string  INDICATOR_SUPPRESSED_ANTIBIOTIC = "ar"; // 抑制抗生素标记
        public const string  INDICATOR_DEDUCED_ANTIBIOTIC = "ad";     // 推导抗生素标记
        public const string  CODE_ANTIBIOTIC_CODE = "a1";             // 抗生素代码(和系统关联)
        public const string  CODE_ANTIBIOTIC_NAME = "a2";             // 抗生素名称
        public const string  INDICATOR_SUPPRESSED_MIC = "at";         // 抑制 MIC 值标记
        public const string  CODE_RESULT_MIC = "a3";          // 测试结果 MIC 值
        public const string  CODE_FINAL_INTERPRETATION = "a4";      // 临床解释
        /// <summary>
        /// Ends the result loop and the test loop; the header and specimen loops also stop on it.
        /// </summary>
        public const string  SEPARATOR_RESULT_END = "zz";           // 一个结果行结束符

        // 抗生素结果备注(可能多行)
        public const string  CODE_USER_COMMENT_CODE = "nc";   // 用户备注代码(组内区分,不是系统代码)
        public const string  CODE_USER_COMMENT = "nd";        // 用户备注
        public const string  INDICATOR_DISABLED_WITH_COMMENT_ANTIBIOTIC = "ae";      // 注释禁止抗生素标志/TEXT PEG 抗生素
        public const string  CODE_NOT_EXPERTISED_INTERPRETATION = "an";             // 文本 PEG 临床解释

    }
}

namespace Elledex.InstrumentConnector {
    /// <summary>
    /// Entry point that picks a parser from the file's first line; the data item is used only
    /// through its ToString() value, taken as a file path.
    /// </summary>
    public class BioMylaDataResolver : IInstrumentDataResolver {
        /// <summary>
        /// Returns an error result with a code and message for an empty path, a missing file or an
        /// empty first line; otherwise the result comes entirely from the chosen parser.
        /// </summary>
        public Elledex.InstrumentConnector.Models.InstrumentConnectorDataResolveResult Resolve(object instrumentDataItem) {
            string fileName = instrumentDataItem.ToString();
            if (string.IsNullOrEmpty(fileName)) return new Elledex.InstrumentConnector.Models.InstrumentConnectorDataResolveResult() {
                Result = (int)Elledex.InstrumentConnector.Models.DataResolveResult.E_DATA_ITEM_IS_NULL,
                Message = "数据为空！"
            };
            if (!File.Exists(fileName)) return new Elledex.InstrumentConnector.Models.InstrumentConnectorDataResolveResult() {
                Result = (int)Elledex.InstrumentConnector.Models.DataResolveResult.E_DATA_FILE_IS_NOT_EXISTS,
                Message = "数据文件不存在！"
            };

            // 用字符串输入流读取一行，后续根据得到的内容来判定并解析不同文件格式
            string strLine = "";
            // Only the first line is read here; the chosen parser opens the file again by name, so
            // this reader is closed before that happens.
            using(StreamReader sr = File.OpenText(fileName)) {
                strLine = sr.ReadLine();
                sr.Close();
            }
            // A file whose first line is blank is rejected even if later lines hold data.
            if (string.IsNullOrEmpty(strLine)) return new Elledex.InstrumentConnector.Models.InstrumentConnectorDataResolveResult() {
                Result = (int)Elledex.InstrumentConnector.Models.DataResolveResult.E_FILE_DATA_IS_NULL,
                Message = "数据文件中没有数据！"
            };

            // The check is a plain prefix match on the first line, so a file starting with
            // whitespace or a byte-order mark before "<?xml" goes to the RS232 parser.
            if (strLine.StartsWith("<?xml")) {
                XmlFileDataResolver xmlResolver = new XmlFileDataResolver();
                return xmlResolver.Resolve(fileName);
            } else {
                Rs232FileDataResolver rs232Resolver = new Rs232FileDataResolver();
                return rs232Resolver.Resolve(fileName);
            }
        }
    }

    /// <summary>
    /// Parses the '|'-delimited text format into one MylaComDataModel; each call creates its own
    /// model, so an instance holds no state between calls.
    /// </summary>
    public class Rs232FileDataResolver {
        /// <summary>
        /// Always reports SUCCESS once the file is read and walked; absent sections just leave
        /// model fields unset rather than producing an error.
        /// </summary>
        public Elledex.InstrumentConnector.Models.InstrumentConnectorDataResolveResult Resolve(string fileName) {
            string strFileData = null;
            Elledex.InstrumentConnector.Models.DataFileInfoModel dataFileInfo = null;
            // Both the text and the file details come from the same open stream, so the hash and
            // size describe exactly the bytes that were parsed.
            using(FileStream fs = File.OpenRead(fileName)) {
                using(StreamReader sr = new StreamReader(fs)) {
                    strFileData = sr.ReadToEnd();
                    // Must run after ReadToEnd: the helper rewinds the stream itself, because the
                    // reader has already moved it to the end.
                    dataFileInfo = GetFileInfoFromFileStream(fileName, fs);
                }
                fs.Close();
            }

            List<Elledex.InstrumentConnector.Models.InstrumentDataItem> items = new List<Elledex.InstrumentConnector.Models.InstrumentDataItem>();
            // Splitting on '|' alone means line breaks and other characters between fields stay
            // inside the segment they fall in, as part of its key or value.
            string[] sectionPliceString = strFileData.Split(Rs232DataFlags.SEPARATOR);
            for (int i = 0; i < sectionPliceString.Length; i++) {
                // Empty segments, such as the one produced by a leading or doubled '|', are
                // skipped and never become items.
                if (string.IsNullOrEmpty(sectionPliceString[i])) continue;

                // 解析出单项的键与值
                string key = sectionPliceString[i].Length < 2 ? sectionPliceString[i] : sectionPliceString[i].Substring(0, 2);
                string value = null;
                if (sectionPliceString[i].Length > 2) {
                    value = sectionPliceString[i].Substring(2);
                }
                Elledex.InstrumentConnector.Models.InstrumentDataItem item = new Elledex.InstrumentConnector.Models.InstrumentDataItem() {
                    Key = key,
                     Value = value
                };
                items.Add(item);
            }

            // A fresh random GUID in 32-digit form without hyphens identifies each parsed file, so
            // parsing the same file twice gives two different Uids.
            MylaComDataModel data = new MylaComDataModel() {
                 Uid = Guid.NewGuid().ToString("N"),
                 InstrumentProviderId = "Biomerieux", // 厂商ID
                InstrumentProviderName = "生物梅里埃" // 厂商名称
            };

            // The readers share one cursor: each starts where the previous one stopped and returns
            // the index of the key that stopped it, or items.Count when it ran to the end.
            int currentPos = 0;
            currentPos = ReadSectionHeader(data, items);
            // When the specimen section is absent, ReadSectionSpecimen returns the cursor
            // unchanged and ReadSectionTest checks the same item for "ta".
            if (currentPos < items.Count) {
                currentPos = 
                    ReadSectionSpecimen(data, items, currentPos);
            }
            if (currentPos < items.Count) {
                currentPos = 
                    ReadSectionTest(data, items, currentPos);
            }

            return new Elledex.InstrumentConnector.Models.InstrumentConnectorDataResolveResult() {
                DataFileInfo = dataFileInfo,
                Result = (int)Elledex.InstrumentConnector.Models.DataResolveResult.SUCCESS,
                Message = "解析成功！",
                Data = data
            };
        }

        /// <summary>
        /// Builds the file record from the open stream; it is marked as COM format and WAITING with
        /// no process time, so later processing can pick it up.
        /// </summary>
        private Elledex.InstrumentConnector.Models.DataFileInfoModel GetFileInfoFromFileStream(string fileName, FileStream fs) {
            // Rewinds to the start so the SHA-1 below covers the whole file rather than nothing
            // after the earlier full read.
            fs.Seek(0, System.IO.SeekOrigin.Begin);
            return new Elledex.InstrumentConnector.Models.DataFileInfoModel() {
                 FileSize = fs.Length,
                 FileName = Path.GetFileName(fileName),
                 FilePath = Path.GetDirectoryName(fileName) + @"\",
                 FileHashCode = GetFileHashCode(fs),
                 FileReceiveTime = DateTime.Now,
                 FileFormat = "COM",
                 ProcessState = (int)Elledex.InstrumentConnector.Models.BusinessInfoProcessState.WAITING,
                 ProcessTime = null,
            };
        }

        /// <summary>
        /// Hashes from the stream's current position to its end and returns 40 uppercase hex
        /// digits, because BitConverter writes pairs like "AB-CD" and the hyphens are removed.
        /// </summary>
        private string GetFileHashCode(FileStream fs) {
            var sha1 = System.Security.Cryptography.SHA1.Create();
            var hash = sha1.ComputeHash(fs);
            return BitConverter.ToString(hash).Replace("-", "");
        }

        /// <summary>
        /// Reads from index 0 up to the first section separator; only instrument type and serial
        /// number, patient id and name, and location code and text are kept, and all other header
        /// keys are skipped.
        /// </summary>
        private int ReadSectionHeader(MylaComDataModel data, List<Elledex.InstrumentConnector.Models.InstrumentDataItem> items) {
            int i = 0;
            for (; i < items.Count; i++) {
                Elledex.InstrumentConnector.Models.InstrumentDataItem item = items[i];

                // Any of the five separators ends the header, so the returned index points at that
                // separator for the next reader to check.
                if (Rs232DataFlags.SEPARATOR_SPECIMEN == item.Key ||
                    Rs232DataFlags.SEPARATOR_TEST == item.Key ||
                    Rs232DataFlags.SEPARATOR_CARD == item.Key ||
                    Rs232DataFlags.SEPARATOR_RESULT == item.Key ||
                    Rs232DataFlags.SEPARATOR_RESULT_END == item.Key
                ) break;

                switch (item.Key) {
                    case Rs232DataFlags.CODE_MESSAGE_TYPE:
                        break;
                    case Rs232DataFlags.CODE_INSTRUMENT_CODE:
                        data.InstrumentType = item.Value;
                        break;
                    case Rs232DataFlags.CODE_INSTRUMENT_SERIAL_NUMBER:
                        data.InstrumentSerialNumber = item.Value;
                        break;
                    case Rs232DataFlags.CODE_TEST_GROUP_CODE:
                        break;
                    case Rs232DataFlags.CODE_PATIENT_ID:
                        data.PatientId = item.Value;
                        break;
                    case Rs232DataFlags.CODE_PATIENT_NAME:
                        data.PatientName = item.Value;
                        break;
                    case Rs232DataFlags.CODE_PATIENT_LOCATION_CODE:
                        data.LocationCode = item.Value;
                        break;
                    case Rs232DataFlags.CODE_PATIENT_LOCATION_NAME:
                        data.LocationText = item.Value;
                        break;
                    case Rs232DataFlags.CODE_PATIENT_PHYSICIAN_CODE:
                        break;
                    case Rs232DataFlags.CODE_PATIENT_PHYSICIAN_NAME:
                        break;
                    case Rs232DataFlags.CODE_PATIENT_COMMENT_CODE:
                        break;
                    case Rs232DataFlags.CODE_PATIENT_COMMENT_TEXT:
                        break;
                    case Rs232DataFlags.CODE_PATIENT_WILD_1:
                        break;
                    default:
                        break;
                }
            }
            // Equals items.Count when no separator was found, which makes Resolve skip both later
            // readers.
            return i;
        }

        /// <summary>
        /// Fills specimen, lab id and culture fields from "si" up to the next "ta", "ts", "ra" or
        /// "zz" key; if the file has "ts" before "ta", the test reader then finds no "ta" at its
        /// start and reads nothing.
        /// </summary>
        private int ReadSectionSpecimen(MylaComDataModel data, List<Elledex.InstrumentConnector.Models.InstrumentDataItem> items, int currentPos) {
            // A missing "si" at the start index means no specimen section, so the index comes back
            // unchanged.
            if (currentPos >= items.Count || items[currentPos].Key != Rs232DataFlags.SEPARATOR_SPECIMEN) return currentPos;
            int i = currentPos;
            System.Globalization.CultureInfo ci  = new System.Globalization.CultureInfo("zh-CN");
            for (; i < items.Count; i++) {
                Elledex.InstrumentConnector.Models.InstrumentDataItem item = items[i];
                if (Rs232DataFlags.SEPARATOR_TEST == item.Key ||
                    Rs232DataFlags.SEPARATOR_CARD == item.Key ||
                    Rs232DataFlags.SEPARATOR_RESULT == item.Key ||
                    Rs232DataFlags.SEPARATOR_RESULT_END == item.Key
                ) break;

                switch (item.Key) {
                    case Rs232DataFlags.CODE_SPECIMEN_SYSTEM_CODE:
                        data.SpecimenType = item.Value;
                        break;
                    case Rs232DataFlags.CODE_SPECIMEN_SOURCE_CODE:
                        data.SpecimenStandardSourceCode = item.Value;
                        break;
                    case Rs232DataFlags.CODE_SPECIMEN_COMMENT_NAME:
                        data.SpecimenStandardSourceText = item.Value;
                        break;
                    case Rs232DataFlags.CODE_SPECIMEN_COLLECTION_DATE:
                        ci = new System.Globalization.CultureInfo("zh-CN");
                        // The exact format wants eight digits, year then month then day, with no
                        // separators; a value that fails it is tried again with the general parser
                        // and the current culture, and a value that fails both leaves the field as
                        // it was.
                        if (DateTime.TryParseExact(item.Value, "yyyyMMdd", ci, System.Globalization.DateTimeStyles.None, out DateTime specimenCollectionDate)) {
                            data.SpecimenCollectionTime = specimenCollectionDate;
                        } else {
                            if (DateTime.TryParse(item.Value, out DateTime specimenCollectionDateTime)) {
                                data.SpecimenCollectionTime = specimenCollectionDateTime;
                            }
                        }
                        break;
                    case Rs232DataFlags.CODE_SPECIMEN_COLLECTION_TIME:
                        // A six-digit value such as "143005" parses as 14 h 30 min 05 s and is
                        // added to the date already stored from "s1", giving that day at 14:30:05.
                        if (TimeSpan.TryParseExact(item.Value, "hhmmss", ci, System.Globalization.TimeSpanStyles.None, out TimeSpan timeSpan)) {
                            // With no date read yet the time is added to DateTime.MinValue; a
                            // later "s1" key then replaces the whole value, dropping this time of
                            // day.
                            if (data.SpecimenCollectionTime == null) {
                                data.SpecimenCollectionTime = DateTime.MinValue;
                            }
                            data.SpecimenCollectionTime = data.SpecimenCollectionTime.Value.Add(timeSpan);
                        } else {
                            // An unparseable time continues the for loop directly, skipping this
                            // item without touching the stored collection time.
                            if (!TimeSpan.TryParse(item.Value, out TimeSpan time)) continue;
                            if (data.SpecimenCollectionTime == null) {
                                data.SpecimenCollectionTime = DateTime.MinValue;
                            }
                            data.SpecimenCollectionTime = data.SpecimenCollectionTime.Value.Add(time);
                        }
                        break;
                    case Rs232DataFlags.CODE_SPECIMEN_RECEIPT_DATE:
                    case Rs232DataFlags.CODE_SPECIMEN_RECEIPT_TIME:
                    case Rs232DataFlags.CODE_SPECIMEN_COMMENT_CODE:
                    case Rs232DataFlags.CODE_SPECIMEN_COMMENT_TEXT:
                        break;
                    case Rs232DataFlags.CODE_LAB_ID:
                        data.SpecimenId = item.Value;
                        break;
                    case Rs232DataFlags.CODE_LAB_ID_SYSTEM_CODE:
                        break;
                    case Rs232DataFlags.CODE_CULTURE_TYPE_CODE:
                        data.SpecimenStandardCode = item.Value;
                        break;
                    case Rs232DataFlags.CODE_CULTURE_TYPE_NAME:
                        data.SpecimenStandardText = item.Value;
                        break;
                    default:
                        break;
                }
            }
            // Points at the separator that ended the section, which ReadSectionTest expects to be
            // "ta".
            return i;
        }

        /// <summary>
        /// Reads test, card, organism and result keys from "ta" until a "zz" key at this level;
        /// only some of the keys are stored, and the others fall through to break.
        /// </summary>
        private int ReadSectionTest(MylaComDataModel data, List<Elledex.InstrumentConnector.Models.InstrumentDataItem> items, int currentPos) {
            if (currentPos >= items.Count || items[currentPos].Key != Rs232DataFlags.SEPARATOR_TEST) return currentPos;
            int i = currentPos;
            System.Globalization.CultureInfo ci  = new System.Globalization.CultureInfo("zh-CN");
            for (; i < items.Count; i++) {
                Elledex.InstrumentConnector.Models.InstrumentDataItem item = items[i];
                // A "zz" closing a result group is consumed inside ReadSectionResult, and this
                // loop's own increment then moves past it, so only a later "zz" ends the test
                // section.
                if (Rs232DataFlags.SEPARATOR_RESULT_END == item.Key) break;

                switch (item.Key) {
                    case Rs232DataFlags.CODE_TEST_TYPE_CODE:
                        data.TestTypeCode = item.Value;
                        // Only the prefixes "ID" and "AST" set DataType; any other test type code
                        // keeps the code but leaves DataType unchanged.
                        if (item.Value.StartsWith("ID")) {
                            data.DataType = Elledex.InstrumentConnector.Models.DataType.ID;
                        } else if (item.Value.StartsWith("AST")) {
                            data.DataType = Elledex.InstrumentConnector.Models.DataType.AST;
                        }
                        break;
                    case Rs232DataFlags.CODE_ISOLATE_SYSTEM_CODE:
                        // 0 NEW, 1 NEW_CORRECTION, 2 CANCELLATION, 3 CORRECTION, 4
                        // DISPLAY, 5 DUPLICATE
                        break;
                    case Rs232DataFlags.CODE_TEST_STATUS_CODE:
                        // 0 INCOMPLETE, 1 PROCESSING, 2 COMPLETED
                        break;
                    case Rs232DataFlags.CODE_TEST_STATUS_NAME:
                        break;
                    case Rs232DataFlags.CODE_ISOLATE_INITIAL_READING_DATE:
                    case Rs232DataFlags.CODE_ISOLATE_INITIAL_READING_TIME:
                    case Rs232DataFlags.CODE_ISOLATE_FINAL_CALL_DATE:
                    case Rs232DataFlags.CODE_ISOLATE_FINAL_CALL_TIME:

                        break;
                    case Rs232DataFlags.CODE_CARD_TYPE_CODE:
                        data.CardType = item.Value;
                        break;
                    case Rs232DataFlags.CODE_CARD_BARCODE:
                        data.CardId = item.Value;
                        break;
                    case Rs232DataFlags.CODE_CARD_LOT_NUMBER:
                        data.CardLotNumber = item.Value;
                        break;
                    case Rs232DataFlags.CODE_CARD_EXPIRATION_DATE:
                        if (DateTime.TryParseExact(item.Value, "yyyyMMdd", ci, System.Globalization.DateTimeStyles.None, out DateTime cardExpirationDate)) {
                            data.CardExpirationDate = cardExpirationDate;
                        } else {
                            if (DateTime.TryParse(item.Value, out DateTime cardExpirationDateTime)) {
                                data.CardExpirationDate = cardExpirationDateTime;
                            }
                        }
                        break;
                    case Rs232DataFlags.CODE_CARD_INITIAL_READING_DATE:
                    case Rs232DataFlags.CODE_CARD_INITIAL_READING_TIME:
                    case Rs232DataFlags.CODE_CARD_FINAL_CALL_DATE:
                    case Rs232DataFlags.CODE_CARD_FINAL_CALL_TIME:
                    case Rs232DataFlags.CODE_CARD_SETUP_TECH_CODE:
                    case Rs232DataFlags.CODE_CARD_SETUP_TECH_NAME:

                        break;
                    case Rs232DataFlags.CODE_ISOLATE_NUMBER:
                        break;
                    case Rs232DataFlags.CODE_FINAL_ORGANISM_CODE:
                        data.OrganismCode = item.Value;
                        break;
                    case Rs232DataFlags.CODE_FINAL_ORGANISM_NAME:
                        data.OrganismText = item.Value;
                        data.OrganismStandardText = item.Value;
                        break;
                    case Rs232DataFlags.CODE_FINAL_BIONUMBER:
                        break;
                    case Rs232DataFlags.CODE_ORGANISM_QUANTITY_CODE:
                    case Rs232DataFlags.CODE_ORGANISM_QUANTITY_NAME:
                    case Rs232DataFlags.CODE_MCFARLAND:
                    case Rs232DataFlags.CODE_MCFARLAND_RANGE_MIN:
                    case Rs232DataFlags.CODE_MCFARLAND_RANGE_MAX:
                        break;
                    case Rs232DataFlags.CODE_PERCENT_PROBABILITY:
                        // The text is converted with the current culture's number rules, so the
                        // decimal separator it accepts follows the machine settings.
                        data.OrganismProbability = Convert.ToDouble(item.Value);
                        break;
                    case Rs232DataFlags.CODE_ID_CONFIDENCE_NAME:
                    case Rs232DataFlags.CODE_AES_CONFIDENCE_NAME:
                    case Rs232DataFlags.CODE_ANTIBIOTIC_FAMILY_NAME:
                    case Rs232DataFlags.CODE_PHENOTYPE_NAMES:
                        break;
                    // Reached for the first "ra" only; every later "ra" up to the closing "zz" is
                    // read by ReadSectionResult.
                    case Rs232DataFlags.SEPARATOR_RESULT: // ra
                        // Moves this loop's index to the "zz" that ended the result groups, or to
                        // items.Count; the loop's increment then steps past it.
                        i = ReadSectionResult(data, items, i);
                        break;
                    default:
                        break;
                }
            }
            return i;
        }

        /// <summary>
        /// Collects drug results, one DataItemV01TestResult per "ra" key, appending each to
        /// data.ResultList in file order until a "zz" key or the end of the items.
        /// </summary>
        private int ReadSectionResult(MylaComDataModel data, List<Elledex.InstrumentConnector.Models.InstrumentDataItem> items, int currentPos) {
            // Without "ra" at the start index the index is returned unchanged and no result
            // entries are added.
            if (currentPos >= items.Count || items[currentPos].Key != Rs232DataFlags.SEPARATOR_RESULT) return currentPos; // 没有结果区段
            int i = currentPos;
            // Because the first item read is always "ra", an entry exists before any other result
            // key in the loop can use it.
            Elledex.InstrumentConnector.Models.DataItemV01TestResult testResult = null;
            for (; i < items.Count; i++) {
                Elledex.InstrumentConnector.Models.InstrumentDataItem item = items[i];
                if (Rs232DataFlags.SEPARATOR_RESULT_END == item.Key) break;

                switch (item.Key) {
                    // Every later "ra" starts a new entry, so the keys after it fill that entry,
                    // and an entry stays in the list even if no other keys follow.
                    case Rs232DataFlags.SEPARATOR_RESULT:
                        testResult = new Elledex.InstrumentConnector.Models.DataItemV01TestResult();
                        data.ResultList.Add(testResult);
                        break;
                    case Rs232DataFlags.INDICATOR_SUPPRESSED_ANTIBIOTIC:
                        // Indicator keys carry no value; their presence alone sets the flag on the
                        // current entry.
                        testResult.SuppressedDrug = true;
                        break;
                    case Rs232DataFlags.INDICATOR_DEDUCED_ANTIBIOTIC:
                        testResult.DeducedDrug = true;
                        break;
                    case Rs232DataFlags.CODE_ANTIBIOTIC_CODE:
                        testResult.AntibioticCode = item.Value;
                        break;
                    case Rs232DataFlags.CODE_ANTIBIOTIC_NAME:
                        testResult.AntibioticText = item.Value;
                        testResult.AntibioticStandardText = item.Value;
                        break;
                    case Rs232DataFlags.INDICATOR_SUPPRESSED_MIC:
                        testResult.SuppressedMic = true;
                        break;
                    case Rs232DataFlags.CODE_RESULT_MIC:
                        testResult.MicValue = item.Value;
                        break;
                    case Rs232DataFlags.CODE_FINAL_INTERPRETATION:
                        testResult.FinalInterpretation = item.Value;
                        break;
                    case Rs232DataFlags.INDICATOR_DISABLED_WITH_COMMENT_ANTIBIOTIC:
                        testResult.DisabledWithCommentDrug = true;
                        break;
                    // Writes the same field as "a4", so whichever of the two appears later within
                    // an entry is the interpretation kept.
                    case Rs232DataFlags.CODE_NOT_EXPERTISED_INTERPRETATION:
                        testResult.FinalInterpretation = item.Value;
                        break;
                    default:
                        break;
                }
            } // END OF (for (; i < items.Count; i++))
            // Returns the index of the "zz" key that ended the groups, or items.Count when none
            // was found.
            return i;
        }
    }
}
