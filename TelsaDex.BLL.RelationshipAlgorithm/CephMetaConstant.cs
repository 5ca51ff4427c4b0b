/*
 * Holds fixed string IDs for two sets of items, the P_ fields and the R_ fields, and maps each ID
 * to the short name shown for it. Both maps are built once, when the class is first used, from the
 * ID fields declared above them. Internal read-only properties hand the maps out. Lookups go only
 * from ID to name, so finding an ID by its name means scanning the values.
 */
using System.Collections.Generic;

namespace TelsaDex.BLL.RelationshipAlgorithm
{
    internal class CephMetaConstant
    {
        /// <summary>
        /// IDs for the P_ set; each one becomes a dictionary key below, so every value must stay
        /// unique within the set.
        /// </summary>
        public static readonly string
            P_P = "048D5FBEEF2040E382EAB4D6B43C5BCB",
            P_Po = "0E41EB1C311C4711AA15792C66780968",
            P_B = "1D5CB3093065472389E97FDB5668D0BF",
            P_S = "2938D04F64704C38B7FC94659CDD5D07",
            P_Me = "2C222A3B7EC64DE3B37046A5A952C4FB",
            P_LIA = "58181757B116485BBF484A2720FD447E",
            P_UI = "64D99C22B37B4BD98E883088EDF05B72",
            P_N = "68CB33DAD61D43A2B077559249531151",
            P_A = "903FA5246C554DF5BCACDA74A487B9CA",
            P_LI = "A2CC5D51B90C4FAA8D5DF84E74C1C380",
            P_T2 = "AF9532B9C4674B8EB120FA445F8BD836",
            P_Or = "B5A2DADD2BED47F989F7C1F2423238EE",
            P_Gn = "BF882E2A8BF1461F8E12BA8CBA64E5E9",
            P_UIA = "C04116E838EC49B7913CC61A02491ED1",
            P_Go = "4A27CECFE1104B35A03AB244FD98D6CC",
            P_PNS = "6E70AC7576A843DDA67F050802C0C911",
            P_Pg = "74D5FC9BD1B04AB096423C3B8DDD5CCE",
            P_Ls = "82204F405E0745AC8F5FED48E54C7FD4",
            P_Li = "905622DEAA2B4556B39D1687A247E2D2",
            P_Sn = "B8A208A0E3CD4C43BE75C368ED08CD34",
            P_Ar = "C3DD80BF06094D62A88C46F708F314FF",
            P_ANS = "CA5CE55A4EB14F41BD7587A0DB456101";

        /// <summary>
        /// IDs for the R_ set, in the same 32-character form as the P_ IDs and keyed into their own
        /// map below.
        /// </summary>
        public static readonly string
            R_XiaHeJiao = "099209EB74364F2BBABC3C2F1D8E56BC",
            R_ANB = "123D5456170642C6A9BA333BC7906514",
            R_1_SN = "187F04B2104D4AB79A2145DD921C074A",
            R_1_NAAngle = "19D54F5D967944809539BBCF1F6FA8A0",
            R_1_NALength = "2816987ECC864FF19114DF4E8E8F3BFD",
            R_MP_FH = "2DD6A094B49140C4878DFF26437BFC2D",
            R_MP_SN = "30DDAE9F4888429D893D15B24AE637E1",
            R_NP_FH = "3A85916689C0455A81DF4697D9B6AD18",
            R_Yaxis = "464E998FAE9A4B049849D21A1F951CF4",
            R_AB_MP = "4A8D9575AEB54D7F80387E90DAB05886",
            R_ODI = "4CF621FE45B641C5B7CF722C43353661",
            R_PP_FH = "5D84BE2469A84D0DAAF0671BD44ABF4C",
            R_AB_NP = "6BE3FCF745BA4D7EA8324F8E25A2F793",
            R_SNA = "8E9AB1CA3E0345008F9971A465590B73",
            R_XiaChunTuDu = "AC3C3663547D41C7A5D358362D9E91B7",
            R_1_MP = "AF7C00F2228E418DB3CB71F57F76A261",
            R_Po_NB = "BAE6566056A6455C8F69575F0F17E698",
            R_NA_PA = "D535A4826F544E3A8A128354070B1F78",
            R_APDI = "E0867F4E5CBB48D8A2C58A52AE69B22E",
            R_1_1 = "E1753A3EEE99460FBF5485C54D4369A9",
            R_1_NBLength = "E18625CC873845AA97C813FEFA0876D2",
            R_SNB = "E2F70B193B094998A484DE85430D896E",
            R_ShangChunTuDu = "E4F2DE3090574079B2FAF87FD09524A2",
            R_EI = "FE725C4DC26C4AA9878D01976FC857FE",
            R_1_NBAngle = "FEA84AFCC5B748AA8F5E85A362ACB543";

        /// <summary>
        /// Static field initializers run in textual order, so this map must stay declared after the
        /// P_ fields; if it moved above them its keys would still be null, Add would throw, and the
        /// type initializer would fail. A repeated key throws the same way. The names for P_Go and
        /// P_Pg end in a typographic right quote, not an ASCII apostrophe.
        /// </summary>
        private static Dictionary<string, string> pointMetaIdName = new Dictionary<string, string>()
        {
            {P_P, "P"},
            {P_Po, "Po"},
            {P_B, "B"},
            {P_S, "S"},
            {P_Me, "Me"},
            {P_LIA, "LIA"},
            {P_UI, "UI"},
            {P_N, "N"},
            {P_A, "A"},
            {P_LI, "LI"},
            {P_T2, "T2"},
            {P_Or, "Or"},
            {P_Gn, "Gn"},
            {P_UIA, "UIA"},
            {P_Go, "Go’"},
            {P_PNS, "PNS"},
            {P_Pg, "Pg’"},
            {P_Ls, "Ls"},
            {P_Li, "Li"},
            {P_Sn, "Sn"},
            {P_Ar, "Ar"},
            {P_ANS, "ANS"}
        };

        /// <summary>
        /// The same ordering rule holds for the R_ fields. The names are kept verbatim, with
        /// non-ASCII characters and full-width or mixed parentheses around unit text, so comparing
        /// them with typed text needs the exact characters.
        /// </summary>
        private static Dictionary<string, string> relationshipMetaIdName = new Dictionary<string, string>()
        {
            {R_XiaHeJiao, "下颌角"},
            {R_ANB, "ANB"},
            {R_1_SN, "ḻ-SN"},
            {R_1_NAAngle, "ḻ-NA"},
            {R_1_NALength, "ḻ-NA（mm）"},
            {R_MP_FH, "MP-FH"},
            {R_MP_SN, "MP-SN"},
            {R_NP_FH, "NP-FH"},
            {R_Yaxis, "Y axis"},
            {R_AB_MP, "AB-MP"},
            {R_ODI, "ODI"},
            {R_PP_FH, "PP-FH"},
            {R_AB_NP, "AB-NP"},
            {R_SNA, "SNA"},
            {R_XiaChunTuDu, "下唇凸度（mm）"},
            {R_1_MP, "Ī-MP"},
            {R_Po_NB, "Po-NB（mm)"},
            {R_NA_PA, "NA-PA"},
            {R_APDI, "APDI"},
            {R_1_1, "ḻ-Ī"},
            {R_1_NBLength, "Ī-NB（mm）"},
            {R_SNB, "SNB"},
            {R_ShangChunTuDu, "上唇凸度（mm）"},
            {R_EI, "EI"},
            {R_1_NBAngle, "Ī-NB"}
        };

        /// <summary>
        /// Returns the shared dictionary itself, not a copy, so an entry added or removed through
        /// it changes what every later caller sees; the property only prevents replacing the whole
        /// map.
        /// </summary>
        internal static Dictionary<string, string> PointMetaIDAndName { get { return pointMetaIdName; } }

        /// <summary>
        /// Works like the point map: each call returns the one map built at type initialization.
        /// </summary>
        internal static Dictionary<string, string> RelationshipMetaIDAndName
        {
            get
            {
                return relationshipMetaIdName;
            }
        }
    }
}
