using System;
using System.Collections.Generic;
using Elledex.InstrumentConnector.Models;
using Newtonsoft.Json;

namespace Elledex.InstrumentConnector.BioMerieux.Vitek2FTP.Models
{
    /// <summary>
    /// Carries no members of its own; everything comes from DataItemV01.
    /// </summary>
    public class Vitek2ComDataModel : DataItemV01
    {
    }


    /// <summary>
    /// 定义了从 ftp 解析得到的数据模型，参考HL7 ORUR01 (Observation Result Unsolicited Response)
    /// </summary>
    public class Vitek2FtpDataModel
    {
        /// <summary>
        /// Both parts are created up front so a parser can fill nested fields without null checks.
        /// The same applies to every constructor below.
        /// </summary>
        public Vitek2FtpDataModel()
        {
            Header = new Vitek2FtpDataItemHe();
            RequestResult = new Vitek2FtpDataItemRr();
        }

        /// <summary>
        /// HL7 : MSH Segment
        /// HL7 2.5 : 2.8.12 MSH-Message header
        /// </summary>
        public Vitek2FtpDataItemHe Header { get; set; }

        /// <summary>
        /// HL7 : PATIENT_RESULT Group
        /// HL7 2.5 : 10.2.3.6 ORU/ACK-Patient result order group (observation)
        /// </summary>
        public Vitek2FtpDataItemRr RequestResult { get; set; }
    }

    /// <summary>
    /// Shared comment shape used for patient, specimen and user comments.
    /// </summary>
    public class Vitek2FtpDataItemComment
    {
        public string Code { get; set; }
        public string Text { get; set; }
        public string Source { get; set; }

        /// <summary>
        /// M/Main Comment. S/Sub Comment.
        /// </summary>
        public string Type { get; set; }
    }

    /// <summary>
    /// HL7 2.5 : 2.8.12 MSH-Message header
    /// </summary>
    public class Vitek2FtpDataItemHe
    {
        public string SenderName { get; set; }
        public string ProcessingIdentifier { get; set; }
        public string Version { get; set; }
        /// <summary>
        /// Null when the message carries no usable timestamp. The other nullable dates below behave
        /// the same way.
        /// </summary>
        public DateTime? DateTime { get; set; }
        public string InstrumentName { get; set; }
        public string SerialNumber { get; set; }
    }

    /// <summary>
    /// HL7 2.5 : ORUR01.PATIENT_RESULT
    /// </summary>
    public class Vitek2FtpDataItemRr
    {
        /// <summary>
        /// Holds one patient block and one order per model, so a message with several orders needs
        /// several models.
        /// </summary>
        public Vitek2FtpDataItemRr()
        {
            PatientInformation = new Vitek2FtpDataItemRrPi();
            TestOrder = new Vitek2FtpDataItemRrTo();
        }

        /// <summary>
        /// HL7 : PATIENT Group
        /// </summary>
        public Vitek2FtpDataItemRrPi PatientInformation { get; set; }

        /// <summary>
        /// HL7 : ORDER_OBSERVATION Group
        /// </summary>
        public Vitek2FtpDataItemRrTo TestOrder { get; set; }
    }


    /// <summary>
    /// HL7 2.5 : ORUR01.PATIENT
    /// </summary>
    public class Vitek2FtpDataItemRrPi
    {
        public Vitek2FtpDataItemRrPi()
        {
            Comment = new Vitek2FtpDataItemComment();
        }


        /// <summary>
        /// PID.02 Patient ID
        /// </summary>
        public string PatientIdentifier { get; set; }

        public string LastName { get; set; }


        public Vitek2FtpDataItemComment Comment { get; set; }


        /// <summary>
        /// Plain strings with no format rule applied here; empty or null means the field was
        /// absent.
        /// </summary>
        public string PatientVisitNumber { get; set; }

        public string PhysicianIdentifier { get; set; }

        public string PhysicianName { get; set; }

        /// <summary>
        /// PV1.03/PointOfCare : [0]
        /// </summary>
        public string Location { get; set; }

        /// <summary>
        /// PV1.03/PointOfCare + PV1.03/ROOM : [0]+[1]
        /// </summary>
        public string LocationText { get; set; }
    }

    /// <summary>
    /// HL7 2.5 : ORUR01.ORDER_OBSERVATION
    /// </summary>
    public class Vitek2FtpDataItemRrTo
    {
        /// <summary>
        /// Holds a single specimen and a single test; repeated observations are not stored on this
        /// object.
        /// </summary>
        public Vitek2FtpDataItemRrTo()
        {
            Specimen = new Vitek2FtpDataItemRrToSp();
            Test = new Vitek2FtpDataItemRrToTe();
        }


        /// <summary>
        /// ORC.03 = "LIS Isolate Num."
        /// </summary>
        public string IsolateNumber { get; set; }

        /// <summary>
        /// ORC.03 id
        /// </summary>
        public string IsolateRelativeIdentifier { get; set; }

        /// <summary>
        /// HL7 : SPECIMEN Group
        /// Start Area
        /// </summary>
        public Vitek2FtpDataItemRrToSp Specimen { get; set; }

        /// <summary>
        /// HL7 : OBSERVATION Group
        /// Start Test
        /// </summary>
        public Vitek2FtpDataItemRrToTe Test { get; set; }
    }

    /// <summary>
    /// Start Area
    /// HL7 2.5 : ORUR01.SPECIMEN
    /// </summary>
    public class Vitek2FtpDataItemRrToSp
    {
        public Vitek2FtpDataItemRrToSp()
        {
            Comment = new Vitek2FtpDataItemComment();
        }

        /// <summary>
        /// Specimen identifiers are kept as text, so leading zeros survive.
        /// </summary>
        public string SpecimenIdentifier { get; set; }
        public string SpecimenRelativeIdentifier { get; set; }

        /// <summary>
        /// SPM.17.[0]
        /// </summary>
        public DateTime? CollectedDateTime { get; set; }

        /// <summary>
        /// SPM.4.[0]
        /// </summary>
        public string SpecimenType { get; set; }
        /// <summary>
        /// SPM.4.[1]
        /// </summary>
        public string SpecimenTypeText { get; set; }

        /// <summary>
        /// SPM.8.[0]
        /// </summary>
        public string SpecimenSource { get; set; }
        /// <summary>
        /// SPM.8.[1]
        /// </summary>
        public string SpecimenSourceText { get; set; }

        public Vitek2FtpDataItemComment Comment { get; set; }
    }

    /// <summary>
    /// Start Test
    /// HL7 2.5 : ORUR01.OBSERVATION
    /// </summary>
    public class Vitek2FtpDataItemRrToTe
    {
        /// <summary>
        /// Result always exists after construction. Which part of Result.Value is filled depends on
        /// the result type.
        /// </summary>
        public Vitek2FtpDataItemRrToTe()
        {
            UniversalIdentifier = new Vitek2FtpDataItemRrToTeUi();
            Result = new Vitek2FtpDataItemRrToTeRe();
        }

        /// <summary>
        /// OBX.03.[0]
        /// </summary>
        public Vitek2FtpDataItemRrToTeUi UniversalIdentifier { get; set; }

        /// <summary>
        /// OBX.05.[0]. If it's ResultValueType == "MCF" then Value.Mcfarland.McfarlandValue; 
        /// else if it's ResultValueType == "AST" then Value.Ast.Antibiotics[i]....
        /// </summary>
        public Vitek2FtpDataItemRrToTeRe Result { get; set; }
    }

    /// <summary>
    /// OBX.11.[0] : HL7 2.5 : 0085 Observation Result Status
    /// </summary>
    public class Vitek2FtpDataItemRrToTeRe
    {
        /// <summary>
        /// UserComment, BmxResultData and Value are never null on a new instance, though a setter
        /// can still assign null.
        /// </summary>
        public Vitek2FtpDataItemRrToTeRe()
        {
            UserComment = new Vitek2FtpDataItemRrToTeReUc();
            BmxResultData = new Vitek2FtpDataItemRrToTeReBm();
            Value = new Vitek2FtpDataItemRrToTeReVa();
        }

        /// <summary>
        /// OBX.11.[0]. HL7 2.5 : 0085 Observation Result Status
        /// </summary>
        public string ResultStatus { get; set; }
        /// <summary>
        /// OBX.11.[0] is text.
        /// </summary>
        public string ResultStatusText { get; set; }

        /// <summary>
        /// OBX.12.[0]
        /// </summary>
        public DateTime? StartDateTime { get; set; }

        /// <summary>
        /// OBX.14.[0]
        /// </summary>
        public DateTime? ResultDateTime { get; set; }


        public Vitek2FtpDataItemRrToTeReUc UserComment { get; set; }

        public Vitek2FtpDataItemRrToTeReBm BmxResultData { get; set; }

        public Vitek2FtpDataItemRrToTeReVa Value { get; set; }
    }

    /// <summary>
    /// HL7 2.5 : ORUR01.OBSERVATION
    /// </summary>
    public class Vitek2FtpDataItemRrToTeReBm
    {
        public Vitek2FtpDataItemRrToTeReBm()
        {
            Disposable = new Vitek2FtpDataItemRrToTeReBmDi();
        }

        /// <summary>
        /// Underlying Segments TODEND
        /// </summary>
        public Vitek2FtpDataItemRrToTeReBmDi Disposable { get; set; }
    }

    /// <summary>
    /// HL7 2.5 : ORUR01.OBSERVATION.TOD
    /// </summary>
    public class Vitek2FtpDataItemRrToTeReBmDi
    {
        /// <summary>
        /// TOD.04 = Panel/organism selection
        /// </summary>
        public string DisposableType { get; set; }
        /// <summary>
        /// TOD.08 = Reference, Disposable lot #
        /// </summary>
        public string Reference { get; set; }
        /// <summary>
        /// TOD.05 = Disposable barcode
        /// </summary>
        public string DisposableIdentifier { get; set; }
        /// <summary>
        /// TOD.09 = Lot #, Disposable lot #
        /// </summary>
        public string LotNumber { get; set; }
        /// <summary>
        /// TOD.29 = Expiration date 
        /// (Software use only. The expiration date of card. If there is no date present, 
        /// value defaults to unknown state where card is still present
        /// </summary>
        public DateTime? ExpirationDate { get; set; }
        /// <summary>
        /// TOD.19 = TimeWellFilledActual, Disposable was filled by operator 
        /// and transferred to AMS or BacTAL IS2
        /// </summary>
        public DateTime? DisposableStartDateTime { get; set; }
        /// <summary>
        /// TOD.20 = Time Well Filled Recommended (Last Operator Interaction )
        /// </summary>
        public DateTime? DisposableFinalDateTime { get; set; }
        /// <summary>
        /// TOD.35 = Disposable Technologist Fill
        /// </summary>
        public string DisposableSetupTechnologistName { get; set; }
        /// <summary>
        /// TOD.35.Text = Disposable Technologist Fill
        /// </summary>
        public string DisposableSetupTechnologistText { get; set; }
    }

    public class Vitek2FtpDataItemRrToTeReUc
    {
        public Vitek2FtpDataItemRrToTeReUc()
        {
            Comment = new Vitek2FtpDataItemComment();
        }

        public Vitek2FtpDataItemComment Comment { get; set; }
    }

    /// <summary>
    /// HL7 2.5 : ORUR01.OBSERVATION
    /// </summary>
    public class Vitek2FtpDataItemRrToTeReVa
    {
        public Vitek2FtpDataItemRrToTeReVa()
        {
            // All four result kinds are created even though one message usually fills only one;
            // check content rather than null to tell which applies.
            Identification = new Vitek2FtpDataItemRrToTeReVaId();
            Mcfarland = new Vitek2FtpDataItemRrToTeReVaMc();
            Ast = new Vitek2FtpDataItemRrToTeReVaAs();
            ExpertFinding = new Vitek2FtpDataItemRrToTeReVaEx();
        }

        public Vitek2FtpDataItemRrToTeReVaId Identification { get; set; }
        public Vitek2FtpDataItemRrToTeReVaMc Mcfarland { get; set; }
        public Vitek2FtpDataItemRrToTeReVaAs Ast { get; set; }
        public Vitek2FtpDataItemRrToTeReVaEx ExpertFinding { get; set; }
    }

    public class Vitek2FtpDataItemRrToTeReVaAs
    {
        public Vitek2FtpDataItemRrToTeReVaAs()
        {
            // An empty list means no susceptibility results, not missing data.
            Antibiotics = new List<Vitek2FtpDataItemRrToTeReVaAsAn>();
        }

        public List<Vitek2FtpDataItemRrToTeReVaAsAn> Antibiotics { get; set; }
    }

    public class Vitek2FtpDataItemRrToTeReVaAsAn
    {
        public Vitek2FtpDataItemRrToTeReVaAsAn()
        {
            HighMic = new Vitek2FtpDataItemRrToTeReVaAsAnHi();
        }

        /// <summary>
        /// AST.14.[0] = Suppressed Drug
        /// </summary>
        public bool? SuppressedDrug { get; set; }
        /// <summary>
        /// AST.18.[0] = Drug Deducted Flag
        /// </summary>
        public bool? DeducedDrug { get; set; }
        /// <summary>
        /// AST.14.[1] = Suppressed Drug
        /// </summary>
        public bool? DisabledWithCommentDrug { get; set; }
        /// <summary>
        /// AST.03.[0]
        /// </summary>
        public string Code { get; set; }
        /// <summary>
        /// AST.03.[1]
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Not filled from the message itself; kept next to Name for a locally mapped label.
        /// </summary>
        public string LocalName { get; set; }
        public Vitek2FtpDataItemRrToTeReVaAsAnHi HighMic { get; set; }

        /// <summary>
        /// AST.13.[0] = Interpretive Category
        /// </summary>
        public string Category { get; set; }
        /// <summary>
        /// AST.14.[2]. Note: As per MIC guideline.
        /// </summary>
        public string NonExpertCategory { get; set; }
    }

    public class Vitek2FtpDataItemRrToTeReVaAsAnHi
    {
        /// <summary>
        /// AST.17.[0] =  Mic Operator
        /// </summary>
        public string MicSign { get; set; }
        /// <summary>
        /// AST.17.[1] =  Mic Value
        /// </summary>
        public string MicValue { get; set; }
        /// <summary>
        /// Plain concatenation with no separator, e.g. "&lt;=" + "0.5" gives "&lt;=0.5". A null
        /// part counts as empty, so a missing sign gives just the value.
        /// </summary>
        public string FullMicValue { get { return MicSign + MicValue; } }

        /// <summary>
        /// AST.14.[3] = Suppressed Mic
        /// </summary>
        public bool? SuppressedMic { get; set; }
    }

    public class Vitek2FtpDataItemRrToTeReVaEx
    {
        public Vitek2FtpDataItemRrToTeReVaEx()
        {
            // Empty when no resistance mechanism is reported.
            ResistanceMechanisms = new List<Vitek2FtpDataItemRrToTeReVaExRe>();
        }

        /// <summary>
        /// OBR.1 expert.[2].[0] = Expert Confidence Text
        /// </summary>
        public string ExpertConfidence { get; set; }

        /// <summary>
        /// For each Resistance Mechanism
        /// </summary>
        public List<Vitek2FtpDataItemRrToTeReVaExRe> ResistanceMechanisms { get; set; }
    }

    /// <summary>
    /// For each Resistance Mechanism
    /// </summary>
    public class Vitek2FtpDataItemRrToTeReVaExRe
    {
        public Vitek2FtpDataItemRrToTeReVaExRe()
        {
            // Starts empty; a mechanism can carry any number of phenotype strings, including none.
            Phenotypes = new List<string>();
        }

        /// <summary>
        /// OBX.1 expert.[1].[0]
        /// </summary>
        public string DrugFamily { get; set; }

        public List<string> Phenotypes { get; set; }
    }

    /// <summary>
    /// HL7 2.5 : ORUR01.OBSERVATION.ORD
    /// </summary>
    public class Vitek2FtpDataItemRrToTeReVaId
    {
        public Vitek2FtpDataItemRrToTeReVaId()
        {
            SignificantTaxon = new Vitek2FtpDataItemRrToTeReVaIdSt();
            SignificantTaxonModifier = new Vitek2FtpDataItemRrToTeReVaIdStm();
        }

        public string IdentificationConfidence { get; set; }
        public string BioNumber { get; set; }
        /// <summary>
        /// Probability is kept as received text, not parsed as a number.
        /// </summary>
        public string Probability { get; set; }


        public Vitek2FtpDataItemRrToTeReVaIdSt SignificantTaxon { get; set; }
        public Vitek2FtpDataItemRrToTeReVaIdStm SignificantTaxonModifier { get; set; }
    }

    /// <summary>
    /// ORD.06 Organism Identified Flag Text.[0]
    /// </summary>
    public class Vitek2FtpDataItemRrToTeReVaIdSt
    {
        public string Code { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// LocalName is not filled from the message; kept next to Name for a locally mapped label.
        /// </summary>
        public string LocalName { get; set; }
    }

    /// <summary>
    /// Taxon/Biotype/Pattern Comment
    /// </summary>
    public class Vitek2FtpDataItemRrToTeReVaIdStm
    {
        public string Code { get; set; }
        public string Text { get; set; }
    }

    public class Vitek2FtpDataItemRrToTeReVaMc
    {
        /// <summary>
        /// All McFarland values are kept as raw strings, so range checks must parse them first.
        /// </summary>
        public string McfarlandValue { get; set; }
        public string McfarlandRangeMin { get; set; }
        public string McfarlandRangeMax { get; set; }
    }

    /// <summary>
    /// HL7 2.5 : 2.16.133 OBR-Observation request .3.[0]
    /// </summary>
    public class Vitek2FtpDataItemRrToTeUi
    {
        /// <summary>
        /// OBR.2.[0]
        /// </summary>
        public string TestIdentifier { get; set; }
        /// <summary>
        /// OBR.2.[1]
        /// </summary>
        public string TestName { get; set; }
    }
}
