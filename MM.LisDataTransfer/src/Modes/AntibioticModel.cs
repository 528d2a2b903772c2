/*
 * Plain data holder for one antibiotic entry: a numeric id, a code, several name forms, eight
 * method text fields and a disabled flag, with no behaviour of its own.
 */
namespace Elledex.LisDataTransfer.Modes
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

    public bool Diabled { get; set; }
  }
}
