/*
 * Contract for a column validator: report its metadata and check one raw value.
 */
using Elledex.LisDataTransfer.Modes;

namespace Elledex.LisDataTransfer.Validator
{
  public interface ILisColumnValidator
  {
    LisColumnValidatorInfo GetInfo();

    LisColumnValidateResult Validate(object rawValue);
  }
}
