/*
 * Data holder pairing a wrong field name with its standard name under a category.
 */
namespace Elledex.LisDataTransfer.Modes
{
  public class CorrectFieldNameModel
  {
    public long Id { get; set; }

    public string WrongFieldName { get; set; }

    public string StandardFieldName { get; set; }

    public string Category { get; set; }
  }
}
