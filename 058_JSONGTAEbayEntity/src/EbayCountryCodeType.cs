/*
 * Enum of two-letter member names plus CustomCode, each given an explicit integer. Values climb by
 * one in declaration order from AF at 0 to ME at 248; only the last two break that pattern, with
 * CS at 250 declared before CustomCode at 249. Because every value is written out, reordering the
 * declarations changes nothing, while renumbering a member changes how it converts to and from
 * int.
 */
#pragma warning disable 1591

namespace JSON.GTA.Ebay.Entity
{
    using System = global::System;


    /// <summary>
    /// ToString and Enum.Parse use these exact member names, so the text form is case-sensitive
    /// unless Parse is asked to ignore case.
    /// </summary>
    public enum EbayCountryCodeType
    {

        /// <summary>
        /// Holding 0, AF is also default(EbayCountryCodeType), so a field that is never assigned
        /// reads as AF rather than as CustomCode.
        /// </summary>
        AF = 0,

        AL = 1,

        DZ = 2,

        AS = 3,

        AD = 4,

        AO = 5,

        AI = 6,

        AQ = 7,

        AG = 8,

        AR = 9,

        AM = 10,

        AW = 11,

        AU = 12,

        AT = 13,

        AZ = 14,

        BS = 15,

        BH = 16,

        BD = 17,

        BB = 18,

        BY = 19,

        BE = 20,

        BZ = 21,

        BJ = 22,

        BM = 23,

        BT = 24,

        BO = 25,

        BA = 26,

        BW = 27,

        BV = 28,

        BR = 29,

        IO = 30,

        BN = 31,

        BG = 32,

        BF = 33,

        BI = 34,

        KH = 35,

        CM = 36,

        CA = 37,

        CV = 38,

        KY = 39,

        CF = 40,

        TD = 41,

        CL = 42,

        CN = 43,

        CX = 44,

        CC = 45,

        CO = 46,

        KM = 47,

        CG = 48,

        CD = 49,

        CK = 50,

        CR = 51,

        CI = 52,

        HR = 53,

        CU = 54,

        CY = 55,

        CZ = 56,

        DK = 57,

        DJ = 58,

        DM = 59,

        DO = 60,

        TP = 61,

        EC = 62,

        EG = 63,

        SV = 64,

        GQ = 65,

        ER = 66,

        EE = 67,

        ET = 68,

        FK = 69,

        FO = 70,

        FJ = 71,

        FI = 72,

        FR = 73,

        GF = 74,

        PF = 75,

        TF = 76,

        GA = 77,

        GM = 78,

        GE = 79,

        DE = 80,

        GH = 81,

        GI = 82,

        GR = 83,

        GL = 84,

        GD = 85,

        GP = 86,

        GU = 87,

        GT = 88,

        GN = 89,

        GW = 90,

        GY = 91,

        HT = 92,

        HM = 93,

        VA = 94,

        HN = 95,

        HK = 96,

        HU = 97,

        IS = 98,

        IN = 99,

        ID = 100,

        IR = 101,

        IQ = 102,

        IE = 103,

        IL = 104,

        IT = 105,

        JM = 106,

        JP = 107,

        JO = 108,

        KZ = 109,

        KE = 110,

        KI = 111,

        KP = 112,

        KR = 113,

        KW = 114,

        KG = 115,

        LA = 116,

        LV = 117,

        LB = 118,

        LS = 119,

        LR = 120,

        LY = 121,

        LI = 122,

        LT = 123,

        LU = 124,

        MO = 125,

        MK = 126,

        MG = 127,

        MW = 128,

        MY = 129,

        MV = 130,

        ML = 131,

        MT = 132,

        MH = 133,

        MQ = 134,

        MR = 135,

        MU = 136,

        YT = 137,

        MX = 138,

        FM = 139,

        MD = 140,

        MC = 141,

        MN = 142,

        MS = 143,

        MA = 144,

        MZ = 145,

        MM = 146,

        NA = 147,

        NR = 148,

        NP = 149,

        NL = 150,

        AN = 151,

        NC = 152,

        NZ = 153,

        NI = 154,

        NE = 155,

        NG = 156,

        NU = 157,

        NF = 158,

        MP = 159,

        NO = 160,

        OM = 161,

        PK = 162,

        PW = 163,

        PS = 164,

        PA = 165,

        PG = 166,

        PY = 167,

        PE = 168,

        PH = 169,

        PN = 170,

        PL = 171,

        PT = 172,

        PR = 173,

        QA = 174,

        RE = 175,

        RO = 176,

        RU = 177,

        RW = 178,

        SH = 179,

        KN = 180,

        LC = 181,

        PM = 182,

        VC = 183,

        WS = 184,

        SM = 185,

        ST = 186,

        SA = 187,

        SN = 188,

        SC = 189,

        SL = 190,

        SG = 191,

        SK = 192,

        SI = 193,

        SB = 194,

        SO = 195,

        ZA = 196,

        GS = 197,

        ES = 198,

        LK = 199,

        SD = 200,

        SR = 201,

        SJ = 202,

        SZ = 203,

        SE = 204,

        CH = 205,

        SY = 206,

        TW = 207,

        TJ = 208,

        TZ = 209,

        TH = 210,

        TG = 211,

        TK = 212,

        TO = 213,

        TT = 214,

        TN = 215,

        TR = 216,

        TM = 217,

        TC = 218,

        TV = 219,

        UG = 220,

        UA = 221,

        AE = 222,

        GB = 223,

        US = 224,

        UM = 225,

        UY = 226,

        UZ = 227,

        VU = 228,

        VE = 229,

        VN = 230,

        VG = 231,

        VI = 232,

        WF = 233,

        EH = 234,

        YE = 235,

        YU = 236,

        ZM = 237,

        ZW = 238,

        AA = 239,

        QM = 240,

        QN = 241,

        QO = 242,

        QP = 243,

        JE = 244,

        GG = 245,

        ZZ = 246,

        RS = 247,

        /// <summary>
        /// ME at 248 ends the unbroken run; a member added after it must avoid 249 and 250, which
        /// are both taken.
        /// </summary>
        ME = 248,

        /// <summary>
        /// CS holds 250 although it is declared before CustomCode; Enum.GetValues and GetNames sort
        /// by value, so they list CustomCode before CS.
        /// </summary>
        CS = 250,

        /// <summary>
        /// CustomCode fills 249 below CS; casting an int below 0 or above 250 gives a value with no
        /// name, which ToString prints as the bare number.
        /// </summary>
        CustomCode = 249,

    }

}

#pragma warning restore 1591
