/*
 * Checks an age column by passing its text to an injected IAgeConverter. Blank input gives the
 * NullOrEmpty result, and text the converter cannot handle gives Invalid. A converted value is
 * Valid when its text equals the raw text and Corrected otherwise.
 */
using System;
using Elledex.Convention.Models;
using Elledex.Convention.Services;
using Elledex.LisDataTransfer.Modes;

namespace Elledex.LisDataTransfer.Validator
{
  public class AgeColumnValidator : BaseColumnValidator
  {
    private readonly IAgeConverter _ageConverter;

    /// <summary>
    /// A null converter throws ArgumentNullException. The base constructor has already run
    /// InitResources by this point, which does not matter here because this class does not override
    /// it.
    /// </summary>
    public AgeColumnValidator(IAgeConverter ageConverter)
    {
      this._ageConverter = ageConverter ?? throw new ArgumentNullException(nameof(ageConverter), "年龄转换器参数不能为空。");
    }

    protected override LisColumnValidatorInfo BuildValidatorInfoInstance()
    {
      return new LisColumnValidatorInfo
      {
        Id = "80E67F0A-192D-4D5A-9191-64924E937C7B", ColumnName = "AGE", Name = "年龄字段", Comment = "年龄字段校验器，支持丰富的LIS年龄格式，支持汉字。", Version = "1.0"
      };
    }

    /// <summary>
    /// Example: if the converter turned raw text '5岁' into an age printing as '5', the result would
    /// hold RawValue '5岁', CorrectedValue '5' and Corrected; a raw '5' printing as '5' would be
    /// Valid. The comparison is exact string equality.
    /// </summary>
    public override LisColumnValidateResult Validate(object rawValue)
    {
      if (BaseColumnValidator.ValueIsNullOrEmpty(rawValue))
      {
        return LisColumnValidateResult.NullOrEmptyResult;
      }

      var validateResult = new LisColumnValidateResult {RawValue = rawValue.ToString()};

      var rawText = validateResult.RawValue;

      var age = this._ageConverter.ToAge(rawText);
      // On this path Message and CorrectedValue are left null.
      if (age == null)
      {
        validateResult.ResultType = LisColumnValidateResultType.Invalid;

        return validateResult;
      }

      validateResult.RawValue = rawText;
      validateResult.CorrectedValue = age.ToString();
      validateResult.ResultType = validateResult.RawValue == validateResult.CorrectedValue ? LisColumnValidateResultType.Valid : LisColumnValidateResultType.Corrected;

      return validateResult;
    }
  }
}
