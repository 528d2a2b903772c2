/*
 * Groups drug items under a set of organisms. Organisms maps organism codes to names, Items holds
 * DrugGroupItemModel entries and starts as an empty list, and OrganismCodeType records whether the
 * group was built from a single organism or an array. OrganismCodes and OrganismNames are read
 * from Organisms on each access. GetFullDescription prefers Description and falls back to the
 * organism names.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Elledex.Convention.Models
{
    public class DrugGroupModel
    {
        /// <summary>
        /// 药敏明细集合
        /// </summary>
        public IList<DrugGroupItemModel> Items { get; set; } = new List<DrugGroupItemModel>();

        /// <summary>
        /// 查看顺序
        /// </summary>
        public int ViewOrder { get; set; }

        /// <summary>
        /// 菌株代码类型
        /// </summary>
        public OrganismCodeType OrganismCodeType { get; set; }

        /// <summary>
        /// 菌株代码
        /// </summary>
        public IDictionary<string, string> Organisms { get; set; }

        /// <summary>
        /// 获取或设置菌株代码序列
        /// </summary>
        public string[] OrganismCodes
        {
            get
            {
                // Like OrganismNames, this returns null when Organisms is null.
                if (Organisms != null)
                {
                    return this.Organisms.Select(w => w.Key).ToArray();
                }

                return null;
            }
        }

        /// <summary>
        /// 获取或设置菌株名称序列
        /// </summary>
        public string[] OrganismNames
        {
            get
            {
                if (Organisms != null)
                {
                    return this.Organisms.Select(w => w.Value).ToArray();
                }

                return null;
            }
        }

        /// <summary>
        /// 获取药敏集合的标识
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// 初始化新实例
        /// </summary>
        public DrugGroupModel() { }

        /// <summary>
        /// 初始化新实例
        /// </summary>
        /// <param name="orgCode"></param>
        /// <param name="orgName"></param>
        /// <param name="description"></param>
        /// <param name="orgCodeType"></param>
        public DrugGroupModel(string orgCode, string orgName, string description, OrganismCodeType orgCodeType = OrganismCodeType.Single)
        {
            // Both values must be non-null or an Exception is thrown; OrganismCodeType defaults to
            // Single here, but callers can pass another value.
            if (orgCode != null && orgName != null)
            {
                Organisms = new Dictionary<string, string>();
                Organisms[orgCode] = orgName;
            }
            else
            {
                throw new Exception("参数 orgCode 和 orgName 都不能为 null！");
            }
            Description = description;
            this.OrganismCodeType = orgCodeType;
        }

        /// <summary>
        /// 初始化新实例
        /// </summary>
        /// <param name="orgCodes"></param>
        /// <param name="orgNames"></param>
        /// <param name="description"></param>
        /// <param name="orgCodeType"></param>
        public DrugGroupModel(string[] orgCodes, string[] orgNames, string description, OrganismCodeType orgCodeType = OrganismCodeType.Array)
        {
            // The arrays must be non-null and equal in length; a repeated code keeps the last name
            // given for it, and OrganismCodeType defaults to Array.
            if(orgCodes!=null && orgNames != null && orgCodes.Length == orgNames.Length)
            {
                Organisms = new Dictionary<string, string>();
                for (int i = 0; i < orgCodes.Length; ++i)
                {
                    Organisms[orgCodes[i]] = orgNames[i];
                }
            }
            else
            {
                throw new Exception("参数 orgCodes 和 orgNames 不能为 null 或者二者数组长度不一致！");
            }
            Description = description;
            this.OrganismCodeType = orgCodeType;
        }

        /// <summary>
        /// 获取药敏集合的描述，未设置描述时返回菌株名称列表
        /// </summary>
        /// <returns></returns>
        public string GetFullDescription()
        {
            // Only a null or empty Description falls through, so a description made of spaces is
            // still returned.
            if (!string.IsNullOrEmpty(this.Description))
            {
                return this.Description;
            }
            // Organism names are joined with "、", e.g. names A and B give "A、B".
            string orgString = String.Join("、", OrganismNames);
            return orgString;
        }
    }
}
