/*
 * Plain data holder for one organism entry: id, code, name forms, organism type and a disabled
 * flag.
 */
namespace Elledex.LisDataTransfer.Modes
{
  public class OrganismModel
  {
    public long Id { get; set; }
    public string Code { get; set; }

    public string Name { get; set; }

    public string LocalName { get; set; }

    public string DisplayName { get; set; }

    public string OrgType { get; set; }

    public bool Diabled { get; set; }
  }
}
