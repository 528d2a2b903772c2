/*
 * One row of a field-value correction map: field name, wrong value and correct value, with a flag
 * that is true when both strings are equal.
 */
namespace Elledex.LisDataTransfer.Modes
{
  public class CorrectFieldValueModel
  {
    public long Id { get; set; }

    public string FieldName { get; set; }

    public string ErrorValue { get; set; }

    public string CorrectValue { get; set; }

    public bool IsEqual => this.ErrorValue == this.CorrectValue;
  }
}
