/*
 * Maps a ward code and name to CarssDept and CfdssDept code/name pairs, plus a ward type code and
 * name; no logic.
 */
namespace Elledex.Convention.Models
{
    public class WardMappingModel
    {
        public long Id { get; set; }
        public string WardCode { get; set; }
        public string WardName { get; set; }

        public string CarssDeptCode { get; set; }
        public string CarssDeptName { get; set; }
        public string CfdssDeptCode { get; set; }
        public string CfdssDeptName { get; set; }

        public string WardTypeCode { get; set; }

        public string WardTypeName { get; set; }
    }
}
