/*
 * Collects everything read for one specimen: two numeric indices, specimen and patient details,
 * dates, and result fields. Several result kinds appear twice, once as a single string (IdResult,
 * MSResult, AstDrugResult, AstPhenoResult) and once as a typed list, and nothing in the class
 * keeps the two forms in step. The typed lists and the isolate list start empty, so filling code
 * can append without a null check, though a setter can still replace any of them with null.
 */
using System.Collections.Generic;

namespace Elledex.InstrumentConnector.Zalrerel.Models
{
    class ZalrerelSampleModel
    {
        public long SampleIndex { get; set; }
        public long SampleResultIndex { get; set; }
        public string SpecNum { get; set; }
        public string BtBarCode { get; set; }
        public string AstBarCode { get; set; }
        public string PatientId { get; set; }
        public string PatientNo { get; set; }
        public string FullName { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Birth { get; set; }
        public string Age { get; set; }
        public string Sex { get; set; }
        public string Purpose { get; set; }
        public string Ward { get; set; }
        public string SpecCode { get; set; }
        public string Specimen { get; set; }
        public string BedNo { get; set; }
        public string Diagnosis { get; set; }
        public string SpRequest { get; set; }
        public string Medication { get; set; }
        public string SuspectedBact { get; set; }
        public string Doctor { get; set; }
        public string AdviceNo { get; set; }
        public string ApplyDate { get; set; }
        public string SendDate { get; set; }
        public string Collector { get; set; }
        public string SpecDate { get; set; }
        public string ReceivedDate { get; set; }
        public string CollectPosition { get; set; }
        /// <summary>
        /// Updated is an int and every date here is a string, so any date parsing or comparison has
        /// to happen outside this class.
        /// </summary>
        public int Updated { get; set; }
        public string UpdateDate { get; set; }
        public string SampleDataUpdateDate { get; set; }
        public string CarssReadDate { get; set; }
        public string StructVersion { get; set; }
        public string Prereport { get; set; }
        public string SampleRemark { get; set; }
        public string BtResult { get; set; }
        public string IdResult { get; set; }

        public string MSResult { get; set; }
        /// <summary>
        /// These result strings have no typed list counterpart in this class.
        /// </summary>
        public string NoBactResult { get; set; }
        public string AstDrugResult { get; set; }
        public string AstPhenoResult { get; set; }
        public string AstAdvice { get; set; }
        public string UuResult { get; set; }
        public string BgroupResult { get; set; }
        public string VaginResult { get; set; }
        public string ImmuneResult { get; set; }
        public string DateData { get; set; }

        public IList<ZalrerelIdResultModel> IdResults { get; set; } = new List<ZalrerelIdResultModel>();
        public IList<ZalrerelMsResultModel> MsResults { get; set; } = new List<ZalrerelMsResultModel>();
        public IList<ZalrerelAstDrugResultModel> AstDrugResults { get; set; } = new List<ZalrerelAstDrugResultModel>();
        public IList<ZalrerelAstPhenoResultModel> AstPhenoResults { get; set; } = new List<ZalrerelAstPhenoResultModel>();
        /// <summary>
        /// Each isolate carries its own AstResults and AstPhenoResults lists, separate from the
        /// sample-level AstDrugResults and AstPhenoResults above; nothing here links the two
        /// levels.
        /// </summary>
        public IList<ZalrerelIsolateModel> Isolates { get; set; } = new List<ZalrerelIsolateModel>();
    }
}
