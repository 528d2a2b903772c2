/*
 * Validator for the organism column. During construction it loads the ORGANISM correction map from
 * the standard database. Validate returns the NullOrEmpty result for blank input and otherwise a
 * result carrying only the raw text.
 */
using System;
using Elledex.Convention.Models;
using Elledex.LisDataTransfer.Modes;

namespace Elledex.LisDataTransfer.Validator
{
  public class OrganismColumnValidator : BaseColumnValidator
  {
    private System.Collections.Generic.IDictionary<string, CorrectFieldValueModel> _correctValueDict;

    /// <summary>
    /// This runs from the base constructor while _correctValueDict is still null, so every new
    /// instance opens the standard database once and closes it after loading.
    /// </summary>
    protected override void InitResources()
    {
      base.InitResources();

      if (this._correctValueDict == null)
      {
        using (System.Data.SQLite.SQLiteConnection dbConnection = base.OpenStandardDatabase())
        {
          this._correctValueDict = base.GetCorrectValueMapDictByFieldName("ORGANISM", dbConnection);
        }
      }
    }

    protected override LisColumnValidatorInfo BuildValidatorInfoInstance()
    {
      return new LisColumnValidatorInfo
      {
        Id = "9BB4A198-3EC3-4BE6-A1EC-AB0E8DAD3962", ColumnName = "ORGANISM", Name = "细菌字段", Comment = "细菌字段校验器，支持丰富的LIS年龄格式，支持汉字。", Version = "1.0"
      };
    }

    public override LisColumnValidateResult Validate(object rawValue)
    {
      if (ValueIsNullOrEmpty(rawValue))
      {
        return LisColumnValidateResult.NullOrEmptyResult;
      }
      // ResultType is not assigned, so it keeps the enum default, NullOrEmpty.
      LisColumnValidateResult result = new LisColumnValidateResult {RawValue = rawValue.ToString()};

      return result;
    }
  }
}
