/*
 * One test result row held as plain properties: identifiers for the case, specimen and antibiotic,
 * the method and field, the measured value and its result, instrument details, and state and
 * update markers on both sides.
 */
using System;

namespace Elledex.LisDataTransfer.Modes
{
  public class LisDataTestResultModel
  {
    public string Id { get; set; }

    public string CaseId { get; set; }

    public string IdNum { get; set; }

    public string SpecimenNum { get; set; }

    public string AntibioticCode { get; set; }

    public string AntibioticCnName { get; set; }

    public string Method { get; set; }

    public string FieldCode { get; set; }

    public string FieldName { get; set; }

    public string TestValue { get; set; }

    public string TestResult { get; set; }

    public string Instrument { get; set; }

    public string CardModel { get; set; }

    public string CreateBy { get; set; }

    public DateTime? CreateTime { get; set; }

    /// <summary>
    /// CamDataState is a string here, while CamUpdateState and LisUpdateState are ints.
    /// </summary>
    public string CamDataState { get; set; }

    public int CamUpdateState { get; set; }

    public DateTime? CamUpdateTime { get; set; }

    public string LisDataState { get; set; }

    public int LisUpdateState { get; set; }

    public DateTime? LisUpdateTime { get; set; }
  }
}
