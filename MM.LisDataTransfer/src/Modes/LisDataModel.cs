/*
 * One LIS case record held as plain properties: patient identity and demographics, ward and
 * department codes, specimen and organism details, state and update markers on both sides, and its
 * test results in Items.
 */
using System;
using System.Collections.Generic;

namespace Elledex.LisDataTransfer.Modes
{
  public class LisDataModel
  {
    public string Id { get; set; }

    public string IdNum { get; set; }

    public string InstituteCode { get; set; }

    public string PatientId { get; set; }

    public string Name { get; set; }

    public string Sex { get; set; }

    /// <summary>
    /// Dates are nullable, so a missing date stays null instead of becoming DateTime.MinValue.
    /// </summary>
    public DateTime? DateOfBirth { get; set; }

    public DateTime? DateOfVisit { get; set; }

    /// <summary>
    /// Age is kept as text; AgeColumnValidator checks and normalizes such text through an age
    /// converter.
    /// </summary>
    public string Age { get; set; }

    public string WardCode { get; set; }
    public string WardName { get; set; }

    public string CarssDepartment { get; set; }

    public string ChifungiDepartment { get; set; }

    public string SpecimenNum { get; set; }

    public string SpecimenType { get; set; }

    public DateTime? ColliectionDate { get; set; }

    public DateTime? CheckinDate { get; set; }
    public DateTime? ReportDate { get; set; }

    public string SpecimenCnName { get; set; }

    public string OrganismNum { get; set; }

    public string Organism { get; set; }

    public string OrganismCnName { get; set; }

    public string OrganismType { get; set; }

    public string Diagnosis { get; set; }

    public string Carbgene { get; set; }
    public string LisDataState { get; set; }

    /// <summary>
    /// CamDataState is an int here but a string on LisDataTestResultModel, so copying it between
    /// the two needs a conversion.
    /// </summary>
    public int CamDataState { get; set; }
    public string CamMessage { get; set; }

    public int CamUpdateState { get; set; }

    public DateTime? CamUpdateTime { get; set; }

    public int LisUpdateState { get; set; }

    public DateTime? LisUpdateTime { get; set; }

    public string CreateBy { get; set; }

    public DateTime? CreateTime { get; set; }

    /// <summary>
    /// There is no initializer, so Items stays null until a caller assigns a list.
    /// </summary>
    public IList<LisDataTestResultModel> Items { get; set; }
  }
}
