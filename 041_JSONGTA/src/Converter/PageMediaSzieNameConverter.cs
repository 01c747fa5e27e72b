/*
 * Turns a PageMediaSizeName value from System.Printing into display text for WPF data binding, one
 * way only. Convert tests the incoming object's type, then a single switch maps each listed paper,
 * envelope, roll and card size to the lang member with the same identifier. Anything that is not a
 * listed size falls through to lang.Unknown. ConvertBack refuses to run, so bindings using this
 * converter must not push text back to the source. The class holds no state, so one instance can
 * be shared by any number of bindings.
 */
using System;
using System.Globalization;
using System.Printing;
using System.Windows.Data;
namespace JSON.GTA.Converter
{
    /// <summary>
    /// Public, with only the implicit parameterless constructor, so XAML can create it as a
    /// resource. It keeps no fields, so every call depends only on its value argument. targetType,
    /// parameter and culture are ignored in both directions, and the text returned comes entirely
    /// from lang's members.
    /// </summary>
    public class PageMediaSzieNameConverter:IValueConverter
    {

        #region IValueConverter 成员

        /// <summary>
        /// Returns object rather than string, so the binding receives whatever the chosen lang
        /// member holds. Each case returns at once, so there is no fall-through between labels and
        /// their order has no effect on the result. C# rejects a duplicate case label at compile
        /// time, so each size can map to only one member.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The type test guards the cast below. Null, a string that happens to hold a size
            // name, or any other object skips the switch and yields lang.Unknown instead of
            // throwing an InvalidCastException.
            if (value is PageMediaSizeName)
            {
                // Unboxing is only safe because of the type test above. Moving this cast outside
                // the if would throw for any value that is not a PageMediaSizeName.
                PageMediaSizeName type = (PageMediaSizeName)value;
                // Sizes are listed by family, not in numeric enum order. A new size needs both a
                // case here and a lang member of the same name. Without the case it shows as
                // unknown, and without the member the file does not compile.
                switch (type)
                {
                    // ISO A series. ISOA10 sits right after ISOA1, following the alphabetical
                    // order of the names rather than size order. Because every case returns
                    // directly, this placement changes nothing.
                    case PageMediaSizeName.ISOA0:
                        return lang.ISOA0;
                    case PageMediaSizeName.ISOA1:
                        return lang.ISOA1;
                    case PageMediaSizeName.ISOA10:
                        return lang.ISOA10;
                    case PageMediaSizeName.ISOA2:
                        return lang.ISOA2;
                    case PageMediaSizeName.ISOA3:
                        return lang.ISOA3;
                    // Rotated and Extra variants are separate enum values, each with its own case
                    // and its own lang member. The converter never derives their text from the
                    // base size, for example by appending a suffix to lang.ISOA3.
                    case PageMediaSizeName.ISOA3Rotated:
                        return lang.ISOA3Rotated;
                    case PageMediaSizeName.ISOA3Extra:
                        return lang.ISOA3Extra;
                    case PageMediaSizeName.ISOA4:
                        return lang.ISOA4;
                    case PageMediaSizeName.ISOA4Rotated:
                        return lang.ISOA4Rotated;
                    case PageMediaSizeName.ISOA4Extra:
                        return lang.ISOA4Extra;
                    case PageMediaSizeName.ISOA5:
                        return lang.ISOA5;
                    case PageMediaSizeName.ISOA5Rotated:
                        return lang.ISOA5Rotated;
                    case PageMediaSizeName.ISOA5Extra:
                        return lang.ISOA5Extra;
                    case PageMediaSizeName.ISOA6:
                        return lang.ISOA6;
                    case PageMediaSizeName.ISOA6Rotated:
                        return lang.ISOA6Rotated;
                    case PageMediaSizeName.ISOA7:
                        return lang.ISOA7;
                    case PageMediaSizeName.ISOA8:
                        return lang.ISOA8;
                    case PageMediaSizeName.ISOA9:
                        return lang.ISOA9;
                    // ISO B series, followed by the B-based envelope and extra sizes. As with the
                    // A series, base, envelope and extra forms each map one to one onto
                    // identically named lang members.
                    case PageMediaSizeName.ISOB0:
                        return lang.ISOB0;
                    case PageMediaSizeName.ISOB1:
                        return lang.ISOB1;
                    case PageMediaSizeName.ISOB10:
                        return lang.ISOB10;
                    case PageMediaSizeName.ISOB2:
                        return lang.ISOB2;
                    case PageMediaSizeName.ISOB3:
                        return lang.ISOB3;
                    case PageMediaSizeName.ISOB4:
                        return lang.ISOB4;
                    case PageMediaSizeName.ISOB4Envelope:
                        return lang.ISOB4Envelope;
                    case PageMediaSizeName.ISOB5Envelope:
                        return lang.ISOB5Envelope;
                    case PageMediaSizeName.ISOB5Extra:
                        return lang.ISOB5Extra;
                    case PageMediaSizeName.ISOB7:
                        return lang.ISOB7;
                    case PageMediaSizeName.ISOB8:
                        return lang.ISOB8;
                    case PageMediaSizeName.ISOB9:
                        return lang.ISOB9;
                    // ISO C series and C envelope sizes. The combined value ISOC6C5Envelope is
                    // mapped as a single name, like any other, rather than being split into its
                    // two parts.
                    case PageMediaSizeName.ISOC0:
                        return lang.ISOC0;
                    case PageMediaSizeName.ISOC1:
                        return lang.ISOC1;
                    case PageMediaSizeName.ISOC10:
                        return lang.ISOC10;
                    case PageMediaSizeName.ISOC2:
                        return lang.ISOC2;
                    case PageMediaSizeName.ISOC3:
                        return lang.ISOC3;
                    case PageMediaSizeName.ISOC3Envelope:
                        return lang.ISOC3Envelope;
                    case PageMediaSizeName.ISOC4:
                        return lang.ISOC4;
                    case PageMediaSizeName.ISOC4Envelope:
                        return lang.ISOC4Envelope;
                    case PageMediaSizeName.ISOC5:
                        return lang.ISOC5;
                    case PageMediaSizeName.ISOC5Envelope:
                        return lang.ISOC5Envelope;
                    case PageMediaSizeName.ISOC6:
                        return lang.ISOC6;
                    case PageMediaSizeName.ISOC6Envelope:
                        return lang.ISOC6Envelope;
                    case PageMediaSizeName.ISOC6C5Envelope:
                        return lang.ISOC6C5Envelope;
                    case PageMediaSizeName.ISOC7:
                        return lang.ISOC7;
                    case PageMediaSizeName.ISOC8:
                        return lang.ISOC8;
                    case PageMediaSizeName.ISOC9:
                        return lang.ISOC9;
                    // DL envelopes and SRA3 close the ISO block. JapanQuadrupleHagakiPostcard sits
                    // here, apart from the other Japan entries further down, which again has no
                    // effect on lookup.
                    case PageMediaSizeName.ISODLEnvelope:
                        return lang.ISODLEnvelope;
                    case PageMediaSizeName.ISODLEnvelopeRotated:
                        return lang.ISODLEnvelopeRotated;
                    case PageMediaSizeName.ISOSRA3:
                        return lang.ISOSRA3;
                    case PageMediaSizeName.JapanQuadrupleHagakiPostcard:
                        return lang.JapanQuadrupleHagakiPostcard;
                    // JIS B series, kept separate from the ISO B cases above. Each JIS value names
                    // its own JIS member, so a JIS size never resolves to ISO text even when the
                    // numbers match.
                    case PageMediaSizeName.JISB0:
                        return lang.JISB0;
                    case PageMediaSizeName.JISB1:
                        return lang.JISB1;
                    case PageMediaSizeName.JISB10:
                        return lang.JISB10;
                    case PageMediaSizeName.JISB2:
                        return lang.JISB2;
                    case PageMediaSizeName.JISB3:
                        return lang.JISB3;
                    case PageMediaSizeName.JISB4:
                        return lang.JISB4;
                    case PageMediaSizeName.JISB4Rotated:
                        return lang.JISB4Rotated;
                    case PageMediaSizeName.JISB5:
                        return lang.JISB5;
                    case PageMediaSizeName.JISB5Rotated:
                        return lang.JISB5Rotated;
                    case PageMediaSizeName.JISB6:
                        return lang.JISB6;
                    case PageMediaSizeName.JISB6Rotated:
                        return lang.JISB6Rotated;
                    case PageMediaSizeName.JISB7:
                        return lang.JISB7;
                    case PageMediaSizeName.JISB8:
                        return lang.JISB8;
                    case PageMediaSizeName.JISB9:
                        return lang.JISB9;
                    // Japanese envelopes and postcards, each with a Rotated partner mapped to its
                    // own lang member. JapanYou4Envelope is here, but its rotated form only
                    // appears in the later Japan block, which still works because case order does
                    // not matter.
                    case PageMediaSizeName.JapanChou3Envelope:
                        return lang.JapanChou3Envelope;
                    case PageMediaSizeName.JapanChou3EnvelopeRotated:
                        return lang.JapanChou3EnvelopeRotated;
                    case PageMediaSizeName.JapanChou4Envelope:
                        return lang.JapanChou4Envelope;
                    case PageMediaSizeName.JapanChou4EnvelopeRotated:
                        return lang.JapanChou4EnvelopeRotated;
                    case PageMediaSizeName.JapanHagakiPostcard:
                        return lang.JapanHagakiPostcard;
                    case PageMediaSizeName.JapanHagakiPostcardRotated:
                        return lang.JapanHagakiPostcardRotated;
                    case PageMediaSizeName.JapanKaku2Envelope:
                        return lang.JapanKaku2Envelope;
                    case PageMediaSizeName.JapanKaku2EnvelopeRotated:
                        return lang.JapanKaku2EnvelopeRotated;
                    case PageMediaSizeName.JapanKaku3Envelope:
                        return lang.JapanKaku3Envelope;
                    case PageMediaSizeName.JapanKaku3EnvelopeRotated:
                        return lang.JapanKaku3EnvelopeRotated;
                    case PageMediaSizeName.JapanYou4Envelope:
                        return lang.JapanYou4Envelope;
                    // North American sizes named by inch dimensions. For example,
                    // NorthAmerica10x11 returns lang.NorthAmerica10x11. The numbers in the name
                    // are never parsed; the value is only matched as an enum constant.
                    case PageMediaSizeName.NorthAmerica10x11:
                        return lang.NorthAmerica10x11;
                    case PageMediaSizeName.NorthAmerica10x14:
                        return lang.NorthAmerica10x14;
                    case PageMediaSizeName.NorthAmerica11x17:
                        return lang.NorthAmerica11x17;
                    case PageMediaSizeName.NorthAmerica9x11:
                        return lang.NorthAmerica9x11;
                    // Architecture sheets A to E, followed by the plain C, D and E sheets, which
                    // are distinct enum values with their own members.
                    case PageMediaSizeName.NorthAmericaArchitectureASheet:
                        return lang.NorthAmericaArchitectureASheet;
                    case PageMediaSizeName.NorthAmericaArchitectureBSheet:
                        return lang.NorthAmericaArchitectureBSheet;
                    case PageMediaSizeName.NorthAmericaArchitectureCSheet:
                        return lang.NorthAmericaArchitectureCSheet;
                    case PageMediaSizeName.NorthAmericaArchitectureDSheet:
                        return lang.NorthAmericaArchitectureDSheet;
                    case PageMediaSizeName.NorthAmericaArchitectureESheet:
                        return lang.NorthAmericaArchitectureESheet;
                    case PageMediaSizeName.NorthAmericaCSheet:
                        return lang.NorthAmericaCSheet;
                    case PageMediaSizeName.NorthAmericaDSheet:
                        return lang.NorthAmericaDSheet;
                    case PageMediaSizeName.NorthAmericaESheet:
                        return lang.NorthAmericaESheet;
                    case PageMediaSizeName.NorthAmericaExecutive:
                        return lang.NorthAmericaExecutive;
                    // The fanfold, legal and letter families, including the Rotated, Extra and
                    // Plus letter variants, each resolved by exact enum match.
                    case PageMediaSizeName.NorthAmericaGermanLegalFanfold:
                        return lang.NorthAmericaGermanLegalFanfold;
                    case PageMediaSizeName.NorthAmericaGermanStandardFanfold:
                        return lang.NorthAmericaGermanStandardFanfold;
                    case PageMediaSizeName.NorthAmericaLegal:
                        return lang.NorthAmericaLegal;
                    case PageMediaSizeName.NorthAmericaLegalExtra:
                        return lang.NorthAmericaLegalExtra;
                    case PageMediaSizeName.NorthAmericaLetter:
                        return lang.NorthAmericaLetter;
                    case PageMediaSizeName.NorthAmericaLetterRotated:
                        return lang.NorthAmericaLetterRotated;
                    case PageMediaSizeName.NorthAmericaLetterExtra:
                        return lang.NorthAmericaLetterExtra;
                    case PageMediaSizeName.NorthAmericaLetterPlus:
                        return lang.NorthAmericaLetterPlus;
                    // North American envelope sizes. The numbered envelopes each have their own
                    // case, and only Number10 also has a Rotated entry.
                    case PageMediaSizeName.NorthAmericaMonarchEnvelope:
                        return lang.NorthAmericaMonarchEnvelope;
                    case PageMediaSizeName.NorthAmericaNote:
                        return lang.NorthAmericaNote;
                    case PageMediaSizeName.NorthAmericaNumber10Envelope:
                        return lang.NorthAmericaNumber10Envelope;
                    case PageMediaSizeName.NorthAmericaNumber10EnvelopeRotated:
                        return lang.NorthAmericaNumber10EnvelopeRotated;
                    case PageMediaSizeName.NorthAmericaNumber9Envelope:
                        return lang.NorthAmericaNumber9Envelope;
                    case PageMediaSizeName.NorthAmericaNumber11Envelope:
                        return lang.NorthAmericaNumber11Envelope;
                    case PageMediaSizeName.NorthAmericaNumber12Envelope:
                        return lang.NorthAmericaNumber12Envelope;
                    case PageMediaSizeName.NorthAmericaNumber14Envelope:
                        return lang.NorthAmericaNumber14Envelope;
                    case PageMediaSizeName.NorthAmericaPersonalEnvelope:
                        return lang.NorthAmericaPersonalEnvelope;
                    case PageMediaSizeName.NorthAmericaQuarto:
                        return lang.NorthAmericaQuarto;
                    case PageMediaSizeName.NorthAmericaStatement:
                        return lang.NorthAmericaStatement;
                    case PageMediaSizeName.NorthAmericaSuperA:
                        return lang.NorthAmericaSuperA;
                    case PageMediaSizeName.NorthAmericaSuperB:
                        return lang.NorthAmericaSuperB;
                    case PageMediaSizeName.NorthAmericaTabloid:
                        return lang.NorthAmericaTabloid;
                    case PageMediaSizeName.NorthAmericaTabloidExtra:
                        return lang.NorthAmericaTabloidExtra;
                    // Sizes grouped by the enum under OtherMetric, mapped the same way as the
                    // rest.
                    case PageMediaSizeName.OtherMetricA4Plus:
                        return lang.OtherMetricA4Plus;
                    case PageMediaSizeName.OtherMetricA3Plus:
                        return lang.OtherMetricA3Plus;
                    case PageMediaSizeName.OtherMetricFolio:
                        return lang.OtherMetricFolio;
                    case PageMediaSizeName.OtherMetricInviteEnvelope:
                        return lang.OtherMetricInviteEnvelope;
                    case PageMediaSizeName.OtherMetricItalianEnvelope:
                        return lang.OtherMetricItalianEnvelope;
                    // PRC envelope sizes 1 to 10 and the 16K and 32K sheets. Nearly every entry is
                    // paired with a Rotated case, plus a separate PRC32KBig value.
                    case PageMediaSizeName.PRC1Envelope:
                        return lang.PRC1Envelope;
                    case PageMediaSizeName.PRC1EnvelopeRotated:
                        return lang.PRC1EnvelopeRotated;
                    case PageMediaSizeName.PRC10Envelope:
                        return lang.PRC10Envelope;
                    case PageMediaSizeName.PRC10EnvelopeRotated:
                        return lang.PRC10EnvelopeRotated;
                    case PageMediaSizeName.PRC16K:
                        return lang.PRC16K;
                    case PageMediaSizeName.PRC16KRotated:
                        return lang.PRC16KRotated;
                    case PageMediaSizeName.PRC2Envelope:
                        return lang.PRC2Envelope;
                    case PageMediaSizeName.PRC2EnvelopeRotated:
                        return lang.PRC2EnvelopeRotated;
                    case PageMediaSizeName.PRC32K:
                        return lang.PRC32K;
                    case PageMediaSizeName.PRC32KRotated:
                        return lang.PRC32KRotated;
                    case PageMediaSizeName.PRC32KBig:
                        return lang.PRC32KBig;
                    case PageMediaSizeName.PRC3Envelope:
                        return lang.PRC3Envelope;
                    case PageMediaSizeName.PRC3EnvelopeRotated:
                        return lang.PRC3EnvelopeRotated;
                    case PageMediaSizeName.PRC4Envelope:
                        return lang.PRC4Envelope;
                    case PageMediaSizeName.PRC4EnvelopeRotated:
                        return lang.PRC4EnvelopeRotated;
                    case PageMediaSizeName.PRC5Envelope:
                        return lang.PRC5Envelope;
                    case PageMediaSizeName.PRC5EnvelopeRotated:
                        return lang.PRC5EnvelopeRotated;
                    case PageMediaSizeName.PRC6Envelope:
                        return lang.PRC6Envelope;
                    case PageMediaSizeName.PRC6EnvelopeRotated:
                        return lang.PRC6EnvelopeRotated;
                    case PageMediaSizeName.PRC7Envelope:
                        return lang.PRC7Envelope;
                    case PageMediaSizeName.PRC7EnvelopeRotated:
                        return lang.PRC7EnvelopeRotated;
                    case PageMediaSizeName.PRC8Envelope:
                        return lang.PRC8Envelope;
                    case PageMediaSizeName.PRC8EnvelopeRotated:
                        return lang.PRC8EnvelopeRotated;
                    case PageMediaSizeName.PRC9Envelope:
                        return lang.PRC9Envelope;
                    case PageMediaSizeName.PRC9EnvelopeRotated:
                        return lang.PRC9EnvelopeRotated;
                    // Roll media identified by width in inches. Each roll width is its own enum
                    // value, so supporting another width means another case and another lang
                    // member.
                    case PageMediaSizeName.Roll04Inch:
                        return lang.Roll04Inch;
                    case PageMediaSizeName.Roll06Inch:
                        return lang.Roll06Inch;
                    case PageMediaSizeName.Roll08Inch:
                        return lang.Roll08Inch;
                    case PageMediaSizeName.Roll12Inch:
                        return lang.Roll12Inch;
                    case PageMediaSizeName.Roll15Inch:
                        return lang.Roll15Inch;
                    case PageMediaSizeName.Roll18Inch:
                        return lang.Roll18Inch;
                    case PageMediaSizeName.Roll22Inch:
                        return lang.Roll22Inch;
                    case PageMediaSizeName.Roll24Inch:
                        return lang.Roll24Inch;
                    case PageMediaSizeName.Roll30Inch:
                        return lang.Roll30Inch;
                    case PageMediaSizeName.Roll36Inch:
                        return lang.Roll36Inch;
                    case PageMediaSizeName.Roll54Inch:
                        return lang.Roll54Inch;
                    // A trailing block of further Japan postcard, photo and envelope sizes and
                    // North American photo-style sizes. These follow the same one-to-one pattern
                    // even though they are not next to their families above.
                    case PageMediaSizeName.JapanDoubleHagakiPostcard:
                        return lang.JapanDoubleHagakiPostcard;
                    case PageMediaSizeName.JapanDoubleHagakiPostcardRotated:
                        return lang.JapanDoubleHagakiPostcardRotated;
                    case PageMediaSizeName.JapanLPhoto:
                        return lang.JapanLPhoto;
                    case PageMediaSizeName.Japan2LPhoto:
                        return lang.Japan2LPhoto;
                    case PageMediaSizeName.JapanYou1Envelope:
                        return lang.JapanYou1Envelope;
                    case PageMediaSizeName.JapanYou2Envelope:
                        return lang.JapanYou2Envelope;
                    case PageMediaSizeName.JapanYou3Envelope:
                        return lang.JapanYou3Envelope;
                    case PageMediaSizeName.JapanYou4EnvelopeRotated:
                        return lang.JapanYou4EnvelopeRotated;
                    case PageMediaSizeName.JapanYou6Envelope:
                        return lang.JapanYou6Envelope;
                    case PageMediaSizeName.JapanYou6EnvelopeRotated:
                        return lang.JapanYou6EnvelopeRotated;
                    case PageMediaSizeName.NorthAmerica4x6:
                        return lang.NorthAmerica4x6;
                    case PageMediaSizeName.NorthAmerica4x8:
                        return lang.NorthAmerica4x8;
                    case PageMediaSizeName.NorthAmerica5x7:
                        return lang.NorthAmerica5x7;
                    case PageMediaSizeName.NorthAmerica8x10:
                        return lang.NorthAmerica8x10;
                    case PageMediaSizeName.NorthAmerica10x12:
                        return lang.NorthAmerica10x12;
                    case PageMediaSizeName.NorthAmerica14x17:
                        return lang.NorthAmerica14x17;
                    // Card sizes are the last explicit cases; nothing after them returns a
                    // specific size name.
                    case PageMediaSizeName.BusinessCard:
                        return lang.BusinessCard;
                    case PageMediaSizeName.CreditCard:
                        return lang.CreditCard;
                }
            }
            // Reached for input that is not a size, and for any enum value without a case,
            // including PageMediaSizeName.Unknown itself, which has no case in the switch.
            return lang.Unknown;
        }

        /// <summary>
        /// Text cannot be turned back into a size here. A TwoWay or OneWayToSource binding that
        /// triggers this call gets a NotSupportedException, so bindings using this converter should
        /// be OneWay.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
