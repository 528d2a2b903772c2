using Elledex.Convention.Services.Validation;
using System;
using System.Data;

namespace Elledex.Convention.Models
{
    /// <summary>
    /// 数据列模型
    /// </summary>
    public class DataColumnModel : ICloneable
    {
        /// <summary>
        /// 代码
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 本地化的名称
        /// </summary>
        public string LocalName { get; set; }

        /// <summary>
        /// 分类
        /// </summary>
        public string Class { get; set; }

        /// <summary>
        /// 字段类型
        /// </summary>
        public string FieldType { get; set; }

        /// <summary>
        /// 字段长度
        /// 如果没有设置,则为长度无限
        /// </summary>
        public int? Length { get; set; }

        /// <summary>
        /// 超长时运行的操作
        /// 保存无限制长度数据
        /// 错误
        /// </summary>
        public string OverlengthAction { get; set; }

        /// <summary>
        /// 必填时的默认值
        /// </summary>
        public string DefaultValue { get; set; }

        /// <summary>
        /// 默认值类型
        /// </summary>
        public DefaultValueType? DefaultValueType { get; set; }

        /// <summary>
        /// 与默认值不相等时执行的动作
        /// </summary>
        public string DefaultValueNotEqualAction { get; set; }

        /// <summary>
        /// 是否是必须的
        /// </summary>
        public bool ExistsRequired { get; set; }

        /// <summary>
        /// 不存在时运行的操作
        /// 跳过列
        /// 错误
        /// </summary>
        public string NoExistsAction { get; set; }

        /// <summary>
        /// 是否必填
        /// </summary>
        public bool Required { get; set; }

        /// <summary>
        /// 无结果时运行的操作
        /// 跳过列
        /// 清空结果
        /// 错误
        /// </summary>
        public string NoValueAction { get; set; }

        /// <summary>
        /// 字典名字
        /// </summary>
        public string Dictionary { get; set; }

        /// <summary>
        /// 不在字典中时执行的操作
        /// 跳过结果
        /// 清空结果
        /// 错误
        /// </summary>
        public string NotInDictionaryAction { get; set; }

        /// <summary>
        /// 通过比例
        /// </summary>
        public float PassRatio { get; set; }

        /// <summary>
        /// 通过比例校验未通过时运行的操作
        /// 错误
        /// </summary>
        public string PassRatioAction { get; set; }

        /// <summary>
        /// 数据表列是否存在
        /// </summary>
        public bool Exists { get; set; }

        /// <summary>
        /// 是否需要产生
        /// </summary>
        public bool IsGenerate { get; set; }

        /// <summary>
        /// 源列
        /// </summary>
        public DataColumn SourceColumn { get; set; }

        /// <summary>
        /// 验证对象
        /// </summary>
        public IColumnValidation Validation { get; set; }

        /// <summary>
        /// 克隆新的数据列
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // Every field is copied. SourceColumn and Validation are shared by reference, not
            // copied, so the clone and the original use the same DataColumn and validator.
            DataColumnModel xTarget = new DataColumnModel
            {
                Code = this.Code,
                Name = this.Name,
                LocalName = this.LocalName,
                Class = this.Class,
                FieldType = this.FieldType,
                Length = this.Length,
                OverlengthAction = this.OverlengthAction,
                DefaultValue = this.DefaultValue,
                DefaultValueType = this.DefaultValueType,
                DefaultValueNotEqualAction = this.DefaultValueNotEqualAction,
                ExistsRequired = this.ExistsRequired,
                NoExistsAction = this.NoExistsAction,
                Required = this.Required,
                NoValueAction = this.NoValueAction,
                Dictionary = this.Dictionary,
                NotInDictionaryAction = this.NotInDictionaryAction,
                PassRatio = this.PassRatio,
                PassRatioAction = this.PassRatioAction,

                Exists = this.Exists,
                IsGenerate = this.IsGenerate,
                SourceColumn = this.SourceColumn,
                Validation = this.Validation
            };

            // Returned as object to satisfy ICloneable; callers cast back to DataColumnModel.
            return xTarget;
        }
    }
}
