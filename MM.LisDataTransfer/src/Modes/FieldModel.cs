/*
 * Plain data holder for one field definition: type, code, name, local name and a disabled flag.
 */
namespace Elledex.LisDataTransfer.Modes
{
  public class FieldModel
  {
    public long Id { get; set; }

    public string FieldType { get; set; }

    public string FieldCode { get; set; }

    public string FieldName { get; set; }

    public string FieldLocalName { get; set; }

    public bool Diabled { get; set; }
  }
}
