// Stand-in for the eBay .NET SDK (eBay.Service.Core.Soap): GeteBayDetails, its request, response and detail types.
using System.Collections.Generic;
using System.Xml.Serialization;

namespace eBay.Service.Core.Soap
{
    public enum ShippingTypeCodeType { Flat, Calculated, Freight, Free, NotSpecified, FlatDomesticCalculatedInternational, CalculatedDomesticFlatInternational, FreightFlat, CustomCode }

    public enum ShippingCarrierCodeType { Chronopost, ColiposteDomestic, ColiposteInternational, Correos, CustomCode, DeutschePost, DHL, FedEx, GlobalShipping_MultiCarrier, Hermes, iLoxx, Nacex, Other, Seur, UPS, USPS }

    public enum ShippingPackageCodeType { None, Letter, LargeEnvelope, USPSLargePack, VeryLargePack, ExtraLargePack, UPSLetter, USPSFlatRateEnvelope, PackageThickEnvelope, Roll, Europallet, OneWayPallet, BulkyGoods, Furniture, Cars, Motorbikes, Caravan, IndustryVehicles, ParcelOrPaddedEnvelope, SmallCanadaPostBox, MediumCanadaPostBox, LargeCanadaPostBox, SmallCanadaPostBubbleMailer, MediumCanadaPostBubbleMailer, LargeCanadaPostBubbleMailer, PaddedBags, ToughBags, ExpandableToughBags, MailingBoxes, Winepak, CustomCode }

    public enum PeriodCodeType { Days_1, Days_30, Days_180, Days_360, Days_540, CustomCode }

    public enum CountryCodeType { AF, AL, DZ, AS, AD, AO, AI, AQ, AG, AR, AM, AW, AU, AT, AZ, BS, BH, BD, BB, BY, BE, BZ, BJ, BM, BT, BO, BA, BW, BV, BR, IO, BN, BG, BF, BI, KH, CM, CA, CV, KY, CF, TD, CL, CN, CX, CC, CO, KM, CG, CD, CK, CR, CI, HR, CU, CY, CZ, DK, DJ, DM, DO, TP, EC, EG, SV, GQ, ER, EE, ET, FK, FO, FJ, FI, FR, GF, PF, TF, GA, GM, GE, DE, GH, GI, GR, GL, GD, GP, GU, GT, GN, GW, GY, HT, HM, VA, HN, HK, HU, IS, IN, ID, IR, IQ, IE, IL, IT, JM, JP, JO, KZ, KE, KI, KP, KR, KW, KG, LA, LV, LB, LS, LR, LY, LI, LT, LU, MO, MK, MG, MW, MY, MV, ML, MT, MH, MQ, MR, MU, YT, MX, FM, MD, MC, MN, MS, MA, MZ, MM, NA, NR, NP, NL, AN, NC, NZ, NI, NE, NG, NU, NF, MP, NO, OM, PK, PW, PS, PA, PG, PY, PE, PH, PN, PL, PT, PR, QA, RE, RO, RU, RW, SH, KN, LC, PM, VC, WS, SM, ST, SA, SN, SC, SL, SG, SK, SI, SB, SO, ZA, GS, ES, LK, SD, SR, SJ, SZ, SE, CH, SY, TW, TJ, TZ, TH, TG, TK, TO, TT, TN, TR, TM, TC, TV, UG, UA, AE, GB, US, UM, UY, UZ, VU, VE, VN, VG, VI, WF, EH, YE, YU, ZM, ZW, AA, QM, QN, QO, QP, JE, GG, ZZ, RS, ME, CS, CustomCode }
}
