/*
 * Plain data holder for one specimen entry, with its class fields flattened in. ClassId is
 * nullable, so an entry can lack a class id.
 */
namespace Elledex.LisDataTransfer.Modes
{
  public class SpecimenModel
  {
    public long Id { get; set; }

    public long? ClassId { get; set; }

    public string ClassCode { get; set; }

    public string ClassName { get; set; }

    public string ClassDisplayName { get; set; }

    public string Code { get; set; }

    public string Name { get; set; }

    public string LocalName { get; set; }

    public string DisplayName { get; set; }

    public bool Diabled { get; set; }
  }
}
