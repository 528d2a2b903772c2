/*
 * Represents one item of a drug group: a map from antibiotic code to name, plus the result column
 * names tied to those antibiotics. One constructor fills Drugs from a single code and name, and
 * the other fills it from parallel arrays. DrugCodes, DrugNames and their joined string forms are
 * derived from Drugs each time they are read.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Elledex.Convention.Models
{
    public class DrugGroupItemModel
    {
        public DrugGroupItemModel() { }

        /// <summary>
        ///  构造器药敏集合项模型
        /// </summary>
        /// <param name="drugCode"></param>
        /// <param name="drugName"></param>
        /// <param name="fieldNames"></param>
        public DrugGroupItemModel(string drugCode, string drugName, string[] fieldNames)
        {
            // Both drugCode and drugName must be non-null, otherwise construction fails with an
            // Exception; fieldNames is stored as given, even if null.
            if (drugCode != null && drugName != null)
            {
                Drugs = new Dictionary<string, string>();
                Drugs[drugCode] = drugName;
            }
            else
            {
                throw new Exception("参数 drugCode 和 drugName 都不能为 null！");
            }
            FieldNames = fieldNames;
        }

        /// <summary>
        ///  构造器药敏集合项模型
        /// </summary>
        /// <param name="drugCodes"></param>
        /// <param name="drugNames"></param>
        /// <param name="fieldNames"></param>
        public DrugGroupItemModel(string[] drugCodes, string[] drugNames, string[] fieldNames)
        {
            // The arrays must be non-null and of equal length. A repeated code keeps the name at
            // its last index, so codes A, A with names x, y leave one entry A → y, and empty
            // arrays give an empty Drugs.
            if (drugCodes != null && drugNames != null && drugCodes.Length == drugNames.Length)
            {
                Drugs = new Dictionary<string, string>();
                for (int i = 0; i < drugCodes.Length; ++i)
                {
                    Drugs[drugCodes[i]] = drugNames[i];
                }
            }
            else
            {
                throw new Exception("参数 drugCodes 和 drugNames 不能为 null 或者二者数组长度不一致！");
            }
            FieldNames = fieldNames;
        }


        #region Drugs

        /// <summary>
        /// 抗生素代码
        /// </summary>
        public IDictionary<string, string> Drugs { get; set; }


        /// <summary>
        /// 获取或设置 抗生素代码序列
        /// </summary>
        public string[] DrugCodes
        {
            get
            {
                // When Drugs is null, this and the other derived properties return null instead of
                // an empty array.
                if (Drugs != null)
                {
                    return this.Drugs.Select(w => w.Key).ToArray();
                }

                return null;
            }
        }

        /// <summary>
        /// 组合的抗生素代码
        /// </summary>
        public string DrugCodesString
        {
            get
            {
                if (this.DrugCodes != null)
                {
                    // Codes are joined with "_", so codes A and B give "A_B", and an empty Drugs
                    // gives an empty string.
                    return string.Join("_", this.DrugCodes);
                }
                return null;
            }
        }

        /// <summary>
        /// 获取或设置 抗生素名称序列
        /// </summary>
        public string[] DrugNames
        {
            get
            {
                if (Drugs != null)
                {
                    return this.Drugs.Select(w => w.Value).ToArray();
                }

                return null;
            }
        }

        /// <summary>
        /// 组合的抗生素信息
        /// </summary>
        public string DrugNamesString
        {
            get
            {
                if (this.DrugNames != null)
                {
                    // Names are joined with "、", e.g. names x and y give "x、y".
                    return string.Join("、", this.DrugNames);
                }
                return null;
            }
        }

        #endregion Drugs

        #region Fieldss

        /// <summary>
        /// 药敏试验结果列名 - 集合
        /// </summary>
        public string[] FieldNames { get; set; }

        #endregion Fieldss
    }
}
