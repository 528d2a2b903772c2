/*
 * Describes one result record as a tree of plain objects. A header sits beside a request/result
 * section that holds patient information and a test order. The test order has one specimen and a
 * list of tests, and each test carries a result with status, disposable data and values for
 * identification, McFarland, AST antibiotics and expert findings. Constructors create every nested
 * object and list up front, so a new tree can be filled without null checks on those members.
 * Strings, dates and flags start null, and nothing here parses or validates.
 */
using System;
using System.Collections.Generic;

namespace Elledex.InstrumentConnector.BioMerieux.MylaFTP.Models;

/// <summary>
/// Root of the tree: the constructor creates both sections, so code can set Header.SenderName on a
/// new instance without creating Header first.
/// </summary>
public class MylaFtpDataModel
{
    public MylaFtpDataModel()
    {
        Header = new MylaFtpDataItemHe();
        RequestResult = new MylaFtpDataItemRr();
    }

    public MylaFtpDataItemHe Header { get; set; }

    public MylaFtpDataItemRr RequestResult { get; set; }
}

/// <summary>
/// Shared comment shape, used by the patient information, the specimen and each result's
/// UserComment, so a change here affects all three.
/// </summary>
public class MylaFtpDataItemComment
{
    public string Code { get; set; }

    public string Text { get; set; }

    public string Source { get; set; }

    public string Type { get; set; }
}

public class MylaFtpDataItemHe
{
    public string SenderName { get; set; }

    public string ProcessingIdentifier { get; set; }

    public string Version { get; set; }

    /// <summary>
    /// Nullable, so a missing timestamp stays null instead of DateTime.MinValue.
    /// </summary>
    public DateTime? DateTime { get; set; }

    public string InstrumentName { get; set; }

    public string SerialNumber { get; set; }
}

/// <summary>
/// Links the patient section to the test order, and the constructor creates both of them empty.
/// </summary>
public class MylaFtpDataItemRr
{
    public MylaFtpDataItemRr()
    {
        PatientInformation = new MylaFtpDataItemRrPi();
        TestOrder = new MylaFtpDataItemRrTo();
    }

    public MylaFtpDataItemRrPi PatientInformation { get; set; }

    public MylaFtpDataItemRrTo TestOrder { get; set; }
}

public class MylaFtpDataItemRrPi
{
    public MylaFtpDataItemRrPi()
    {
        Comment = new MylaFtpDataItemComment();
    }

    public string PatientIdentifier { get; set; }

    public string LastName { get; set; }

    public DateTime? Birthdate { get; set; }

    public string Sex { get; set; }

    public MylaFtpDataItemComment Comment { get; set; }

    public string PatientVisitNumber { get; set; }

    public string PhysicianIdentifier { get; set; }
    public string PhysicianName { get; set; }

    public DateTime? AdmissionDate { get; set; }
    public DateTime? DischargeDate { get; set; }

    public string Location { get; set; }
    public string LocationText { get; set; }

    public string HospitalService { get; set; }
    public string HospitalServiceText { get; set; }

    public string HospitalInstitution { get; set; }
    public string HospitalInstitutionText { get; set; }
}

/// <summary>
/// One test order holds a single specimen and any number of tests, and Tests starts as an empty
/// list rather than null.
/// </summary>
public class MylaFtpDataItemRrTo
{
    public MylaFtpDataItemRrTo()
    {
        Specimen = new MylaFtpDataItemRrToSp();
        Tests = new List<MylaFtpDataItemRrToTe>();
    }

    public string IsolateNumber { get; set; }

    public string IsolateRelativeIdentifier { get; set; }

    public MylaFtpDataItemRrToSp Specimen { get; set; }

    public IList<MylaFtpDataItemRrToTe> Tests { get; set; }
}

public class MylaFtpDataItemRrToSp
{
    public MylaFtpDataItemRrToSp()
    {
        Comment = new MylaFtpDataItemComment();
    }

    public string SpecimenIdentifier { get; set; }

    public string SpecimenRelativeIdentifier { get; set; }

    public DateTime? CollectedDateTime { get; set; }
    public DateTime? ReceivedDateTime { get; set; }

    public string SpecimenType { get; set; }
    public string SpecimenTypeText { get; set; }

    public string SpecimenSource { get; set; }
    public string SpecimenSourceText { get; set; }

    public MylaFtpDataItemComment Comment { get; set; }
}

/// <summary>
/// Each test pairs its identifier block with one result and records the instrument that produced
/// it.
/// </summary>
public class MylaFtpDataItemRrToTe
{
    public MylaFtpDataItemRrToTe()
    {
        UniversalIdentifier = new MylaFtpDataItemRrToTeUi();
        Result = new MylaFtpDataItemRrToTeRe();
    }

    public MylaFtpDataItemRrToTeUi UniversalIdentifier { get; set; }

    public MylaFtpDataItemRrToTeRe Result { get; set; }

    public string InstrumentName { get; set; }
    public string InstrumentType { get; set; }
    public string InstrumentSerialNumber { get; set; }
}

/// <summary>
/// Result of one test: a status code with its text, two timestamps, a user comment, disposable data
/// and the measured values.
/// </summary>
public class MylaFtpDataItemRrToTeRe
{
    public MylaFtpDataItemRrToTeRe()
    {
        UserComment = new MylaFtpDataItemRrToTeReUc();
        BmxResultData = new MylaFtpDataItemRrToTeReBm();
        Value = new MylaFtpDataItemRrToTeReVa();
    }

    public string ResultStatus { get; set; }
    public string ResultStatusText { get; set; }

    public DateTime? StartDateTime { get; set; }
    public DateTime? ResultDateTime { get; set; }

    public MylaFtpDataItemRrToTeReUc UserComment { get; set; }

    public MylaFtpDataItemRrToTeReBm BmxResultData { get; set; }

    public MylaFtpDataItemRrToTeReVa Value { get; set; }
}

/// <summary>
/// Wraps a single Disposable entry and holds no other data at this level.
/// </summary>
public class MylaFtpDataItemRrToTeReBm
{
    public MylaFtpDataItemRrToTeReBm()
    {
        Disposable = new MylaFtpDataItemRrToTeReBmDi();
    }

    public MylaFtpDataItemRrToTeReBmDi Disposable { get; set; }
}

public class MylaFtpDataItemRrToTeReBmDi
{
    public string DisposableType { get; set; }

    public string Reference { get; set; }

    public string DisposableIdentifier { get; set; }

    public string LotNumber { get; set; }

    public DateTime? ExpirationDate { get; set; }

    public DateTime? DisposableStartDateTime { get; set; }

    public DateTime? DisposableFinalDateTime { get; set; }

    public string DisposableSetupTechnologistName { get; set; }
    public string DisposableSetupTechnologistText { get; set; }
}

public class MylaFtpDataItemRrToTeReUc
{
    public MylaFtpDataItemRrToTeReUc()
    {
        Comment = new MylaFtpDataItemComment();
    }

    public MylaFtpDataItemComment Comment { get; set; }
}

/// <summary>
/// Groups the four kinds of value a result can carry. All four objects exist on a new instance, so
/// whether a kind is empty must be judged from its fields, not from null.
/// </summary>
public class MylaFtpDataItemRrToTeReVa
{
    public MylaFtpDataItemRrToTeReVa()
    {
        Identification = new MylaFtpDataItemRrToTeReVaId();
        Mcfarland = new MylaFtpDataItemRrToTeReVaMc();
        Ast = new MylaFtpDataItemRrToTeReVaAs();
        ExpertFinding = new MylaFtpDataItemRrToTeReVaEx();
    }

    public MylaFtpDataItemRrToTeReVaId Identification { get; set; }

    public MylaFtpDataItemRrToTeReVaMc Mcfarland { get; set; }

    public MylaFtpDataItemRrToTeReVaAs Ast { get; set; }

    public MylaFtpDataItemRrToTeReVaEx ExpertFinding { get; set; }
}

/// <summary>
/// AST data is a list of per-antibiotic entries that starts empty.
/// </summary>
public class MylaFtpDataItemRrToTeReVaAs
{
    public MylaFtpDataItemRrToTeReVaAs()
    {
        Antibiotics = new List<MylaFtpDataItemRrToTeReVaAsAn>();
    }

    public List<MylaFtpDataItemRrToTeReVaAsAn> Antibiotics { get; set; }
}

public class MylaFtpDataItemRrToTeReVaAsAn
{
    public MylaFtpDataItemRrToTeReVaAsAn()
    {
        HighMic = new MylaFtpDataItemRrToTeReVaAsAnHi();
    }

    /// <summary>
    /// These flags are bool?, so an unset flag (null) can be told apart from an explicit false.
    /// </summary>
    public bool? SuppressedDrug { get; set; }

    public bool? DeducedDrug { get; set; }

    public bool? DisabledWithCommentDrug { get; set; }

    public string Code { get; set; }

    public string Name { get; set; }

    public string LocalName { get; set; }

    public MylaFtpDataItemRrToTeReVaAsAnHi HighMic { get; set; }

    public string Category { get; set; }

    public string NonExpertCategory { get; set; }

    /// <summary>
    /// Nullable int, so a missing value stays null rather than 0.
    /// </summary>
    public int? Diamter { get; set; }
}

public class MylaFtpDataItemRrToTeReVaAsAnHi
{
    public string MicSign { get; set; }

    public string MicValue { get; set; }

    /// <summary>
    /// Computed from MicSign and MicValue on every read and has no setter. For MicSign "&lt;=" and
    /// MicValue "0.5" it returns "&lt;=0.5". A null part adds nothing, so a null sign yields just
    /// "0.5".
    /// </summary>
    public string FullMicValue { get { return MicSign + MicValue; } }

    public bool? SuppressedMic { get; set; }
}

/// <summary>
/// Holds the expert confidence text and a list of resistance mechanisms that starts empty.
/// </summary>
public class MylaFtpDataItemRrToTeReVaEx
{
    public MylaFtpDataItemRrToTeReVaEx()
    {
        ResistanceMechanisms = new List<MylaFtpDataItemRrToTeReVaExRe>();
    }

    public string ExpertConfidence { get; set; }

    public List<MylaFtpDataItemRrToTeReVaExRe> ResistanceMechanisms { get; set; }
}

/// <summary>
/// One resistance mechanism: a drug family and the phenotypes recorded for it, with Phenotypes
/// starting as an empty list.
/// </summary>
public class MylaFtpDataItemRrToTeReVaExRe
{
    public MylaFtpDataItemRrToTeReVaExRe()
    {
        Phenotypes = new List<string>();
    }

    public string DrugFamily { get; set; }

    public List<string> Phenotypes { get; set; }
}

/// <summary>
/// Identification values, Probability included, are kept as strings, so no number parsing happens
/// here. The constructor creates both taxon objects.
/// </summary>
public class MylaFtpDataItemRrToTeReVaId
{
    public MylaFtpDataItemRrToTeReVaId()
    {
        SignificantTaxon = new MylaFtpDataItemRrToTeReVaIdSt();
        SignificantTaxonModifier = new MylaFtpDataItemRrToTeReVaIdStm();
    }

    public string IdentificationConfidenceCode { get; set; }

    public string IdentificationConfidence { get; set; }

    public string BioNumber { get; set; }

    public string Probability { get; set; }

    public MylaFtpDataItemRrToTeReVaIdSt SignificantTaxon { get; set; }

    public MylaFtpDataItemRrToTeReVaIdStm SignificantTaxonModifier { get; set; }
}

public class MylaFtpDataItemRrToTeReVaIdSt
{
    public string Code { get; set; }
    public string Name { get; set; }
    public string LocalName { get; set; }
}

public class MylaFtpDataItemRrToTeReVaIdStm
{
    public string Code { get; set; }
    public string Text { get; set; }
}

/// <summary>
/// The McFarland value and its range bounds are strings, so any numeric comparison is left to the
/// code that reads them.
/// </summary>
public class MylaFtpDataItemRrToTeReVaMc
{
    public string McfarlandValue { get; set; }

    public string McfarlandRangeMin { get; set; }

    public string McfarlandRangeMax { get; set; }
}

public class MylaFtpDataItemRrToTeUi
{
    public string TestGroupCode { get; set; }

    public string TestIdentifier { get; set; }

    public string TestName { get; set; }
}
