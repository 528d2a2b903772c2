/*
 * Turns one received instrument file path into a resolve result. A null or empty item, a path that
 * is not an existing file, or a file whose first line is blank come back as error codes. Any other
 * file is classed by its first line. A first line starting with "<?xml" sends the whole file
 * through XmlDocument into ReadFtpData, which copies the header, patient, test order and the
 * single test's result into a Vitek2FtpDataModel through the small Required, Text, Bool, Comment
 * and Date helpers. Anything else becomes a Vitek2ComDataModel. Both paths then hash and describe
 * the same file in a DataFileInfoModel. A missing required XML node or malformed XML throws
 * instead of returning an error code.
 */
using System;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Xml;
using Elledex.InstrumentConnector.BioMerieux.Vitek2FTP.Models;
using Elledex.InstrumentConnector.Models;

namespace Elledex.InstrumentConnector.BioMerieux.Vitek2FTP
{
    /// <summary>
    /// VITEK2 数据文件解析器：以 XML 声明开头的文件按 FTP 格式读为 Vitek2FtpDataModel，其他文件按串口（COM）
    /// 数据记为 Vitek2ComDataModel。
    /// </summary>
    public class BioVitek2DataResolver : IInstrumentDataResolver
    {
        public InstrumentConnectorDataResolveResult Resolve(object instrumentDataItem)
        {
            // ToString lets callers pass any object as the path; a null item, or one whose text is
            // empty, is rejected just below.
            var fileName = instrumentDataItem?.ToString();
            if (string.IsNullOrEmpty(fileName))
            {
                return new InstrumentConnectorDataResolveResult { Result = (int)DataResolveResult.DataItemInvalid, Message = "数据为空！" };
            }
            // File.Exists also returns false for a directory or for a path the process may not
            // access, so those cases report DataFileNotExisting as well.
            if (!File.Exists(fileName))
            {
                return new InstrumentConnectorDataResolveResult { Result = (int)DataResolveResult.DataFileNotExisting, Message = "数据文件不存在！" };
            }
            string firstLine;
            // Only the first line is read here, to pick the format, and the reader is closed
            // before the file is reopened as a raw stream below. File.OpenText detects a byte
            // order mark, so a BOM does not hide the "<?xml" prefix.
            using (var sr = File.OpenText(fileName))
            {
                firstLine = sr.ReadLine();
            }
            // ReadLine gives null for a zero-byte file. A file whose first line is blank also
            // counts as empty, even if later lines hold data.
            if (string.IsNullOrEmpty(firstLine))
            {
                return new InstrumentConnectorDataResolveResult { Result = (int)DataResolveResult.DataFileEmpty, Message = "数据文件中没有数据！" };
            }

            using (var fs = File.OpenRead(fileName))
            {
                object data;
                string fileFormat;
                // Any character before the declaration, even a leading space, makes the file count
                // as COM.
                if (firstLine.StartsWith("<?xml"))
                {
                    var xml = new XmlDocument();
                    // Load reads the stream to its end, which is why the stream is rewound before
                    // hashing. Malformed XML throws here and leaves Resolve.
                    xml.Load(fs);
                    data = ReadFtpData(xml.DocumentElement);
                    fileFormat = "XML";
                }
                else
                {
                    // The COM content is not read here. The model only gets a new Guid in "N" form
                    // (32 hex digits, no hyphens) and the fixed provider id and name.
                    data = new Vitek2ComDataModel { Uid = Guid.NewGuid().ToString("N"), InstrumentProviderId = "Biomerieux", InstrumentProviderName = "生物梅里埃" };
                    fileFormat = "COM";
                }

                // 文件信息：哈希覆盖整个文件
                fs.Seek(0, SeekOrigin.Begin);
                // FileHashCode is the SHA-1 of every byte of the file as 40 uppercase hex digits:
                // BitConverter gives "AB-CD-...", and the hyphens are stripped. FilePath always
                // ends in a backslash, so in\a.xml gives in\. FileReceiveTime is the local clock
                // at resolve time, not the file's own timestamp.
                var fileInfo = new DataFileInfoModel
                {
                    FileSize = fs.Length,
                    FileName = Path.GetFileName(fileName),
                    FilePath = Path.GetDirectoryName(fileName) + "\\",
                    FileHashCode = BitConverter.ToString(SHA1.Create().ComputeHash(fs)).Replace("-", ""),
                    FileReceiveTime = DateTime.Now,
                    FileFormat = fileFormat,
                    ProcessState = (int)BusinessInfoProcessState.WAITING,
                    ProcessTime = null
                };
                // Data is typed object: a Vitek2FtpDataModel when FileFormat is "XML", a
                // Vitek2ComDataModel when it is "COM".
                return new InstrumentConnectorDataResolveResult { DataFileInfo = fileInfo, Result = (int)DataResolveResult.SUCCESS, Message = "成功！", Data = data };
            }
        }

        /// <summary>
        /// Each name is matched as an unprefixed XPath child step, so a lookup finds only the first
        /// direct child of that name that has no namespace; a second test element, for example,
        /// would be ignored. header, requestResult, testOrder, test and universalIdentifier must
        /// exist, or Required throws. patientInformation, specimen and result are optional, and
        /// when one is missing the matching part of the model is left untouched. A leaf value that
        /// is absent from the file stays null.
        /// </summary>
        private static Vitek2FtpDataModel ReadFtpData(XmlNode root)
        {
            var header = Required(root, "header");
            var requestResult = Required(root, "requestResult");
            var md = new Vitek2FtpDataModel();
            md.Header.SenderName = Text(header, "senderName");
            md.Header.ProcessingIdentifier = Text(header, "processingIdentifier");
            md.Header.Version = Text(header, "version");
            md.Header.DateTime = Date(header, "dateTime", "yyyyMMddHHmmss");
            md.Header.InstrumentName = Text(header, "instrumentName");
            md.Header.SerialNumber = Text(header, "serialNumber");

            var patient = requestResult.SelectSingleNode("patientInformation");
            if (patient != null)
            {
                var pi = md.RequestResult.PatientInformation;
                pi.PatientIdentifier = Text(patient, "patientIdentifier");
                pi.LastName = Text(patient, "lastName");
                pi.PatientVisitNumber = Text(patient, "patientVisitNumber");
                pi.PhysicianIdentifier = Text(patient, "physicianIdentifier");
                pi.PhysicianName = Text(patient, "physicianName");
                pi.Location = Text(patient, "location");
                pi.LocationText = Text(patient, "locationText");
                // Comment returns an empty comment object rather than null when the patient node
                // has no comment child.
                pi.Comment = Comment(patient);
            }

            var order = Required(requestResult, "testOrder");
            var to = md.RequestResult.TestOrder;
            to.IsolateNumber = Text(order, "isolateNumber");
            to.IsolateRelativeIdentifier = Text(order, "isolateRelativeIdentifier");
            var specimen = order.SelectSingleNode("specimen");
            if (specimen != null)
            {
                to.Specimen.SpecimenIdentifier = Text(specimen, "specimenIdentifier");
                to.Specimen.SpecimenRelativeIdentifier = Text(specimen, "specimenRelativeIdentifier");
                to.Specimen.CollectedDateTime = Date(specimen, "collectedDateTime", "yyyyMMddHHmmss");
                to.Specimen.SpecimenType = Text(specimen, "specimenType");
                to.Specimen.SpecimenTypeText = Text(specimen, "specimenTypeText");
                to.Specimen.SpecimenSource = Text(specimen, "specimenSource");
                to.Specimen.SpecimenSourceText = Text(specimen, "specimenSourceText");
                to.Specimen.Comment = Comment(specimen);
            }

            // VITEK2 每个文件只有一个 test，且没有 testGroupCode
            var test = Required(order, "test");
            var ui = Required(test, "universalIdentifier");
            to.Test.UniversalIdentifier.TestIdentifier = Text(ui, "testIdentifier");
            to.Test.UniversalIdentifier.TestName = Text(ui, "testName");
            var result = test.SelectSingleNode("result");
            if (result != null)
            {
                ReadResult(result, to.Test.Result);
            }
            return md;
        }

        /// <summary>
        /// Fills the given result object in place. The result node itself is optional, but once it
        /// is present its value, identification and significantTaxon children are required.
        /// disposable, userComment, significantTaxonModifier, expertFinding and mcfarland are
        /// optional.
        /// </summary>
        private static void ReadResult(XmlNode resultNode, Vitek2FtpDataItemRrToTeRe result)
        {
            result.ResultStatus = Text(resultNode, "resultStatus");
            result.ResultStatusText = Text(resultNode, "resultStatusText");
            result.StartDateTime = Date(resultNode, "startDateTime", "yyyyMMddHHmmss");
            result.ResultDateTime = Date(resultNode, "resultDateTime", "yyyyMMddHHmmss");
            // This two-step path reaches disposable only through a bmxResultData child; if either
            // level is missing, the whole block is skipped.
            var disposable = resultNode.SelectSingleNode("bmxResultData/disposable");
            if (disposable != null)
            {
                var di = result.BmxResultData.Disposable;
                di.DisposableType = Text(disposable, "disposableType");
                di.Reference = Text(disposable, "reference");
                di.DisposableIdentifier = Text(disposable, "disposableIdentifier");
                di.LotNumber = Text(disposable, "lotNumber");
                // expirationDate uses a date-only format: an 8-digit value parses as given, and a
                // 6-digit one gets the century prefix from Date.
                di.ExpirationDate = Date(disposable, "expirationDate", "yyyyMMdd");
                di.DisposableStartDateTime = Date(disposable, "disposableStartDateTime", "yyyyMMddHHmmss");
                di.DisposableFinalDateTime = Date(disposable, "disposableFinalDateTime", "yyyyMMddHHmmss");
                di.DisposableSetupTechnologistName = Text(disposable, "disposableSetupTechnologistName");
                di.DisposableSetupTechnologistText = Text(disposable, "disposableSetupTechnologistText");
            }
            var userComment = resultNode.SelectSingleNode("userComment");
            if (userComment != null)
            {
                result.UserComment.Comment = Comment(userComment);
            }

            var value = Required(resultNode, "value");
            var identification = Required(value, "identification");
            var id = result.Value.Identification;
            id.IdentificationConfidence = Text(identification, "identificationConfidence");
            id.BioNumber = Text(identification, "bioNumber");
            id.Probability = Text(identification, "probability");
            var taxon = Required(identification, "significantTaxon");
            id.SignificantTaxon.Code = Text(taxon, "code");
            id.SignificantTaxon.Name = Text(taxon, "name");
            // The file carries no separate local name, so LocalName starts as a copy of Name.
            id.SignificantTaxon.LocalName = id.SignificantTaxon.Name;
            var modifier = identification.SelectSingleNode("significantTaxonModifier");
            if (modifier != null)
            {
                id.SignificantTaxonModifier.Code = Text(modifier, "code");
                id.SignificantTaxonModifier.Text = Text(modifier, "text");
            }

            // SelectNodes keeps document order. With no ast element or no antibiotic elements the
            // loop adds nothing, and Antibiotics keeps whatever it already held.
            foreach (XmlNode antibiotic in value.SelectNodes("ast/antibiotic"))
            {
                // The three drug flags are nullable: a missing node, or text that is not a boolean
                // such as "1", gives null rather than false.
                var an = new Vitek2FtpDataItemRrToTeReVaAsAn
                {
                    SuppressedDrug = Bool(antibiotic, "suppressedDrug"),
                    DeducedDrug = Bool(antibiotic, "deducedDrug"),
                    DisabledWithCommentDrug = Bool(antibiotic, "disabledWithCommentDrug"),
                    Code = Text(antibiotic, "code"),
                    Name = Text(antibiotic, "name"),
                    Category = Text(antibiotic, "category"),
                    NonExpertCategory = Text(antibiotic, "nonExpertCategory")
                };
                an.LocalName = an.Name;
                var highMic = antibiotic.SelectSingleNode("highMic");
                if (highMic != null)
                {
                    an.HighMic.MicSign = Text(highMic, "micSign");
                    an.HighMic.MicValue = Text(highMic, "micValue");
                    an.HighMic.SuppressedMic = Bool(highMic, "suppressedMic");
                }
                result.Value.Ast.Antibiotics.Add(an);
            }

            var expert = value.SelectSingleNode("expertFinding");
            if (expert != null)
            {
                result.Value.ExpertFinding.ExpertConfidence = Text(expert, "expertConfidence");
                foreach (XmlNode mechanism in expert.SelectNodes("resistanceMechanism"))
                {
                    var re = new Vitek2FtpDataItemRrToTeReVaExRe { DrugFamily = Text(mechanism, "drugFamily") };
                    foreach (XmlNode phenotype in mechanism.SelectNodes("phenotype"))
                    {
                        // InnerText joins all the text inside the phenotype element, so any nested
                        // markup is flattened into one string.
                        re.Phenotypes.Add(phenotype.InnerText);
                    }
                    result.Value.ExpertFinding.ResistanceMechanisms.Add(re);
                }
            }
            var mcfarland = value.SelectSingleNode("mcfarland");
            if (mcfarland != null)
            {
                result.Value.Mcfarland.McfarlandValue = Text(mcfarland, "mcfarlandValue");
                result.Value.Mcfarland.McfarlandRangeMin = Text(mcfarland, "mcfarlandRangeMin");
                result.Value.Mcfarland.McfarlandRangeMax = Text(mcfarland, "mcfarlandRangeMax");
            }
        }

        /// <summary>
        /// Throws a plain Exception naming the missing node. Nothing in this class catches it, so
        /// it propagates out of Resolve.
        /// </summary>
        private static XmlNode Required(XmlNode parent, string name)
        {
            return parent.SelectSingleNode(name) ?? throw new Exception($"XML 数据文件中的 {name} 节点丢失，无法解析！");
        }

        private static string Text(XmlNode parent, string name)
        {
            // Returns null when the child is missing and an empty string when the child exists but
            // holds no text, so callers can tell the two apart.
            return parent.SelectSingleNode(name)?.InnerText;
        }

        private static bool? Bool(XmlNode parent, string name)
        {
            // bool.TryParse accepts "true" or "false" in any case and with surrounding white
            // space. For example, "True" gives true, while "yes", "1" or a missing node give null.
            return bool.TryParse(Text(parent, name), out var value) ? value : (bool?)null;
        }

        private static Vitek2FtpDataItemComment Comment(XmlNode parent)
        {
            var node = parent.SelectSingleNode("comment");
            return node == null ? new Vitek2FtpDataItemComment() : new Vitek2FtpDataItemComment
            {
                Code = Text(node, "code"),
                Text = Text(node, "text"),
                Source = Text(node, "source"),
                Type = Text(node, "type")
            };
        }

        /// <summary>
        /// 日期按给定格式精确解析；少两位年份（yyMMdd、yyMMddHHmmss）时补当前世纪
        /// </summary>
        private static DateTime? Date(XmlNode parent, string name, string format)
        {
            var value = Text(parent, name);
            if (string.IsNullOrEmpty(value))
            {
                return null;
            }
            // The prefix is added only when the value is exactly two characters shorter than the
            // format. Against "yyyyMMddHHmmss" (14 characters) a 12-character value gets the first
            // two digits of the current year; against "yyyyMMdd" (8) a 6-character value does. Any
            // other length is parsed as given.
            if (value.Length == format.Length - 2)
            {
                value = DateTime.Today.Year.ToString().Substring(0, 2) + value;
            }
            // Exact parsing with the invariant culture and no styles means any extra character,
            // separator or surrounding space yields null instead of an exception.
            return DateTime.TryParseExact(value, format, CultureInfo.InvariantCulture, DateTimeStyles.None, out var result) ? result : (DateTime?)null;
        }
    }
}
