/*
 * One isolate of a specimen with its organism identity and its drug and pheno results; both result
 * lists start empty, so items can be added at once.
 */
using System.Collections.Generic;

namespace Elledex.InstrumentConnector.Zalrerel.Models
{
    class ZalrerelIsolateModel
    {
        public int IsolateNo { get; set; }
        public string SpecNum { get; set; }
        /// <summary>
        /// Computed on each read, e.g. SpecNum "S7" and IsolateNo 2 give "S7-2", and a null SpecNum
        /// gives "-2".
        /// </summary>
        public string OrganismNo { get { return $"{SpecNum}-{IsolateNo}"; } }
        public string OrganismCode { get; set; }
        public string OrganismType { get; set; }
        public string OrganismName { get; set; }
        public string OrganismEnName { get; set; }

        public IList<ZalrerelAstDrugResultModel> AstResults { get; set; } = new List<ZalrerelAstDrugResultModel>();
        public IList<ZalrerelAstPhenoResultModel> AstPhenoResults { get; set; } = new List<ZalrerelAstPhenoResultModel>();
    }
}
