/*
 * Reads an instrument result XML file into a MylaFtpDataModel and wraps it, with file metadata
 * such as size, name, directory, SHA-1 hash and receive time, in an
 * InstrumentConnectorDataResolveResult. Resolve loads the whole document from one FileStream, then
 * passes header and requestResult to a chain of private readers that mirror the XML nesting, each
 * building one model object from child elements. Small typed helpers turn element text into
 * strings, nullable dates, date-times and booleans, giving null for absent or unparsable values.
 * Missing required elements raise an Exception, while optional ones leave their property unset.
 * After parsing, the same stream is rewound and hashed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Xml;
using Elledex.InstrumentConnector.BioMerieux.MylaFTP.Models;
using Elledex.InstrumentConnector.Models;

namespace Elledex.InstrumentConnector
{
    /// <summary>
    /// Xml 文件数据解析类
    /// </summary>
    public class XmlFileDataResolver
    {
        /// <summary>
        /// 解析数据文件
        /// </summary>
        public InstrumentConnectorDataResolveResult Resolve(string fileName)
        {
            // The stream stays open through XML loading and hashing; any exception from Load or
            // the readers leaves the using block and reaches the caller, so failure is signalled
            // by throwing rather than through the result object.
            using (FileStream fs = File.OpenRead(fileName))
            {
                XmlDocument xml = new XmlDocument();
                // Load throws XmlException for malformed XML, before any of the element checks
                // below run.
                xml.Load(fs); //加载Xml

                MylaFtpDataModel md = new MylaFtpDataModel();

                //待处理XML文件头部
                XmlNode headerNode = xml.DocumentElement.SelectSingleNode("header");
                // SelectSingleNode with a bare name finds only the first direct child of the root
                // with that name; a missing header aborts parsing before the body is read.
                if (headerNode == null)
                {
                    throw new Exception("XML 数据文件中的 header 节点丢失，无法解析！");
                }
                md.Header = ReadHeader(headerNode);

                //内容结果
                XmlNode requestResultNode = xml.DocumentElement.SelectSingleNode("requestResult");
                if (requestResultNode == null)
                {
                    throw new Exception("XML 数据文件中的 requestResult 节点丢失，无法解析！");
                }
                md.RequestResult = ReadRequestResult(requestResultNode);
                // File info is gathered only after both sections parse, and it needs the
                // still-open stream, so it has to come before the stream is closed.
                DataFileInfoModel fileInfo = GetFileInfoFromFileStream(fileName, fs);
                fs.Close();

                // Result 0 with the success message is the only outcome returned here; every
                // failure throws instead.
                return new InstrumentConnectorDataResolveResult()
                {
                    DataFileInfo = fileInfo,
                    Result = 0,
                    Message = "成功！",
                    Data = md
                };
            };
        }

        /// <summary>
        /// 解析数据文件信息
        /// </summary>
        /// <param name="fileName">文件名</param>
        /// <param name="fs">文件流</param>
        /// <returns>文件信息</returns>
        private DataFileInfoModel GetFileInfoFromFileStream(string fileName, FileStream fs)
        {
            // Load has moved the stream position forward, so rewinding makes the hash start from
            // the first byte of the file.
            fs.Seek(0, SeekOrigin.Begin);
            // FilePath keeps a trailing backslash so it joins directly with FileName;
            // FileReceiveTime is the local time of parsing, not a time taken from the file, and
            // ProcessState 0 with a null ProcessTime are the starting values set here.
            DataFileInfoModel fileInfo = new DataFileInfoModel
            {
                FileSize = fs.Length,
                FileName = Path.GetFileName(fileName),
                FilePath = Path.GetDirectoryName(fileName) + "\\",
                FileHashCode = GetFileHashCode(fs),
                FileReceiveTime = DateTime.Now,
                FileFormat = "XML",
                ProcessState = 0,
                ProcessTime = null
            };
            return fileInfo;
        }

        private string GetFileHashCode(FileStream fs)
        {
            // ComputeHash reads from the current position to the end, which is why the caller
            // rewinds first; SHA-1 yields 20 bytes.
            byte[] buffer = SHA1.Create().ComputeHash(fs);
            // BitConverter.ToString gives uppercase byte pairs joined by dashes, e.g. bytes 0x0A
            // and 0xFF become "0A-FF", and dropping the dashes leaves a 40-character hex string.
            return BitConverter.ToString(buffer).Replace("-", "");
        }

        /// <summary>
        /// Returns the InnerText of the first child with the given name, which joins the text of
        /// all its descendants; a missing element gives null while an empty one gives an empty
        /// string, so callers can tell the two apart.
        /// </summary>
        private string ReadNodeStringValueByNodeName(XmlNode parentNode, string childNodeName)
        {
            XmlNode childNode = parentNode.SelectSingleNode(childNodeName);
            if (childNode == null)
            {
                return null;
            }
            return childNode.InnerText;
        }

        /// <summary>
        /// Reads an 8-digit yyyyMMdd value, or a 6-digit one padded as described below; missing,
        /// empty or unparsable text, including impossible dates such as month 13 or any other
        /// length, yields null instead of throwing.
        /// </summary>
        private DateTime? ReadNodeDateValueByNodeName(XmlNode parentNode, string childNodeName)
        {
            XmlNode childNode = parentNode.SelectSingleNode(childNodeName);
            if (childNode == null)
            {
                return null;
            }
            string nodeValue = childNode.InnerText;
            if (string.IsNullOrEmpty(nodeValue))
            {
                return null;
            }
            // A six-digit value is taken as yyMMdd and given the current century from today's
            // year, so "250131" read in 2025 becomes "20250131"; the century is not rolled back
            // here, ToPastDate does that for a birthdate.
            if (nodeValue.Length == 6)
            {
                nodeValue = DateTime.Today.Year.ToString().Substring(0, 2) + nodeValue;
            }
            // Parsing is exact with a fixed numeric pattern, so separators, spaces or extra digits
            // make TryParseExact fail and the method return null.
            CultureInfo cn = new CultureInfo("zh-CN");
            if (DateTime.TryParseExact(nodeValue, "yyyyMMdd", cn, DateTimeStyles.None, out DateTime outValue))
            {
                return outValue;
            }
            return null;
        }

        /// <summary>
        /// Same lookup and null rules as the date reader, but for the 14-digit yyyyMMddHHmmss form;
        /// a 12-digit yyMMddHHmmss value gets the century prefix first.
        /// </summary>
        private DateTime? ReadNodeDateTimeValueByNodeName(XmlNode parentNode, string childNodeName)
        {
            XmlNode childNode = parentNode.SelectSingleNode(childNodeName);
            if (childNode == null)
            {
                return null;
            }
            string nodeValue = childNode.InnerText;
            if (string.IsNullOrEmpty(nodeValue))
            {
                return null;
            }
            if (nodeValue.Length == 12)
            {
                // No roll-back follows here, so 991231235959 read in a year starting with 20
                // becomes year 2099.
                nodeValue = DateTime.Today.Year.ToString().Substring(0, 2) + nodeValue;
            }
            CultureInfo cn = new CultureInfo("zh-CN");
            // HH is the 24-hour clock, so a time part of 235959 is 23:59:59, while 240000 fails
            // and gives null.
            if (DateTime.TryParseExact(nodeValue, "yyyyMMddHHmmss", cn, DateTimeStyles.None, out DateTime outValue))
            {
                return outValue;
            }
            return null;
        }

        /// <summary>
        /// bool.TryParse accepts only true or false in any letter case, ignoring surrounding white
        /// space; text such as 1, yes or an empty element gives null, as does a missing element.
        /// </summary>
        private bool? ReadNodeBooleanValueByNodeName(XmlNode parentNode, string childNodeName)
        {
            XmlNode childNode = parentNode.SelectSingleNode(childNodeName);
            if (childNode == null)
            {
                return null;
            }
            if (bool.TryParse(childNode.InnerText, out bool outValue))
            {
                return outValue;
            }
            return null;
        }

        #region 头部XML解析

        /// <summary>
        /// Every header field is optional: each missing child leaves its property null, and
        /// dateTime goes through the 12/14-digit date-time reader.
        /// </summary>
        private MylaFtpDataItemHe ReadHeader(XmlNode headerNode)
        {
            MylaFtpDataItemHe item = new MylaFtpDataItemHe
            {
                SenderName = ReadNodeStringValueByNodeName(headerNode, "senderName"),
                ProcessingIdentifier = ReadNodeStringValueByNodeName(headerNode, "processingIdentifier"),
                Version = ReadNodeStringValueByNodeName(headerNode, "version"),
                DateTime = ReadNodeDateTimeValueByNodeName(headerNode, "dateTime"),
                InstrumentName = ReadNodeStringValueByNodeName(headerNode, "instrumentName"),
                SerialNumber = ReadNodeStringValueByNodeName(headerNode, "serialNumber")
            };
            return item;
        }

        #endregion 头部XML解析

        #region 内容XML解析

        /// <summary>
        /// patientInformation is optional and leaves PatientInformation unset when absent, whereas
        /// a missing testOrder rejects the whole file.
        /// </summary>
        private MylaFtpDataItemRr ReadRequestResult(XmlNode requestResultNode)
        {
            MylaFtpDataItemRr requestResult = new MylaFtpDataItemRr();
            XmlNode patientNode = requestResultNode.SelectSingleNode("patientInformation");
            if (patientNode != null)
            {
                requestResult.PatientInformation = Read_RequestResult_PatientInformation(patientNode);
            }
            XmlNode orderNode = requestResultNode.SelectSingleNode("testOrder");
            if (orderNode == null)
            {
                throw new Exception("XML 数据文件中的 testOrder 节点丢失，无法解析！");
            }
            requestResult.TestOrder = Read_RequestResult_TestOrder(orderNode);
            return requestResult;
        }

        /// <summary>
        /// Birthdate is the only date passed through ToPastDate; admissionDate and dischargeDate
        /// keep whatever century the date reader gives them.
        /// </summary>
        private MylaFtpDataItemRrPi Read_RequestResult_PatientInformation(XmlNode patientInformationNode)
        {
            MylaFtpDataItemRrPi patientInfomation = new MylaFtpDataItemRrPi
            {
                PatientIdentifier = ReadNodeStringValueByNodeName(patientInformationNode, "patientIdentifier"),
                LastName = ReadNodeStringValueByNodeName(patientInformationNode, "lastName"),
                Birthdate = ToPastDate(ReadNodeDateValueByNodeName(patientInformationNode, "birthdate")),
                Sex = ReadNodeStringValueByNodeName(patientInformationNode, "sex"),
                PatientVisitNumber = ReadNodeStringValueByNodeName(patientInformationNode, "patientVisitNumber"),
                PhysicianIdentifier = ReadNodeStringValueByNodeName(patientInformationNode, "physicianIdentifier"),
                PhysicianName = ReadNodeStringValueByNodeName(patientInformationNode, "physicianName"),
                Location = ReadNodeStringValueByNodeName(patientInformationNode, "location"),
                LocationText = ReadNodeStringValueByNodeName(patientInformationNode, "locationText"),
                AdmissionDate = ReadNodeDateValueByNodeName(patientInformationNode, "admissionDate"),
                DischargeDate = ReadNodeDateValueByNodeName(patientInformationNode, "dischargeDate"),
                HospitalService = ReadNodeStringValueByNodeName(patientInformationNode, "hospitalService"),
                HospitalServiceText = ReadNodeStringValueByNodeName(patientInformationNode, "hospitalServiceText"),
                HospitalInstitution = ReadNodeStringValueByNodeName(patientInformationNode, "hospitalInstitution"),
                HospitalInstitutionText = ReadNodeStringValueByNodeName(patientInformationNode, "hospitalInstitutionText"),
                Comment = ReadComment(patientInformationNode, "comment")
            };
            return patientInfomation;
        }

        private static DateTime? ToPastDate(DateTime? value)
        {
            // A birthdate cannot lie in the future, so a two-digit year placed in the current
            // century that lands after today belongs to the previous century.
            if (value.HasValue && value.Value > DateTime.Today)
            {
                // For example 991231 is first parsed into the current century as year 2099, which
                // is after today, so 100 years are subtracted to give 1999; null and non-future
                // values come back unchanged.
                return value.Value.AddYears(-100);
            }
            return value;
        }

        /// <summary>
        /// Returns null when the named comment child is absent, otherwise a comment whose code,
        /// text, source and type are each null when their own child is missing.
        /// </summary>
        private MylaFtpDataItemComment ReadComment(XmlNode parentNode, string commentNodeName = "comment")
        {
            if (string.IsNullOrEmpty(commentNodeName))
            {
                commentNodeName = "comment";
            }
            XmlNode commentNode = parentNode.SelectSingleNode(commentNodeName);
            if (commentNode == null)
            {
                return null;
            }

            return new MylaFtpDataItemComment()
            {
                Code = ReadNodeStringValueByNodeName(commentNode, "code"),
                Text = ReadNodeStringValueByNodeName(commentNode, "text"),
                Source = ReadNodeStringValueByNodeName(commentNode, "source"),
                Type = ReadNodeStringValueByNodeName(commentNode, "type")
            };
        }

        /// <summary>
        /// The isolate fields are optional and specimen is read only when present, but at least one
        /// test element is required.
        /// </summary>
        private MylaFtpDataItemRrTo Read_RequestResult_TestOrder(XmlNode testOrderNode)
        {
            MylaFtpDataItemRrTo testOrder = new MylaFtpDataItemRrTo
            {
                IsolateNumber = ReadNodeStringValueByNodeName(testOrderNode, "isolateNumber"),
                IsolateRelativeIdentifier = ReadNodeStringValueByNodeName(testOrderNode, "isolateRelativeIdentifier")
            };
            XmlNode specimenNode = testOrderNode.SelectSingleNode("specimen");
            if (specimenNode != null)
            {
                testOrder.Specimen = Read_RequestResult_TestOrder_Specimen(specimenNode);
            }
            XmlNodeList testNodes = testOrderNode.SelectNodes("test");
            if (testNodes == null || testNodes.Count == 0)
            {
                throw new Exception("XML 数据文件中的 resultRequest/testOrder/test 节点丢失，无法解析！");
            }
            else
            {
                // Tests are appended in document order; an exception from any one test aborts the
                // whole file, so no partly filled list is returned.
                foreach (XmlNode testNode in testNodes)
                {
                    testOrder.Tests.Add(Read_RequestResult_TestOrder_Test(testNode));
                }
            }
            return testOrder;
        }

        /// <summary>
        /// Each field comes from its own direct child, with collection and receipt times parsed as
        /// date-times; the comment handling below may replace the Comment set here.
        /// </summary>
        private MylaFtpDataItemRrToSp Read_RequestResult_TestOrder_Specimen(XmlNode specimenNode)
        {
            MylaFtpDataItemRrToSp specimen = new MylaFtpDataItemRrToSp();
            specimen.SpecimenIdentifier = ReadNodeStringValueByNodeName(specimenNode, "specimenIdentifier");
            specimen.SpecimenRelativeIdentifier = ReadNodeStringValueByNodeName(specimenNode, "specimenRelativeIdentifier");
            specimen.CollectedDateTime = ReadNodeDateTimeValueByNodeName(specimenNode, "collectedDateTime");
            specimen.ReceivedDateTime = ReadNodeDateTimeValueByNodeName(specimenNode, "receivedDateTime");
            specimen.SpecimenType = ReadNodeStringValueByNodeName(specimenNode, "specimenType");
            specimen.SpecimenTypeText = ReadNodeStringValueByNodeName(specimenNode, "specimenTypeText");
            specimen.SpecimenSource = ReadNodeStringValueByNodeName(specimenNode, "specimenSource");
            specimen.SpecimenSourceText = ReadNodeStringValueByNodeName(specimenNode, "specimenSourceText");
            specimen.Comment = ReadComment(specimenNode, "comment");

            // The comment is read a second time from inside the specimen's comment element, so a
            // nested comment/comment replaces the one read above, and when none is nested the
            // earlier value is kept.
            XmlNode commentNode = specimenNode.SelectSingleNode("comment");
            if (commentNode != null && commentNode.SelectSingleNode("comment") != null)
            {
                specimen.Comment = ReadComment(commentNode, "comment");
            }

            return specimen;
        }

        /// <summary>
        /// The instrument fields are optional, but universalIdentifier must exist because its group
        /// code decides whether a result is read.
        /// </summary>
        private MylaFtpDataItemRrToTe Read_RequestResult_TestOrder_Test(XmlNode testNode)
        {
            MylaFtpDataItemRrToTe testItem = new MylaFtpDataItemRrToTe();
            testItem.InstrumentName = ReadNodeStringValueByNodeName(testNode, "instrumentName");
            testItem.InstrumentType = ReadNodeStringValueByNodeName(testNode, "instrumentType");
            testItem.InstrumentSerialNumber = ReadNodeStringValueByNodeName(testNode, "instrumentSerialNumber");
            XmlNode uiNode = testNode.SelectSingleNode("universalIdentifier");
            if (uiNode == null)
            {
                throw new Exception("XML 数据文件中的 resultRequest/testOrder/test/universalIdentifier 节点丢失，无法解析！");
            }
            testItem.UniversalIdentifier = ReadRead_RequestResult_TestOrder_Test_UniversalIdentifier(uiNode);

            // A test whose group code is BC, compared ignoring case under the current culture, is
            // kept without a result; any other test must carry a result element or the file is
            // rejected.
            if (!testItem.UniversalIdentifier.TestGroupCode.Equals("BC", StringComparison.CurrentCultureIgnoreCase))
            {
                XmlNode resultNode = testNode.SelectSingleNode("result");
                if (resultNode == null)
                {
                    throw new Exception("XML 数据文件中的 resultRequest/testOrder/test/result 节点丢失，无法解析！");
                }
                testItem.Result = Read_RequestResult_TestOrder_Test_Result(resultNode);
            }

            return testItem;
        }

        /// <summary>
        /// Reads the three identifier fields as plain strings, each null when its child is missing.
        /// </summary>
        private MylaFtpDataItemRrToTeUi ReadRead_RequestResult_TestOrder_Test_UniversalIdentifier(XmlNode universalIdentifierNode)
        {
            return new MylaFtpDataItemRrToTeUi()
            {
                TestGroupCode = ReadNodeStringValueByNodeName(universalIdentifierNode, "testGroupCode"),
                TestIdentifier = ReadNodeStringValueByNodeName(universalIdentifierNode, "testIdentifier"),
                TestName = ReadNodeStringValueByNodeName(universalIdentifierNode, "testName")
            };
        }

        /// <summary>
        /// value is required; the status strings and the start and result times are optional, and
        /// bmxResultData and userComment are read only when present.
        /// </summary>
        private MylaFtpDataItemRrToTeRe Read_RequestResult_TestOrder_Test_Result(XmlNode resultNode)
        {
            XmlNode valueNode = resultNode.SelectSingleNode("value");
            if (valueNode == null)
            {
                throw new Exception("XML 数据文件中的 resultRequest/testOrder/test/result/value 节点丢失，无法解析！");
            }

            var rsult = new MylaFtpDataItemRrToTeRe()
            {
                Value = Read_RequestResult_TestOrder_Test_Result_Value(valueNode),
                ResultStatus = ReadNodeStringValueByNodeName(resultNode, "resultStatus"),
                ResultStatusText = ReadNodeStringValueByNodeName(resultNode, "resultStatusText"),
                StartDateTime = ReadNodeDateTimeValueByNodeName(resultNode, "startDateTime"),
                ResultDateTime = ReadNodeDateTimeValueByNodeName(resultNode, "resultDateTime")
            };

            XmlNode bmxResultDataNode = resultNode.SelectSingleNode("bmxResultData");
            if (bmxResultDataNode != null)
            {
                rsult.BmxResultData = Read_RequestResult_TestOrder_Test_Result_BmxResultData(bmxResultDataNode);
            }

            XmlNode userCommentNode = resultNode.SelectSingleNode("userComment");
            if (userCommentNode != null)
            {
                // UserComment is created as soon as the element exists, so its Comment can still
                // be null when userComment has no comment child.
                rsult.UserComment = new MylaFtpDataItemRrToTeReUc();
                rsult.UserComment.Comment = ReadComment(userCommentNode, "comment");
            }

            return rsult;
        }

        /// <summary>
        /// identification is mandatory, while ast, expertFinding and mcfarland each stay unset
        /// unless their element is found.
        /// </summary>
        private MylaFtpDataItemRrToTeReVa Read_RequestResult_TestOrder_Test_Result_Value(XmlNode valueNode)
        {
            var value = new MylaFtpDataItemRrToTeReVa();
            XmlNode identificationNode = valueNode.SelectSingleNode("identification");
            if (identificationNode == null)
            {
                throw new Exception("XML 数据文件中的 resultRequest/testOrder/test/result/value/identification 节点丢失，无法解析！");
            }
            value.Identification = Read_RequestResult_TestOrder_Test_Result_Value_Identification(identificationNode);

            XmlNode astNode = valueNode.SelectSingleNode("ast");
            if (astNode != null)
            {
                value.Ast = Read_RequestResult_TestOrder_Test_Result_Value_Ast(astNode);
            }

            XmlNode expertFindingNode = valueNode.SelectSingleNode("expertFinding");
            if (expertFindingNode != null)
            {
                value.ExpertFinding = Read_RequestResult_TestOrder_Test_Result_Value_ExpertFinding(expertFindingNode);
            }

            XmlNode mcfarlandNode = valueNode.SelectSingleNode("mcfarland");
            if (mcfarlandNode != null)
            {
                value.Mcfarland = Read_RequestResult_TestOrder_Test_Result_Value_Mcfarland(mcfarlandNode);
            }

            return value;
        }

        /// <summary>
        /// Confidence code, confidence, bio number and probability are kept as raw text with no
        /// numeric parsing; significantTaxon is required.
        /// </summary>
        private MylaFtpDataItemRrToTeReVaId Read_RequestResult_TestOrder_Test_Result_Value_Identification(XmlNode identificationNode)
        {
            var id = new MylaFtpDataItemRrToTeReVaId()
            {
                IdentificationConfidenceCode = ReadNodeStringValueByNodeName(identificationNode, "identificationConfidenceCode"),
                IdentificationConfidence = ReadNodeStringValueByNodeName(identificationNode, "identificationConfidence"),
                BioNumber = ReadNodeStringValueByNodeName(identificationNode, "bioNumber"),
                Probability = ReadNodeStringValueByNodeName(identificationNode, "probability"),
            };
            XmlNode significantTaxonNode = identificationNode.SelectSingleNode("significantTaxon");
            if (significantTaxonNode == null)
            {
                throw new Exception("XML 数据文件中的 resultRequest/testOrder/test/result/value/identification/significantTaxon 节点丢失，无法解析！");
            }
            id.SignificantTaxon = Read_RequestResult_TestOrder_Test_Result_Value_Identification_SignificantTaxon(significantTaxonNode);
            return id;
        }

        private MylaFtpDataItemRrToTeReVaIdSt Read_RequestResult_TestOrder_Test_Result_Value_Identification_SignificantTaxon(XmlNode significantTaxon)
        {
            var r = new MylaFtpDataItemRrToTeReVaIdSt()
            {
                Code = ReadNodeStringValueByNodeName(significantTaxon, "code"),
                Name = ReadNodeStringValueByNodeName(significantTaxon, "name")
            };
            // LocalName is seeded with the name from the file, so right after parsing it equals
            // Name.
            r.LocalName = r.Name;
            return r;
        }

        /// <summary>
        /// Antibiotics is assigned only when at least one antibiotic child exists, and entries keep
        /// document order; with none, this method does not touch the property.
        /// </summary>
        private MylaFtpDataItemRrToTeReVaAs Read_RequestResult_TestOrder_Test_Result_Value_Ast(XmlNode astNode)
        {
            var ast = new MylaFtpDataItemRrToTeReVaAs();
            XmlNodeList antibioticNodes = astNode.SelectNodes("antibiotic");
            if (antibioticNodes.Count > 0)
            {
                ast.Antibiotics = new List<MylaFtpDataItemRrToTeReVaAsAn>();
                foreach (var item in antibioticNodes)
                {
                    // A foreach over XmlNodeList with var yields object, hence the cast back to
                    // XmlNode.
                    var r = Read_RequestResult_TestOrder_Test_Result_Value_Ast_Antibiotic(item as XmlNode);
                    ast.Antibiotics.Add(r);
                }
            }
            return ast;
        }

        /// <summary>
        /// The three drug flags go through the boolean reader, so each is null unless its text is
        /// true or false; category and nonExpertCategory stay raw strings.
        /// </summary>
        private MylaFtpDataItemRrToTeReVaAsAn Read_RequestResult_TestOrder_Test_Result_Value_Ast_Antibiotic(XmlNode antibioticNode)
        {
            var ant = new MylaFtpDataItemRrToTeReVaAsAn()
            {
                SuppressedDrug = ReadNodeBooleanValueByNodeName(antibioticNode, "suppressedDrug"),
                DeducedDrug = ReadNodeBooleanValueByNodeName(antibioticNode, "deducedDrug"),
                DisabledWithCommentDrug = ReadNodeBooleanValueByNodeName(antibioticNode, "disabledWithCommentDrug"),
                Code = ReadNodeStringValueByNodeName(antibioticNode, "code"),
                Name = ReadNodeStringValueByNodeName(antibioticNode, "name"),
                Category = ReadNodeStringValueByNodeName(antibioticNode, "category"),
                NonExpertCategory = ReadNodeStringValueByNodeName(antibioticNode, "nonExpertCategory")
            };
            // As with the taxon, LocalName starts as a copy of Name.
            ant.LocalName = ant.Name;

            // highMic is optional; when present, its MIC sign and value are kept as separate
            // strings with no numeric conversion.
            XmlNode highMicNode = antibioticNode.SelectSingleNode("highMic");
            if (highMicNode != null)
            {
                ant.HighMic = Read_RequestResult_TestOrder_Test_Result_Value_Ast_Antibiotic_HighMic(highMicNode);
            }

            return ant;
        }
        private MylaFtpDataItemRrToTeReVaAsAnHi Read_RequestResult_TestOrder_Test_Result_Value_Ast_Antibiotic_HighMic(XmlNode highMicNode)
        {
            return new MylaFtpDataItemRrToTeReVaAsAnHi()
            {
                MicSign = ReadNodeStringValueByNodeName(highMicNode, "micSign"),
                MicValue = ReadNodeStringValueByNodeName(highMicNode, "micValue"),
                SuppressedMic = ReadNodeBooleanValueByNodeName(highMicNode, "suppressedMic")
            };
        }

        /// <summary>
        /// expertConfidence is taken straight from the element's text, so an empty element gives an
        /// empty string and a missing one leaves the property unset.
        /// </summary>
        private MylaFtpDataItemRrToTeReVaEx Read_RequestResult_TestOrder_Test_Result_Value_ExpertFinding(XmlNode expertFindingNode)
        {
            var exp = new MylaFtpDataItemRrToTeReVaEx();
            XmlNode expertConfidenceNode = expertFindingNode.SelectSingleNode("expertConfidence");
            if (expertConfidenceNode != null)
            {
                exp.ExpertConfidence = expertConfidenceNode.InnerText;
            }
            XmlNodeList resistanceMechanismNodes = expertFindingNode.SelectNodes("resistanceMechanism");
            // ResistanceMechanisms is assigned only when at least one mechanism exists, each read
            // in document order.
            if (resistanceMechanismNodes.Count > 0)
            {
                exp.ResistanceMechanisms = new List<MylaFtpDataItemRrToTeReVaExRe>();
                foreach (XmlNode item in resistanceMechanismNodes)
                {
                    var r = Read_RequestResult_TestOrder_Test_Result_Value_ExpertFinding_ResistanceMechanism(item);
                    exp.ResistanceMechanisms.Add(r);
                }
            }
            return exp;
        }

        private MylaFtpDataItemRrToTeReVaExRe Read_RequestResult_TestOrder_Test_Result_Value_ExpertFinding_ResistanceMechanism(XmlNode item)
        {
            var mc = new MylaFtpDataItemRrToTeReVaExRe();
            XmlNode drugFamilyNode = item.SelectSingleNode("drugFamily");
            if (drugFamilyNode != null)
            {
                mc.DrugFamily = drugFamilyNode.InnerText;
            }
            // Every phenotype child adds its text, so order and duplicates are kept; with none,
            // Phenotypes is not assigned.
            XmlNodeList phenotypeNodes = item.SelectNodes("phenotype");
            if (phenotypeNodes.Count > 0)
            {
                mc.Phenotypes = new List<string>();
                foreach (XmlNode pItem in phenotypeNodes)
                {
                    mc.Phenotypes.Add(pItem.InnerText);
                }
            }
            return mc;
        }

        /// <summary>
        /// The McFarland value and its range bounds remain strings, so nothing here checks that the
        /// value lies between min and max.
        /// </summary>
        private MylaFtpDataItemRrToTeReVaMc Read_RequestResult_TestOrder_Test_Result_Value_Mcfarland(XmlNode mcfarlandNode)
        {
            return new MylaFtpDataItemRrToTeReVaMc()
            {
                McfarlandValue = ReadNodeStringValueByNodeName(mcfarlandNode, "mcfarlandValue"),
                McfarlandRangeMin = ReadNodeStringValueByNodeName(mcfarlandNode, "mcfarlandRangeMin"),
                McfarlandRangeMax = ReadNodeStringValueByNodeName(mcfarlandNode, "mcfarlandRangeMax")
            };
        }

        /// <summary>
        /// bmxResultData holds only an optional disposable; without one, an empty object is still
        /// returned.
        /// </summary>
        private MylaFtpDataItemRrToTeReBm Read_RequestResult_TestOrder_Test_Result_BmxResultData(XmlNode bmxResultDataNode)
        {
            var bmx = new MylaFtpDataItemRrToTeReBm();
            XmlNode disposableNode = bmxResultDataNode.SelectSingleNode("disposable");
            if (disposableNode != null)
            {
                bmx.Disposable = Read_RequestResult_TestOrder_Test_Result_BmxResultData_Disposable(disposableNode);
            }
            return bmx;
        }

        /// <summary>
        /// expirationDate is a date and the start and final times are date-times, parsed with the
        /// same padding and null rules as elsewhere.
        /// </summary>
        private MylaFtpDataItemRrToTeReBmDi Read_RequestResult_TestOrder_Test_Result_BmxResultData_Disposable(XmlNode disposableNode)
        {
            MylaFtpDataItemRrToTeReBmDi disposable = new MylaFtpDataItemRrToTeReBmDi()
            {
                DisposableType = ReadNodeStringValueByNodeName(disposableNode, "disposableType"),
                Reference = ReadNodeStringValueByNodeName(disposableNode, "reference"),
                DisposableIdentifier = ReadNodeStringValueByNodeName(disposableNode, "disposableIdentifier"),
                LotNumber = ReadNodeStringValueByNodeName(disposableNode, "lotNumber"),
                ExpirationDate = ReadNodeDateValueByNodeName(disposableNode, "expirationDate"),
                DisposableStartDateTime = ReadNodeDateTimeValueByNodeName(disposableNode, "disposableStartDateTime"),
                DisposableFinalDateTime = ReadNodeDateTimeValueByNodeName(disposableNode, "disposableFinalDateTime"),
                DisposableSetupTechnologistName = ReadNodeStringValueByNodeName(disposableNode, "disposableSetupTechnologistName"),
                DisposableSetupTechnologistText = ReadNodeStringValueByNodeName(disposableNode, "disposableSetupTechnologistText"),
            };
            // When disposableSetupTechnologistName is missing or empty, the name falls back to the
            // text of a disposableSetupTechnologist element, which may itself be missing and give
            // null.
            if (string.IsNullOrEmpty(disposable.DisposableSetupTechnologistName))
            {
                disposable.DisposableSetupTechnologistName = ReadNodeStringValueByNodeName(disposableNode, "disposableSetupTechnologist");
            }

            return disposable;
        }

        #endregion 内容XML解析
    }
}
