/*
 * Describes one advanced breakpoint: the guideline, antibiotic, organism and specimen it applies
 * to, the test method, and optional S and R limits. SValueStr and RValueStr turn the limits into
 * comparison text whose direction depends on Method. GetBreakPointString combines that text, and
 * ToString and ToShortString wrap it with the method and, for ToString, the match conditions.
 * HasValue is a plain settable flag and is not computed from SValue and RValue.
 */
using System;

namespace Elledex.Convention.Models
{
    /// <summary>
    /// 高级折点
    /// </summary>
    public class AdvanceBreakPointModel
    {
        /// <summary>
        /// 折点编号
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        /// 指南编号
        /// </summary>
        public long GuidelineId { get; set; }

        /// <summary>
        /// 指南代码
        /// </summary>
        public string GuidelineCode { get; set; }

        /// <summary>
        /// 指南名字
        /// </summary>
        public string GuidelineName { get; set; }

        /// <summary>
        /// 获取或设置指南分类
        /// </summary>
        public string GuidelineCategory { get; set; }

        /// <summary>
        /// 关键码
        /// </summary>
        public string KeyCode { get; set; }

        /// <summary>
        /// 关键代码2
        /// </summary>
        public string KeyCode2 { get; set; }

        /// <summary>
        /// 抗生素代码
        /// </summary>
        public string AntiCode { get; set; }

        /// <summary>
        /// 抗生素名字
        /// </summary>
        public string AntiName { get; set; }

        /// <summary>
        /// 结果列代码
        /// </summary>
        public string FieldCode { get; set; }

        /// <summary>
        /// 分类
        /// </summary>
        public string Category { get; set; }

        /// <summary>
        /// 菌株代码类型
        /// </summary>
        public string OrganismCodeType { get; set; }

        /// <summary>
        /// 菌株代码
        /// </summary>
        public string OrganismCode { get; set; }

        /// <summary>
        /// 菌株名称
        /// </summary>
        public string OrganismName { get; set; }

        /// <summary>
        /// 标本代码类型
        /// </summary>
        public string SpecimenCodeType { get; set; }

        /// <summary>
        /// 标本代码
        /// </summary>
        public string SpecimenCode { get; set; }

        /// <summary>
        /// 标本名称
        /// </summary>
        public string SpecimenName { get; set; }

        /// <summary>
        /// 是否具备折点
        /// </summary>
        public bool HasValue { get; set; }

        /// <summary>
        /// 获取或设置试验方法
        /// </summary>
        public TestMethod Method { get; set; }

        /// <summary>
        /// S
        /// </summary>
        public double? SValue { get; set; }

        /// <summary>
        /// S
        /// </summary>
        public string SValueStr
        {
            get
            {
                // Disk writes S as a lower bound and R as an upper bound, and every other method
                // reverses both; the RValueStr getter below mirrors this branch.
                if (this.Method == TestMethod.Disk)
                {
                    // A missing limit is shown as a dash, so Disk with SValue null and RValue 17
                    // reads "- / R≤17" once combined.
                    if (!this.SValue.HasValue)
                    {
                        return "-";
                    }

                    // For example, Disk with SValue 21 gives "S≥21".
                    return $"S≥{this.SValue}";
                }
                else
                {
                    if (!this.SValue.HasValue)
                    {
                        return "-";
                    }

                    // For any non-Disk method the bound flips, e.g. SValue 2 gives "S≤2".
                    return $"S≤{this.SValue}";
                }
            }
        }

        /// <summary>
        /// R
        /// </summary>
        public double? RValue { get; set; }

        /// <summary>
        /// R
        /// </summary>
        public string RValueStr
        {
            get
            {
                // Mirror of SValueStr: Disk with RValue 17 gives "R≤17", other methods with RValue
                // 8 give "R≥8", and null gives "-".
                if (this.Method == TestMethod.Disk)
                {
                    if (!this.RValue.HasValue)
                    {
                        return "-";
                    }

                    return $"R≤{this.RValue}";
                }
                else
                {
                    if (!this.RValue.HasValue)
                    {
                        return "-";
                    }

                    return $"R≥{this.RValue}";
                }
            }
        }

        /// <summary>
        /// 一级显示顺序
        /// </summary>
        public long DisplayOrder1 { get; set; }

        /// <summary>
        /// 二级显示顺序
        /// </summary>
        public long? DisplayOrder2 { get; set; }

        /// <summary>
        /// 获取或设置检验目的
        /// </summary>
        public string Target { get; set; }

        /// <summary>
        /// 获取或设置宿主
        /// </summary>
        public string Host { get; set; }

        /// <summary>
        /// 获取或设置部位
        /// </summary>
        public string SiteInfo { get; set; }

        /// <summary>
        /// 引用
        /// </summary>
        public string RefTable { get; set; }

        /// <summary>
        /// 说明
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateTime { get; set; }

        /// <summary>
        /// 更新时间
        /// </summary>
        public DateTime? UpdateTime { get; set; }

        /// <summary>
        /// 折点计算计数器
        /// </summary>
        public int ComputeCounter { get; set; }

        /// <summary>
        /// 折点转字符串
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // A SpecimenCode or OrganismCode of "*" is treated as matching anything and left out
            // of the text; any other value is listed after the column code.
            string xSpecimenCondition = string.Empty;
            if (this.SpecimenCode != "*")
            {
                xSpecimenCondition = $"、标本代码:{this.SpecimenCode}";
            }

            string xOrganismCondition = string.Empty;
            if (this.OrganismCode != "*")
            {
                xOrganismCondition = $"、菌株代码:{this.OrganismCode}";
            }

            // Conditions are joined with "、", and the whole block gets a leading "、" only when it
            // is not blank, so with no field code and both codes "*" nothing is inserted between
            // the method and the limits.
            string xConditionDesc = $"{(string.IsNullOrWhiteSpace(this.FieldCode) ? string.Empty : $"列:{this.FieldCode}")}{xOrganismCondition}{xSpecimenCondition}";
            xConditionDesc = string.IsNullOrWhiteSpace(xConditionDesc) ? "" : $"、{xConditionDesc}";

            // Example: Method Disk, FieldCode X, both codes "*", HasValue true, S 21 and R 17 give
            // "方法:Disk、列:X、S≥21 / R≤17".
            return $"方法:{this.Method}{xConditionDesc}、{this.GetBreakPointString()}";
        }

        /// <summary>
        /// 折点转换为短字符串
        /// </summary>
        /// <returns></returns>
        public string ToShortString()
        {
            string xSpecimenCondition = string.Empty;
            if (this.SpecimenCode != "*")
            {
                xSpecimenCondition = $"、标本代码:{this.SpecimenCode}";
            }

            string xOrganismCondition = string.Empty;
            if (this.OrganismCode != "*")
            {
                xOrganismCondition = $"、菌株代码:{this.OrganismCode}";
            }

            string xConditionDesc = $"{(string.IsNullOrWhiteSpace(this.FieldCode) ? string.Empty : $"列:{this.FieldCode}")}{xOrganismCondition}{xSpecimenCondition}";
            xConditionDesc = string.IsNullOrWhiteSpace(xConditionDesc) ? "" : $"、{xConditionDesc}";

            // Returns only the method name and the limit text, e.g. "Disk:S≥21 / R≤17".
            return $"{this.Method}:{this.GetBreakPointString()}";
        }

        private string GetBreakPointString()
        {
            // The HasValue flag alone decides: false gives "无折点" even when limits are set, while
            // true with both limits null gives "- / -".
            if (!this.HasValue)
            {
                return $"无折点";
            }

            return $"{this.SValueStr} / {this.RValueStr}";
        }
    }
}
