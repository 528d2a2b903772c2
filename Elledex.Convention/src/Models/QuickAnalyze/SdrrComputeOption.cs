using System.ComponentModel;

namespace Elledex.Convention.Models.QuickAnalyze
{
    /// <summary>
    /// 优化计算枚举
    /// </summary>
    public enum SdrrComputeOption
    {
        #region 监测宏定义

        /// <summary>
        /// MRSA
        /// </summary>
        [Description("MRSA")]
        MRSA = 0,

        /// <summary>
        /// MSSA
        /// </summary>
        [Description("MSSA")]
        MSSA = 1,

        /// <summary>
        /// MR-CoNS
        /// </summary>
        [Description("MRCNS")]
        MRCNS = 2,

        /// <summary>
        /// MR-CoNS 其它
        /// </summary>
        [Description("MRCNSOthers")]
        MRCNSOthers = 3,

        /// <summary>
        /// MR-SLU
        /// </summary>
        [Description("MRSLU")]
        MRSLU = 4,

        /// <summary>
        /// MR-PSD
        /// </summary>
        [Description("MRPSD")]
        MRPSD = 5,

        /// <summary>
        /// MS-CoNS
        /// </summary>
        [Description("MSCNS")]
        MSCNS = 6,

        /// <summary>
        /// MS-CoNS 其它
        /// </summary>
        [Description("MSCNSOthers")]
        MSCNSOthers = 7,

        /// <summary>
        /// MS-SLU
        /// </summary>
        [Description("MSSLU")]
        MSSLU = 8,

        /// <summary>
        /// MS-PSD
        /// </summary>
        [Description("MSPSD")]
        MSPSD = 9,

        /// <summary>
        /// VR-EfA
        /// </summary>
        [Description("VREFA")]
        VREFA = 10,

        /// <summary>
        /// VR-EfM
        /// </summary>
        [Description("VREFM")]
        VREFM = 11,

        /// <summary>
        /// PR-SP_NM
        /// </summary>
        [Description("PRSP_NM")]
        PRSP_NM = 12,

        /// <summary>
        /// PI-SP_NM
        /// </summary>
        [Description("PISP_NM")]
        PISP_NM = 13,

        /// <summary>
        /// PS-SP_NM
        /// </summary>
        [Description("PSSP_NM")]
        PSSP_NM = 14,

        /// <summary>
        /// PR-SP_M
        /// </summary>
        [Description("PRSP_M")]
        PRSP_M = 15,

        /// <summary>
        /// PS-SP_M
        /// </summary>
        [Description("PSSP_M")]
        PSSP_M = 16,

        /// <summary>
        /// ERSP
        /// </summary>
        [Description("ERSP")]
        ERSP = 17,

        /// <summary>
        /// 3GCRECO
        /// </summary>
        [Description("C3RECO")]
        C3RECO = 18,

        /// <summary>
        /// CRECO
        /// </summary>
        [Description("CRECO")]
        CRECO = 19,

        /// <summary>
        /// QNRECO
        /// </summary>
        [Description("QNRECO")]
        QNRECO = 20,

        /// <summary>
        /// CR-KPN
        /// </summary>
        [Description("C3RKPN")]
        C3RKPN = 21,

        /// <summary>
        /// CR-KPN 产碳青酶烯 
        /// </summary>
        [Description("CRKPN")]
        CRKPN = 22,

        /// <summary>
        /// CR-PAE
        /// </summary>
        [Description("CRPAE")]
        CRPAE = 23,

        /// <summary>
        /// CR-ABA
        /// </summary>
        [Description("CRABA")]
        CRABA = 24,

        #endregion
    }
}
