using System;
using System.ComponentModel;

namespace AppFrameWork
{
    /// <summary>
    /// This Enum is indicate combination of  Coil1 and Coil2.
    /// </summary>
    public enum C3_hardwareLicense : long
    {
        #region QI_V1_2_4_BPP
        /// <summary>
        /// BPP <para />
        /// Qi Ver 1.2.4
        /// </summary>
        [Description("1.2 BPP")]
        QI_V1_2_4_BPP = 0x01,
        #endregion
        #region QI_V1_2_4_EPP
        /// <summary>
        /// EPP <para />
        /// Qi Ver 1.2.4
        /// </summary>
        [Description("1.2 EPP")]
        QI_V1_2_4_EPP = 0x02,
        #endregion
        #region QI_V1_3_BPP
        /// <summary>
        /// BPP <para />
        /// Qi Ver 1.3
        /// </summary>
        [Description("1.3 BPP")]
        QI_V1_3_BPP = 0x04,
        #endregion
        #region QI_V1_3_EPP5
        /// <summary>
        /// EPP <para />
        /// Qi Ver 1.3
        /// </summary>
        [Description("1.3 EPP5")]
        QI_V1_3_EPP5 = 0x08,
        #endregion
        #region QI_V1_3_EPP
        /// <summary>
        /// EPP <para />
        /// Qi Ver 1.3
        /// </summary>
        [Description("1.3 EPP")]
        QI_V1_3_EPP = 0x10,
        #endregion
        #region QI_V1_3:Supply_Specifications_Quavilor
        /// <summary>
        /// QUAVILOR PPDE V1.1 <para />
        /// Supply Specifications Revision 1.1.2
        /// </summary>
        [Description("QUAVILOR PPDE V1.1")]
        Quavilor_V1_1_PPDE = 0x20,
        #endregion
        #region Qi_V2_0_PAE
        /// <summary>
        /// QUAVILOR PPDE V2.0 <para />
        /// Supply Specifications 01 Revision 2.0.2
        /// </summary>
        [Description("QUAVILOR PPDE V2.0")]
        Quavilor_PPDE_V2_0 = 0x40,
        #endregion
        #region Single_Port_QI_V2_0
        /// <summary>
        /// EPP <para />
        /// Qi Ver 2.0 Single Port
        /// </summary>
        [Description("2.0 EPP")]
        Qi_PTx_EPP_EPP5_V2_0_1 = 0x100,
        #endregion
        #region BPP
        /// <summary>
        /// BPP <para />
        /// Qi Ver 2.0
        /// </summary>
        [Description("2.0 BPP")]
        Qi_PTx_BPP_V2_0_1 = 0x200,
        #endregion
        #region Single_Port_QI_V2_1
        /// <summary>
        /// EPP <para />
        /// Qi Ver 2.1 Single Port
        /// </summary>
        [Description("2.1 EPP")]
        Qi_PTx_EPP_EPP5_V2_1 = 0x400,
        #endregion
        #region BPP
        /// <summary>
        /// BPP <para />
        /// Qi Ver 2.1
        /// </summary>
        [Description("2.1 BPP")]
        Qi_PTx_BPP_V2_1 = 0x800,
        #endregion
        #region Single_Port_QI_V2_2_0
        /// <summary>
        /// EPP <para />
        /// Qi Ver 2.2.1 Single Port
        /// </summary>
        [Description("2.2.1 EPP")]
        Qi_PTx_EPP_EPP5_V2_2_0 = 0x1000,
        #endregion
        #region BPP
        /// <summary>
        /// BPP <para />
        /// Qi Ver 2.2.1
        /// </summary>
        [Description("2.2.1 BPP")]
        Qi_PTx_BPP_V2_2_0 = 0x2000,
        #endregion
        #region Single_Port_QI_V2_3
        /// <summary>
        /// BPP <para />
        /// Qi Ver 2.3 Single Port
        /// </summary>
        [Description("2.3 BPP")]
        Qi_PTx_BPP_V2_3 = 0x4000,
        #endregion
        #region EPP
        /// <summary>
        /// EPP <para />
        /// Qi Ver 2.3
        /// </summary>
        [Description("2.3 EPP")]
        Qi_PTx_EPP_EPP5_V2_3 = 0x10000,
        #endregion
        #region Dynamic_MPP
        /// <summary>
        /// 2.0 MPP Comppliance Main Engine Option 00000000
        /// </summary>
        [Description("MPP 2.0")]
        MPP_PTx_Compliance = 0xFF00000001,
        #endregion
        #region Dynamic_MPP_2.1
        /// <summary>
        /// MPP 2.1 Comppliance Main Engine Option 00000000
        /// </summary>
        [Description("MPP 2.1")]
        MPP_PTx_ComplianceV2_1 = 0xFF00000100,
        #endregion
        #region Dynamic_APP_2.1
        /// <summary>
        /// APP 2.1 Comppliance Main Engine Option  11111111
        /// </summary>
        [Description("APP 2.1")]
        MPP_PTx_ComplianceAPP = 0xFF00000200,
        #endregion
        #region Dynamic_MPP_2.2
        /// <summary>
        /// MPP 2.2 Comppliance Main Engine Option 11000000
        /// </summary>
        [Description("2.2 - MPP 25W")]
        MPP_PTx_ComplianceV2_2 = 0xFF00000400,
        #endregion
        #region Dynamic_MPP_2.2_15
        /// <summary>
        /// MPP 2.2 15W Comppliance Main Engine Option 11110000
        /// </summary>
        [Description("2.2 - MPP 15W")]
        MPP_PTx_ComplianceV2_2_15 = 0xFF00000800,
        #endregion
        #region Dynamic_APP_2.2
        /// <summary>
        /// MPP 2.2 Comppliance 15W & 25W Main Engine Option 11111100
        /// </summary>
        [Description("2.2 - APP 15W & 25W")]
        APP_PTx_ComplianceV2_2 = 0xFF00001000,
        #endregion
        #region Dynamic_MPP_2.3
        /// <summary>
        /// MPP 2.3 Comppliance Main Engine Option 11000000
        /// </summary>
        [Description("2.3 - MPP 25W")]
        MPP_PTx_ComplianceV2_3 = 0xFF00002000,
        #endregion
        #region Dynamic_MPP_2.3_15
        /// <summary>
        /// MPP 2.3 15W Comppliance Main Engine Option 11110000.
        /// </summary>
        [Description("2.3 - MPP 15W")]
        MPP_PTx_ComplianceV2_3_15 = 0xFF00004000,
        #endregion
        #region Dynamic_APP_2.3
        /// <summary>
        /// APP 2.3 15W & 25W Comppliance Main Engine Option 11111100
        /// </summary>
        [Description("2.3 - APP 15W & 25W")]
        APP_PTx_ComplianceV2_3 = 0xFF00010000,
        #endregion
        #region Dynamic_MPP_2.0
        /// <summary>
        /// 2.0 MPP Comppliance Main Engine Option 00000001
        /// </summary>
        [Description("2.0 MPP")]
        MPP_PRx_Compliance = 0xEE00000001,
        #endregion
        #region Coil:BPP:1.3,Sink:BPP:1.3
        /// <summary>
        /// Sink:BPP:1.3:BPP:0.2
        /// <para />Sink BPP 1.3 BPP,5 Watt, ver QI_5_W_BPP_0_2, Supports External Power: FALSE<para />
        /// </summary>
        [Description("1.3 BPP")]
        Qi_PRx_Compliance_V133BPP = 0xEE00000100,
        #endregion
        #region Coil:EPP:1.3,Sink:EPP:1.3
        /// <summary>
        /// Sink:EPP:1.3:BPP:0.2
        /// <para />Sink EPP 1.3 BPP,5 Watt, ver QI_5_W_EPP_0_2, Supports External Power: FALSE <para />
        /// </summary>
        [Description("1.3 EPP")]
        Qi_PRx_Compliance_V133EPP = 0xEE00000200,
        #endregion
        #region Coil:BPP:2.0;2.1,Sink:BPP:2.1,BPP:2.0
        /// <summary>
        /// Sink:BPP:2.1:BPP:0.2
        /// <para />Sink BPP 2.1/2.0, 5 Watt, ver QI_5_W_EPP_0_2, Supports External Power: FALSE <para />
        /// </summary>
        [Description("2.0 BPP & 2.1 BPP")]
        Qi_PRx_Compliance_V20_V21BPP = 0xEE00000400,
        #endregion
        #region Coil:EPP:2.0,Sink:EPP:2.0
        /// <summary>
        /// Sink:EPP:2.0:BPP:0.2
        /// <para />Sink EPP 2.0, 5 Watt,ver QI_5_W_EPP_0_2, Supports External Power: FALSE <para />
        /// </summary>
        [Description("2.0 EPP")]
        Qi_PRx_Compliance_V20EPP = 0xEE00000800,
        #endregion
        #region Coil:MPP:2.1,Sink:MPP:2.1
        /// <summary>
        /// Sink_MPP_2.1 <para />
        /// </summary>
        [Description("2.1 MPP")]
        MPP_PRx_Compliance_V21 = 0xEE00001000,
        #endregion
        #region Qi:2.1_EPP
        /// <summary>
        /// Sin:Qi:2.1:EPP:BPP:5_W <para />
        /// </summary>
        [Description("2.1 EPP")]
        Qi_PRx_Compliance_V21EPP = 0xEE00002000,
        #endregion
        #region Qi:2.1_MCMPP
        /// <summary>
        /// Sin:Qi:2.1:MCMPP:BPP:5_W <para />
        /// </summary>
        [Description("2.1 MC-MPP")]
        MCMPP_PRx_Compliance_V21 = 0xEE00004000,
        #endregion
        #region Generic:MPP:V2.2:Sink_MPP_V2.2_25W
        /// <summary>
        /// Sin:Qi:2.2:MPP:BPP:25_W <para />
        /// </summary>
        [Description("2.2 - MPP 25W")]
        MPP_PRx_Compliance_V22 = 0xEE00010000,
        #endregion
        #region Coil:BPP_2.2:Sink_BPP_V2.2_5W
        /// <summary>
        /// Sink:Qi_V2.2_5W_BPP:NEG:DYNAMIC:2.2 <para />
        /// </summary>
        [Description("2.2 - BPP ")]
        Qi_PRx_Compliance_V22BPP = 0xEE00020000,
        #endregion
        #region Coil:EPP_2.2:Sink_EPP_V2.2_5W
        /// <summary>
        /// Sink:Qi_2.2:BPP:DYNAMIC_2.2:QI_2.2_EPP_0_2 <para />
        /// </summary>
        [Description("2.2 - EPP")]
        Qi_PRx_Compliance_V22EPP = 0xEE00040000,
        #endregion
        #region Coil:MCMPP:MCMPM:V2.2,Sink_MCMPP_MCMPM_V2.2_25W
        /// <summary>
        /// Sink:Qi_PRx_Compliance_V22:MCMPE_MCMPM <para />
        /// </summary>
        [Description("2.2 - MCPE&MCPM")]
        MCMPP_PRx_Compliance_V22 = 0xEE00080000,
        #endregion
        #region Dynamic:MPP_V2.2:Sink_MPP_V2.2_15W
        /// <summary>
        /// Sin:Qi:2.2:15W:MPP:BPP <para />
        /// </summary>
        [Description("2.2 - MPP 15W")]
        MPP_PRx_Compliance_V22_15 = 0xEE00100000,
        #endregion
        #region Qi:MPP:V2.3:Sink_V2.3_MPP_25W
        /// <summary>
        /// Sink_MPP_V2.3_25W
        /// </summary>
        [Description("2.3 - MPP 25W")]
        MPP_PRx_Compliance_V23 = 0xEE00200000,
        #endregion
        #region Coil:BPP_2.3:Sink_BPP_V2.3_5W
        /// <summary>
        /// Sink:Qi_V2.3_5W_BPP:BPP_NEG_DYNAMIC_V2_3
        /// </summary>
        [Description("2.3 - BPP")]
        Qi_PRx_Compliance_V23BPP = 0xEE00400000,
        #endregion
        #region Coil:EPP_2.3:Sink_EPP_V2.3_5W
        /// <summary>
        /// Sink:Qi_V2.3_5W_EPP:BPP_NEG_DYNAMIC_V2_3 <para />
        /// </summary>
        [Description("2.3 - EPP")]
        Qi_PRx_Compliance_V23EPP = 0xEE00800000,
        #endregion
        #region Coil:MCMPP:MCMPM:V2.3,Sink_MCMPP_MCMPM_V2.3_25W
        /// <summary>
        /// Sink:Qi_PRx_Compliance_V23:MCMPE_MCMPM
        /// </summary>
        [Description("2.3 - MCPE&MCPM")]
        MCMPP_PRx_Compliance_V23 = 0xEE01000000,
        #endregion
        #region Dynamic:MPP_V2.3:Sink_MPP_V2.3_15W
        /// <summary>
        /// Sin:Qi:2.3:MPP_15W:BPP
        /// </summary>
        [Description("2.3 - MPP 15W")]
        MPP_PRx_Compliance_V23_15 = 0xEE02000000,
        #endregion
        /// <summary>
        /// Members are stored as long because the grouped codes exceed 32 bits; 0xFF00000001 is
        /// above the largest uint, 0xFFFFFFFF.
        /// </summary>
        NONE = 0xEE02000001
        , All = NONE
        , [Description("1.3 BPP")] WirelessAccessory = Qi_PRx_Compliance_V133BPP
        , [Description("1.3 EPP")] WirelessAccessory1 = Qi_PRx_Compliance_V133EPP
        , [Description("2.0 BPP & 2.1 BPP")] WirelessAccessoryEPP = Qi_PRx_Compliance_V20_V21BPP
        , [Description("2.0 EPP")] WirelessAccessoryEPP1 = Qi_PRx_Compliance_V20EPP
        , [Description("2.1 EPP")] WirelessAccessoryEPP1_9_B = Qi_PRx_Compliance_V21EPP
        , [Description("2.2 - BPP ")] WirelessAccessoryEPP1_msc_15W_Under = Qi_PRx_Compliance_V22BPP
        , [Description("2.2 - EPP")] WirelessAccessoryEPP1_msc_25W_Under = Qi_PRx_Compliance_V22EPP
        , [Description("2.3 - BPP")] WireeAccessoryAirfuelAccessoryEPP1 = Qi_PRx_Compliance_V23BPP
        , [Description("2.3 - EPP")] WirelessAccessoryAirfuelAccessoryEPP1_9_A = Qi_PRx_Compliance_V23EPP
        , WirelessAccessoryMPP_Primary_15W = 0xff00010012
        , WirelessAccessoryMPP_Primary_25W_EPP = 0xff00010013
        , WirelessAccessoryMPP_Primary_25W = 0xff00010014
        , WirelessAccessoryMPP_EPP = 0xff00010015
        , WirelessAccessoryMPP_Secondary_15W = 0xff00010016
        , WirelessAccessoryMPP_EPP1 = 0xff00010017
        , WirelessAccessoryMPP_Secondary_25W_EPP = 0xff00010018
        , WirelessAccessoryMPP_Secondary_25W = 0xff00010019
        , WirelessAccessoryMPP_Secondary_25W_EPP1 = 0xff0001001a
    }
}
