/*
 * One row of T_DICT_DRUGS as built by GetAntibioticDict: id, code, three names, eight Method_
 * strings that are null for null columns, and Disabled, true only when the column equals 1.
 */
namespace Elledex.InstrumentConnector.Models
{
    public class AntibioticModel
    {
        public long Id { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public string LocalName { get; set; }
        public string DisplayName { get; set; }
        public string Method_Disk { get; set; }
        public string Method_Mic { get; set; }
        public string Method_Etest { get; set; }
        public string Method_R01 { get; set; }
        public string Method_R02 { get; set; }
        public string Method_R03 { get; set; }
        public string Method_R04 { get; set; }
        public string Method_R05 { get; set; }
        public bool Disabled { get; set; }
    }
}
