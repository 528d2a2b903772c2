/*
 * Common base for column validators. It caches the info built by the subclass, offers blank and
 * length checks, opens the standard SQLite database beside the executable, and loads field-value
 * correction maps from it. The constructor calls the virtual InitResources hook, so subclasses
 * load their resources while the base is still being constructed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using Elledex.LisDataTransfer.Modes;
using Elledex.Sqlite;

namespace Elledex.LisDataTransfer.Validator
{
  public abstract class BaseColumnValidator : ILisColumnValidator
  {
    private LisColumnValidatorInfo _validatorInfo;

    /// <summary>
    /// An override of InitResources runs before the derived constructor body, so it sees derived
    /// field initializers but not fields assigned in that body.
    /// </summary>
    public BaseColumnValidator()
    {
      this.InitResources();
    }

    protected virtual void InitResources()
    {
    }

    #region 生成转换后的校验器信息

    protected abstract LisColumnValidatorInfo BuildValidatorInfoInstance();

    #endregion

    #region 对外方法

    /// <summary>
    /// Builds the info on the first call and returns the same instance afterwards.
    /// </summary>
    public virtual LisColumnValidatorInfo GetInfo()
    {
      if (this._validatorInfo == null)
      {
        this._validatorInfo = this.BuildValidatorInfoInstance();
      }

      return this._validatorInfo;
    }
    public abstract LisColumnValidateResult Validate(object rawValue);


    #endregion



    #region 检查值

    protected virtual bool IsEmpty(DataRow row, string columnName)
    {
      return ValueIsNullOrEmpty(row[columnName]);
    }

    protected virtual bool IsEmpty(object value)
    {
      return ValueIsNullOrEmpty(value);
    }

    /// <summary>
    /// Null or whitespace-only text never counts as too long. Otherwise 'abcd' with maxLength 3
    /// gives true and 'abc' gives false.
    /// </summary>
    protected virtual bool OverLength(string value, int maxLength)
    {
      if (string.IsNullOrWhiteSpace(value))
      {
        return false;
      }

      return value.Length > maxLength;
    }

    /// <summary>
    /// Null, DBNull.Value and any value whose ToString is empty or whitespace, such as '  ', count
    /// as empty.
    /// </summary>
    protected static bool ValueIsNullOrEmpty(object value)
    {
      return value == null || value == DBNull.Value || string.IsNullOrWhiteSpace(value.ToString());
    }

    #endregion

    #region 访问系统标准数据集相关

    /// <summary>
    /// The caller owns the returned connection; the derived validators dispose of it with a using
    /// block.
    /// </summary>
    protected virtual SQLiteConnection OpenStandardDatabase()
    {
      return SqliteHelper.Open(this.GetStandardDatabaseFileName()); // 构造时首次调用初始化数据连接
    }

    protected virtual string GetStandardDatabaseFileName()
    {
      return System.Windows.Forms.Application.StartupPath + @"\Sys\Standard.cdb";
    }

    #endregion

    #region 访问校验字典

    /// <summary>
    /// Reads every correction row for fieldName and keys the map by the ERROR_VALUE text. A
    /// repeated error value for the same field makes dict.Add throw ArgumentException. A null
    /// ERROR_VALUE becomes the key "" while the model's ErrorValue stays null, and
    /// row.Field&lt;long&gt; throws if ID is null.
    /// </summary>
    protected IDictionary<string, CorrectFieldValueModel> GetCorrectValueMapDictByFieldName(string fieldName, SQLiteConnection dbConnection)
    {
      var dt = new DataTable();
      using (var command = new SQLiteCommand("SELECT * FROM T_DICT_CORRECT_FIELDVALUE WHERE FIELD_NAME=@fieldName", dbConnection))
      {
        command.Parameters.AddWithValue("@fieldName", fieldName);
        using (var adapter = new SQLiteDataAdapter(command))
        {
          adapter.Fill(dt);
        }
      }

      var dict = new Dictionary<string, CorrectFieldValueModel>();
      for (var i = 0; i < dt.Rows.Count; i++)
      {
        var row = dt.Rows[i];

        var errValue = $"{row["ERROR_VALUE"]}";

        dict.Add(errValue, new CorrectFieldValueModel
        {
          Id = row.Field<long>("ID"), FieldName = row.Field<string>("FIELD_NAME"), ErrorValue = row.Field<string>("ERROR_VALUE"), CorrectValue = row.Field<string>("CORRECT_VALUE")
        });
      }

      return dict;
    }

    #endregion
  }
}
