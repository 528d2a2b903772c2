/*
 * Holds one breakpoint for a drug, WHO organism code, organism and specimen type, with optional S
 * and R limits and the test type. SValueStr and RValueStr produce the limit text, with a
 * comparison direction that depends on TestType. GetBreakPointString, ToString and ToShortString
 * compose that text into descriptions. Members marked JsonIgnore, including the raw SValue and
 * RValue, are left out of Newtonsoft.Json output, so serialized breakpoints carry the formatted
 * SValueStr and RValueStr strings instead of the numbers.
 */
namespace Elledex.Convention.Models
{
    /// <summary>
    /// 折点信息
    /// </summary>
    public class BreakPointModel
    {
        /// <summary>
        /// 获取或设置编号
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// 获取或设置所属折点指南
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public string Guideline { get; set; }

        /// <summary>
        /// 折点-关键码
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public string Key
        {
            get
            {
                // string.Concat treats null parts as empty, so WhoCode "w", Organism null and
                // SpecType "s" give the key "w__s".
                return string.Concat(this.WhoCode, "_", this.Organism, "_", this.SpecType);
            }
        }

        /// <summary>
        /// 获取或设置抗生素编号
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public string DrugCode { get; set; }

        /// <summary>
        /// 获取或设置抗生素名称
        /// </summary>
        public string DrugName { get; set; }

        /// <summary>
        /// 获取或设置WHO菌株编号
        /// </summary>
        public string WhoCode { get; set; }

        /// <summary>
        /// 获取或设置菌株名称
        /// </summary>
        public string Organism { get; set; }

        /// <summary>
        /// 获取或设置标本类型编号
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public string SpecType { get; set; }

        /// <summary>
        /// 获取或设置显示顺序值
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public int DisplayOrder { get; set; }

        /// <summary>
        /// 获取或设置结果列名
        /// </summary>
        public string ColumnName { get; set; }

        /// <summary>
        /// 获取或设置试验类型
        /// </summary>
        public TestType TestType { get; set; }

        /// <summary>
        /// 获取或设置 S 值
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public double? SValue { get; set; }

        /// <summary>
        /// S
        /// </summary>
        public string SValueStr
        {
            get
            {
                // Disk shows S as a lower bound, e.g. 21 gives "S≥21"; other test types show it as
                // an upper bound, e.g. 2 gives "S≤2"; null gives "-".
                if (this.TestType == TestType.Disk)
                {
                    return this.SValue == null ? "-" : ("S≥" + this.SValue.ToString());
                }
                else
                {
                    return this.SValue == null ? "-" : ("S≤" + this.SValue.ToString());
                }
            }
        }

        /// <summary>
        /// 获取或设置 R 值
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public double? RValue { get; set; }

        /// <summary>
        /// R
        /// </summary>
        public string RValueStr
        {
            get
            {
                // Reversed from SValueStr: Disk gives "R≤17" for 17, and other test types give
                // "R≥8" for 8.
                if (this.TestType == TestType.Disk)
                {
                    return this.RValue == null ? "-" : ("R≤" + this.RValue.ToString());
                }
                else
                {
                    return this.RValue == null ? "-" : ("R≥" + this.RValue.ToString());
                }
            }
        }

        /// <summary>
        /// 折点范围是否具备值
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public bool HasValue
        {
            // Computed from the limits, so one non-null limit is enough; S 21 with R null yields
            // "S≥21 / -" in the descriptions.
            get { return this.SValue != null || this.RValue != null; }
        }

        /// <summary>
        /// 获取或设置备注
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 折点计算计数器
        /// </summary>
        public int ComputeCounter { get; set; }

        /// <summary>
        /// 折点获取描述信息
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            string xSpecimenCondition = string.Empty;
            // "*" in SpecType or Organism stands for any value and is left out of the description.
            if (this.SpecType != "*")
            {
                xSpecimenCondition = $"、标本代码：{this.SpecType}";
            }

            string xOrganismCondition = string.Empty;
            if (this.Organism != "*")
            {
                xOrganismCondition = $"、菌株代码：{this.Organism}";
            }

            // The column label here is filled from WhoCode, and the conditions get a leading "、"
            // only when not blank; e.g. TestType Disk, WhoCode W, both others "*", S 21 and R 17
            // give "方法：Disk、列：W、S≥21 / R≤17".
            string xConditionDesc = $"{(string.IsNullOrWhiteSpace(this.WhoCode) ? string.Empty : $"列：{this.WhoCode}")}{xOrganismCondition}{xSpecimenCondition}";
            xConditionDesc = string.IsNullOrWhiteSpace(xConditionDesc) ? "" : $"、{xConditionDesc}";

            return $"方法：{this.TestType}{xConditionDesc}、{this.GetBreakPointString()}";
        }

        /// <summary>
        /// 折点获取短描述信息
        /// </summary>
        /// <returns></returns>
        public string ToShortString()
        {
            string xSpecimenCondition = string.Empty;
            if (this.SpecType != "*")
            {
                xSpecimenCondition = $"、标本代码：{this.SpecType}";
            }

            string xOrganismCondition = string.Empty;
            if (this.Organism != "*")
            {
                xOrganismCondition = $"、菌株代码：{this.Organism}";
            }

            string xConditionDesc = $"{(string.IsNullOrWhiteSpace(this.WhoCode) ? string.Empty : $"列：{this.WhoCode}")}{xOrganismCondition}{xSpecimenCondition}";
            xConditionDesc = string.IsNullOrWhiteSpace(xConditionDesc) ? "" : $"、{xConditionDesc}";

            // Returns just the test type and limit text, e.g. "Disk:S≥21 / R≤17".
            return $"{this.TestType}:{this.GetBreakPointString()}";
        }

        private string GetBreakPointString()
        {
            // With both limits null the breakpoint is reported as "无折点" instead of "- / -".
            if (!this.HasValue)
            {
                return $"无折点";
            }

            return $"{this.SValueStr} / {this.RValueStr}";
        }
    }
}
