namespace JSON.GTA.Converter {
    using System;
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class lang {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal lang() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("JSON.GTA.Converter.lang", typeof(lang).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        internal static string BusinessCard {
            get {
                return ResourceManager.GetString("BusinessCard", resourceCulture);
            }
        }
        
        internal static string CreditCard {
            get {
                return ResourceManager.GetString("CreditCard", resourceCulture);
            }
        }
        
        internal static string ISOA0 {
            get {
                return ResourceManager.GetString("ISOA0", resourceCulture);
            }
        }
        
        internal static string ISOA1 {
            get {
                return ResourceManager.GetString("ISOA1", resourceCulture);
            }
        }
        
        internal static string ISOA10 {
            get {
                return ResourceManager.GetString("ISOA10", resourceCulture);
            }
        }
        
        internal static string ISOA2 {
            get {
                return ResourceManager.GetString("ISOA2", resourceCulture);
            }
        }
        
        internal static string ISOA3 {
            get {
                return ResourceManager.GetString("ISOA3", resourceCulture);
            }
        }
        
        internal static string ISOA3Extra {
            get {
                return ResourceManager.GetString("ISOA3Extra", resourceCulture);
            }
        }
        
        internal static string ISOA3Rotated {
            get {
                return ResourceManager.GetString("ISOA3Rotated", resourceCulture);
            }
        }
        
        internal static string ISOA4 {
            get {
                return ResourceManager.GetString("ISOA4", resourceCulture);
            }
        }
        
        internal static string ISOA4Extra {
            get {
                return ResourceManager.GetString("ISOA4Extra", resourceCulture);
            }
        }
        
        internal static string ISOA4Rotated {
            get {
                return ResourceManager.GetString("ISOA4Rotated", resourceCulture);
            }
        }
        
        internal static string ISOA5 {
            get {
                return ResourceManager.GetString("ISOA5", resourceCulture);
            }
        }
        
        internal static string ISOA5Extra {
            get {
                return ResourceManager.GetString("ISOA5Extra", resourceCulture);
            }
        }
        
        internal static string ISOA5Rotated {
            get {
                return ResourceManager.GetString("ISOA5Rotated", resourceCulture);
            }
        }
        
        internal static string ISOA6 {
            get {
                return ResourceManager.GetString("ISOA6", resourceCulture);
            }
        }
        
        internal static string ISOA6Rotated {
            get {
                return ResourceManager.GetString("ISOA6Rotated", resourceCulture);
            }
        }
        
        internal static string ISOA7 {
            get {
                return ResourceManager.GetString("ISOA7", resourceCulture);
            }
        }
        
        internal static string ISOA8 {
            get {
                return ResourceManager.GetString("ISOA8", resourceCulture);
            }
        }
        
        internal static string ISOA9 {
            get {
                return ResourceManager.GetString("ISOA9", resourceCulture);
            }
        }
        
        internal static string ISOB0 {
            get {
                return ResourceManager.GetString("ISOB0", resourceCulture);
            }
        }
        
        internal static string ISOB1 {
            get {
                return ResourceManager.GetString("ISOB1", resourceCulture);
            }
        }
        
        internal static string ISOB10 {
            get {
                return ResourceManager.GetString("ISOB10", resourceCulture);
            }
        }
        
        internal static string ISOB2 {
            get {
                return ResourceManager.GetString("ISOB2", resourceCulture);
            }
        }
        
        internal static string ISOB3 {
            get {
                return ResourceManager.GetString("ISOB3", resourceCulture);
            }
        }
        
        internal static string ISOB4 {
            get {
                return ResourceManager.GetString("ISOB4", resourceCulture);
            }
        }
        
        internal static string ISOB4Envelope {
            get {
                return ResourceManager.GetString("ISOB4Envelope", resourceCulture);
            }
        }
        
        internal static string ISOB5Envelope {
            get {
                return ResourceManager.GetString("ISOB5Envelope", resourceCulture);
            }
        }
        
        internal static string ISOB5Extra {
            get {
                return ResourceManager.GetString("ISOB5Extra", resourceCulture);
            }
        }
        
        internal static string ISOB7 {
            get {
                return ResourceManager.GetString("ISOB7", resourceCulture);
            }
        }
        
        internal static string ISOB8 {
            get {
                return ResourceManager.GetString("ISOB8", resourceCulture);
            }
        }
        
        internal static string ISOB9 {
            get {
                return ResourceManager.GetString("ISOB9", resourceCulture);
            }
        }
        
        internal static string ISOC0 {
            get {
                return ResourceManager.GetString("ISOC0", resourceCulture);
            }
        }
        
        internal static string ISOC1 {
            get {
                return ResourceManager.GetString("ISOC1", resourceCulture);
            }
        }
        
        internal static string ISOC10 {
            get {
                return ResourceManager.GetString("ISOC10", resourceCulture);
            }
        }
        
        internal static string ISOC2 {
            get {
                return ResourceManager.GetString("ISOC2", resourceCulture);
            }
        }
        
        internal static string ISOC3 {
            get {
                return ResourceManager.GetString("ISOC3", resourceCulture);
            }
        }
        
        internal static string ISOC3Envelope {
            get {
                return ResourceManager.GetString("ISOC3Envelope", resourceCulture);
            }
        }
        
        internal static string ISOC4 {
            get {
                return ResourceManager.GetString("ISOC4", resourceCulture);
            }
        }
        
        internal static string ISOC4Envelope {
            get {
                return ResourceManager.GetString("ISOC4Envelope", resourceCulture);
            }
        }
        
        internal static string ISOC5 {
            get {
                return ResourceManager.GetString("ISOC5", resourceCulture);
            }
        }
        
        internal static string ISOC5Envelope {
            get {
                return ResourceManager.GetString("ISOC5Envelope", resourceCulture);
            }
        }
        
        internal static string ISOC6 {
            get {
                return ResourceManager.GetString("ISOC6", resourceCulture);
            }
        }
        
        internal static string ISOC6C5Envelope {
            get {
                return ResourceManager.GetString("ISOC6C5Envelope", resourceCulture);
            }
        }
        
        internal static string ISOC6Envelope {
            get {
                return ResourceManager.GetString("ISOC6Envelope", resourceCulture);
            }
        }
        
        internal static string ISOC7 {
            get {
                return ResourceManager.GetString("ISOC7", resourceCulture);
            }
        }
        
        internal static string ISOC8 {
            get {
                return ResourceManager.GetString("ISOC8", resourceCulture);
            }
        }
        
        internal static string ISOC9 {
            get {
                return ResourceManager.GetString("ISOC9", resourceCulture);
            }
        }
        
        internal static string ISODLEnvelope {
            get {
                return ResourceManager.GetString("ISODLEnvelope", resourceCulture);
            }
        }
        
        internal static string ISODLEnvelopeRotated {
            get {
                return ResourceManager.GetString("ISODLEnvelopeRotated", resourceCulture);
            }
        }
        
        internal static string ISOSRA3 {
            get {
                return ResourceManager.GetString("ISOSRA3", resourceCulture);
            }
        }
        
        internal static string Japan2LPhoto {
            get {
                return ResourceManager.GetString("Japan2LPhoto", resourceCulture);
            }
        }
        
        internal static string JapanChou3Envelope {
            get {
                return ResourceManager.GetString("JapanChou3Envelope", resourceCulture);
            }
        }
        
        internal static string JapanChou3EnvelopeRotated {
            get {
                return ResourceManager.GetString("JapanChou3EnvelopeRotated", resourceCulture);
            }
        }
        
        internal static string JapanChou4Envelope {
            get {
                return ResourceManager.GetString("JapanChou4Envelope", resourceCulture);
            }
        }
        
        internal static string JapanChou4EnvelopeRotated {
            get {
                return ResourceManager.GetString("JapanChou4EnvelopeRotated", resourceCulture);
            }
        }
        
        internal static string JapanDoubleHagakiPostcard {
            get {
                return ResourceManager.GetString("JapanDoubleHagakiPostcard", resourceCulture);
            }
        }
        
        internal static string JapanDoubleHagakiPostcardRotated {
            get {
                return ResourceManager.GetString("JapanDoubleHagakiPostcardRotated", resourceCulture);
            }
        }
        
        internal static string JapanHagakiPostcard {
            get {
                return ResourceManager.GetString("JapanHagakiPostcard", resourceCulture);
            }
        }
        
        internal static string JapanHagakiPostcardRotated {
            get {
                return ResourceManager.GetString("JapanHagakiPostcardRotated", resourceCulture);
            }
        }
        
        internal static string JapanKaku2Envelope {
            get {
                return ResourceManager.GetString("JapanKaku2Envelope", resourceCulture);
            }
        }
        
        internal static string JapanKaku2EnvelopeRotated {
            get {
                return ResourceManager.GetString("JapanKaku2EnvelopeRotated", resourceCulture);
            }
        }
        
        internal static string JapanKaku3Envelope {
            get {
                return ResourceManager.GetString("JapanKaku3Envelope", resourceCulture);
            }
        }
        
        internal static string JapanKaku3EnvelopeRotated {
            get {
                return ResourceManager.GetString("JapanKaku3EnvelopeRotated", resourceCulture);
            }
        }
        
        internal static string JapanLPhoto {
            get {
                return ResourceManager.GetString("JapanLPhoto", resourceCulture);
            }
        }
        
        internal static string JapanQuadrupleHagakiPostcard {
            get {
                return ResourceManager.GetString("JapanQuadrupleHagakiPostcard", resourceCulture);
            }
        }
        
        internal static string JapanYou1Envelope {
            get {
                return ResourceManager.GetString("JapanYou1Envelope", resourceCulture);
            }
        }
        
        internal static string JapanYou2Envelope {
            get {
                return ResourceManager.GetString("JapanYou2Envelope", resourceCulture);
            }
        }
        
        internal static string JapanYou3Envelope {
            get {
                return ResourceManager.GetString("JapanYou3Envelope", resourceCulture);
            }
        }
        
        internal static string JapanYou4Envelope {
            get {
                return ResourceManager.GetString("JapanYou4Envelope", resourceCulture);
            }
        }
        
        internal static string JapanYou4EnvelopeRotated {
            get {
                return ResourceManager.GetString("JapanYou4EnvelopeRotated", resourceCulture);
            }
        }
        
        internal static string JapanYou6Envelope {
            get {
                return ResourceManager.GetString("JapanYou6Envelope", resourceCulture);
            }
        }
        
        internal static string JapanYou6EnvelopeRotated {
            get {
                return ResourceManager.GetString("JapanYou6EnvelopeRotated", resourceCulture);
            }
        }
        
        internal static string JISB0 {
            get {
                return ResourceManager.GetString("JISB0", resourceCulture);
            }
        }
        
        internal static string JISB1 {
            get {
                return ResourceManager.GetString("JISB1", resourceCulture);
            }
        }
        
        internal static string JISB10 {
            get {
                return ResourceManager.GetString("JISB10", resourceCulture);
            }
        }
        
        internal static string JISB2 {
            get {
                return ResourceManager.GetString("JISB2", resourceCulture);
            }
        }
        
        internal static string JISB3 {
            get {
                return ResourceManager.GetString("JISB3", resourceCulture);
            }
        }
        
        internal static string JISB4 {
            get {
                return ResourceManager.GetString("JISB4", resourceCulture);
            }
        }
        
        internal static string JISB4Rotated {
            get {
                return ResourceManager.GetString("JISB4Rotated", resourceCulture);
            }
        }
        
        internal static string JISB5 {
            get {
                return ResourceManager.GetString("JISB5", resourceCulture);
            }
        }
        
        internal static string JISB5Rotated {
            get {
                return ResourceManager.GetString("JISB5Rotated", resourceCulture);
            }
        }
        
        internal static string JISB6 {
            get {
                return ResourceManager.GetString("JISB6", resourceCulture);
            }
        }
        
        internal static string JISB6Rotated {
            get {
                return ResourceManager.GetString("JISB6Rotated", resourceCulture);
            }
        }
        
        internal static string JISB7 {
            get {
                return ResourceManager.GetString("JISB7", resourceCulture);
            }
        }
        
        internal static string JISB8 {
            get {
                return ResourceManager.GetString("JISB8", resourceCulture);
            }
        }
        
        internal static string JISB9 {
            get {
                return ResourceManager.GetString("JISB9", resourceCulture);
            }
        }
        
        internal static string MarkTypeOrder {
            get {
                return ResourceManager.GetString("MarkTypeOrder", resourceCulture);
            }
        }
        
        internal static string NorthAmerica10x11 {
            get {
                return ResourceManager.GetString("NorthAmerica10x11", resourceCulture);
            }
        }
        
        internal static string NorthAmerica10x12 {
            get {
                return ResourceManager.GetString("NorthAmerica10x12", resourceCulture);
            }
        }
        
        internal static string NorthAmerica10x14 {
            get {
                return ResourceManager.GetString("NorthAmerica10x14", resourceCulture);
            }
        }
        
        internal static string NorthAmerica11x17 {
            get {
                return ResourceManager.GetString("NorthAmerica11x17", resourceCulture);
            }
        }
        
        internal static string NorthAmerica14x17 {
            get {
                return ResourceManager.GetString("NorthAmerica14x17", resourceCulture);
            }
        }
        
        internal static string NorthAmerica4x6 {
            get {
                return ResourceManager.GetString("NorthAmerica4x6", resourceCulture);
            }
        }
        
        internal static string NorthAmerica4x8 {
            get {
                return ResourceManager.GetString("NorthAmerica4x8", resourceCulture);
            }
        }
        
        internal static string NorthAmerica5x7 {
            get {
                return ResourceManager.GetString("NorthAmerica5x7", resourceCulture);
            }
        }
        
        internal static string NorthAmerica8x10 {
            get {
                return ResourceManager.GetString("NorthAmerica8x10", resourceCulture);
            }
        }
        
        internal static string NorthAmerica9x11 {
            get {
                return ResourceManager.GetString("NorthAmerica9x11", resourceCulture);
            }
        }
        
        internal static string NorthAmericaArchitectureASheet {
            get {
                return ResourceManager.GetString("NorthAmericaArchitectureASheet", resourceCulture);
            }
        }
        
        internal static string NorthAmericaArchitectureBSheet {
            get {
                return ResourceManager.GetString("NorthAmericaArchitectureBSheet", resourceCulture);
            }
        }
        
        internal static string NorthAmericaArchitectureCSheet {
            get {
                return ResourceManager.GetString("NorthAmericaArchitectureCSheet", resourceCulture);
            }
        }
        
        internal static string NorthAmericaArchitectureDSheet {
            get {
                return ResourceManager.GetString("NorthAmericaArchitectureDSheet", resourceCulture);
            }
        }
        
        internal static string NorthAmericaArchitectureESheet {
            get {
                return ResourceManager.GetString("NorthAmericaArchitectureESheet", resourceCulture);
            }
        }
        
        internal static string NorthAmericaCSheet {
            get {
                return ResourceManager.GetString("NorthAmericaCSheet", resourceCulture);
            }
        }
        
        internal static string NorthAmericaDSheet {
            get {
                return ResourceManager.GetString("NorthAmericaDSheet", resourceCulture);
            }
        }
        
        internal static string NorthAmericaESheet {
            get {
                return ResourceManager.GetString("NorthAmericaESheet", resourceCulture);
            }
        }
        
        internal static string NorthAmericaExecutive {
            get {
                return ResourceManager.GetString("NorthAmericaExecutive", resourceCulture);
            }
        }
        
        internal static string NorthAmericaGermanLegalFanfold {
            get {
                return ResourceManager.GetString("NorthAmericaGermanLegalFanfold", resourceCulture);
            }
        }
        
        internal static string NorthAmericaGermanStandardFanfold {
            get {
                return ResourceManager.GetString("NorthAmericaGermanStandardFanfold", resourceCulture);
            }
        }
        
        internal static string NorthAmericaLegal {
            get {
                return ResourceManager.GetString("NorthAmericaLegal", resourceCulture);
            }
        }
        
        internal static string NorthAmericaLegalExtra {
            get {
                return ResourceManager.GetString("NorthAmericaLegalExtra", resourceCulture);
            }
        }
        
        internal static string NorthAmericaLetter {
            get {
                return ResourceManager.GetString("NorthAmericaLetter", resourceCulture);
            }
        }
        
        internal static string NorthAmericaLetterExtra {
            get {
                return ResourceManager.GetString("NorthAmericaLetterExtra", resourceCulture);
            }
        }
        
        internal static string NorthAmericaLetterPlus {
            get {
                return ResourceManager.GetString("NorthAmericaLetterPlus", resourceCulture);
            }
        }
        
        internal static string NorthAmericaLetterRotated {
            get {
                return ResourceManager.GetString("NorthAmericaLetterRotated", resourceCulture);
            }
        }
        
        internal static string NorthAmericaMonarchEnvelope {
            get {
                return ResourceManager.GetString("NorthAmericaMonarchEnvelope", resourceCulture);
            }
        }
        
        internal static string NorthAmericaNote {
            get {
                return ResourceManager.GetString("NorthAmericaNote", resourceCulture);
            }
        }
        
        internal static string NorthAmericaNumber10Envelope {
            get {
                return ResourceManager.GetString("NorthAmericaNumber10Envelope", resourceCulture);
            }
        }
        
        internal static string NorthAmericaNumber10EnvelopeRotated {
            get {
                return ResourceManager.GetString("NorthAmericaNumber10EnvelopeRotated", resourceCulture);
            }
        }
        
        internal static string NorthAmericaNumber11Envelope {
            get {
                return ResourceManager.GetString("NorthAmericaNumber11Envelope", resourceCulture);
            }
        }
        
        internal static string NorthAmericaNumber12Envelope {
            get {
                return ResourceManager.GetString("NorthAmericaNumber12Envelope", resourceCulture);
            }
        }
        
        internal static string NorthAmericaNumber14Envelope {
            get {
                return ResourceManager.GetString("NorthAmericaNumber14Envelope", resourceCulture);
            }
        }
        
        internal static string NorthAmericaNumber9Envelope {
            get {
                return ResourceManager.GetString("NorthAmericaNumber9Envelope", resourceCulture);
            }
        }
        
        internal static string NorthAmericaPersonalEnvelope {
            get {
                return ResourceManager.GetString("NorthAmericaPersonalEnvelope", resourceCulture);
            }
        }
        
        internal static string NorthAmericaQuarto {
            get {
                return ResourceManager.GetString("NorthAmericaQuarto", resourceCulture);
            }
        }
        
        internal static string NorthAmericaStatement {
            get {
                return ResourceManager.GetString("NorthAmericaStatement", resourceCulture);
            }
        }
        
        internal static string NorthAmericaSuperA {
            get {
                return ResourceManager.GetString("NorthAmericaSuperA", resourceCulture);
            }
        }
        
        internal static string NorthAmericaSuperB {
            get {
                return ResourceManager.GetString("NorthAmericaSuperB", resourceCulture);
            }
        }
        
        internal static string NorthAmericaTabloid {
            get {
                return ResourceManager.GetString("NorthAmericaTabloid", resourceCulture);
            }
        }
        
        internal static string NorthAmericaTabloidExtra {
            get {
                return ResourceManager.GetString("NorthAmericaTabloidExtra", resourceCulture);
            }
        }
        
        internal static string OtherMetricA3Plus {
            get {
                return ResourceManager.GetString("OtherMetricA3Plus", resourceCulture);
            }
        }
        
        internal static string OtherMetricA4Plus {
            get {
                return ResourceManager.GetString("OtherMetricA4Plus", resourceCulture);
            }
        }
        
        internal static string OtherMetricFolio {
            get {
                return ResourceManager.GetString("OtherMetricFolio", resourceCulture);
            }
        }
        
        internal static string OtherMetricInviteEnvelope {
            get {
                return ResourceManager.GetString("OtherMetricInviteEnvelope", resourceCulture);
            }
        }
        
        internal static string OtherMetricItalianEnvelope {
            get {
                return ResourceManager.GetString("OtherMetricItalianEnvelope", resourceCulture);
            }
        }
        
        internal static string PRC10Envelope {
            get {
                return ResourceManager.GetString("PRC10Envelope", resourceCulture);
            }
        }
        
        internal static string PRC10EnvelopeRotated {
            get {
                return ResourceManager.GetString("PRC10EnvelopeRotated", resourceCulture);
            }
        }
        
        internal static string PRC16K {
            get {
                return ResourceManager.GetString("PRC16K", resourceCulture);
            }
        }
        
        internal static string PRC16KRotated {
            get {
                return ResourceManager.GetString("PRC16KRotated", resourceCulture);
            }
        }
        
        internal static string PRC1Envelope {
            get {
                return ResourceManager.GetString("PRC1Envelope", resourceCulture);
            }
        }
        
        internal static string PRC1EnvelopeRotated {
            get {
                return ResourceManager.GetString("PRC1EnvelopeRotated", resourceCulture);
            }
        }
        
        internal static string PRC2Envelope {
            get {
                return ResourceManager.GetString("PRC2Envelope", resourceCulture);
            }
        }
        
        internal static string PRC2EnvelopeRotated {
            get {
                return ResourceManager.GetString("PRC2EnvelopeRotated", resourceCulture);
            }
        }
        
        internal static string PRC32K {
            get {
                return ResourceManager.GetString("PRC32K", resourceCulture);
            }
        }
        
        internal static string PRC32KBig {
            get {
                return ResourceManager.GetString("PRC32KBig", resourceCulture);
            }
        }
        
        internal static string PRC32KRotated {
            get {
                return ResourceManager.GetString("PRC32KRotated", resourceCulture);
            }
        }
        
        internal static string PRC3Envelope {
            get {
                return ResourceManager.GetString("PRC3Envelope", resourceCulture);
            }
        }
        
        internal static string PRC3EnvelopeRotated {
            get {
                return ResourceManager.GetString("PRC3EnvelopeRotated", resourceCulture);
            }
        }
        
        internal static string PRC4Envelope {
            get {
                return ResourceManager.GetString("PRC4Envelope", resourceCulture);
            }
        }
        
        internal static string PRC4EnvelopeRotated {
            get {
                return ResourceManager.GetString("PRC4EnvelopeRotated", resourceCulture);
            }
        }
        
        internal static string PRC5Envelope {
            get {
                return ResourceManager.GetString("PRC5Envelope", resourceCulture);
            }
        }
        
        internal static string PRC5EnvelopeRotated {
            get {
                return ResourceManager.GetString("PRC5EnvelopeRotated", resourceCulture);
            }
        }
        
        internal static string PRC6Envelope {
            get {
                return ResourceManager.GetString("PRC6Envelope", resourceCulture);
            }
        }
        
        internal static string PRC6EnvelopeRotated {
            get {
                return ResourceManager.GetString("PRC6EnvelopeRotated", resourceCulture);
            }
        }
        
        internal static string PRC7Envelope {
            get {
                return ResourceManager.GetString("PRC7Envelope", resourceCulture);
            }
        }
        
        internal static string PRC7EnvelopeRotated {
            get {
                return ResourceManager.GetString("PRC7EnvelopeRotated", resourceCulture);
            }
        }
        
        internal static string PRC8Envelope {
            get {
                return ResourceManager.GetString("PRC8Envelope", resourceCulture);
            }
        }
        
        internal static string PRC8EnvelopeRotated {
            get {
                return ResourceManager.GetString("PRC8EnvelopeRotated", resourceCulture);
            }
        }
        
        internal static string PRC9Envelope {
            get {
                return ResourceManager.GetString("PRC9Envelope", resourceCulture);
            }
        }
        
        internal static string PRC9EnvelopeRotated {
            get {
                return ResourceManager.GetString("PRC9EnvelopeRotated", resourceCulture);
            }
        }
        
        internal static string Roll04Inch {
            get {
                return ResourceManager.GetString("Roll04Inch", resourceCulture);
            }
        }
        
        internal static string Roll06Inch {
            get {
                return ResourceManager.GetString("Roll06Inch", resourceCulture);
            }
        }
        
        internal static string Roll08Inch {
            get {
                return ResourceManager.GetString("Roll08Inch", resourceCulture);
            }
        }
        
        internal static string Roll12Inch {
            get {
                return ResourceManager.GetString("Roll12Inch", resourceCulture);
            }
        }
        
        internal static string Roll15Inch {
            get {
                return ResourceManager.GetString("Roll15Inch", resourceCulture);
            }
        }
        
        internal static string Roll18Inch {
            get {
                return ResourceManager.GetString("Roll18Inch", resourceCulture);
            }
        }
        
        internal static string Roll22Inch {
            get {
                return ResourceManager.GetString("Roll22Inch", resourceCulture);
            }
        }
        
        internal static string Roll24Inch {
            get {
                return ResourceManager.GetString("Roll24Inch", resourceCulture);
            }
        }
        
        internal static string Roll30Inch {
            get {
                return ResourceManager.GetString("Roll30Inch", resourceCulture);
            }
        }
        
        internal static string Roll36Inch {
            get {
                return ResourceManager.GetString("Roll36Inch", resourceCulture);
            }
        }
        
        internal static string Roll54Inch {
            get {
                return ResourceManager.GetString("Roll54Inch", resourceCulture);
            }
        }
        
        internal static string Rotate180FlipNone {
            get {
                return ResourceManager.GetString("Rotate180FlipNone", resourceCulture);
            }
        }
        
        internal static string Rotate270FlipNone {
            get {
                return ResourceManager.GetString("Rotate270FlipNone", resourceCulture);
            }
        }
        
        internal static string Rotate90FlipNone {
            get {
                return ResourceManager.GetString("Rotate90FlipNone", resourceCulture);
            }
        }
        
        internal static string RotateNoneFlipNone {
            get {
                return ResourceManager.GetString("RotateNoneFlipNone", resourceCulture);
            }
        }
        
        internal static string SendStatusComplete {
            get {
                return ResourceManager.GetString("SendStatusComplete", resourceCulture);
            }
        }
        
        internal static string SendStatusError {
            get {
                return ResourceManager.GetString("SendStatusError", resourceCulture);
            }
        }
        
        internal static string SendStatusSending {
            get {
                return ResourceManager.GetString("SendStatusSending", resourceCulture);
            }
        }
        
        internal static string SendStatusWait {
            get {
                return ResourceManager.GetString("SendStatusWait", resourceCulture);
            }
        }
        
        internal static string StringReplaceOptionsIgnoreCase {
            get {
                return ResourceManager.GetString("StringReplaceOptionsIgnoreCase", resourceCulture);
            }
        }
        
        internal static string StringReplaceOptionsIgnoreSpace {
            get {
                return ResourceManager.GetString("StringReplaceOptionsIgnoreSpace", resourceCulture);
            }
        }
        
        internal static string StringReplaceOptionsIgnoreTab {
            get {
                return ResourceManager.GetString("StringReplaceOptionsIgnoreTab", resourceCulture);
            }
        }
        
        internal static string StringReplaceOptionsIgnoreWrap {
            get {
                return ResourceManager.GetString("StringReplaceOptionsIgnoreWrap", resourceCulture);
            }
        }
        
        internal static string TaskItemStatusCompleted {
            get {
                return ResourceManager.GetString("TaskItemStatusCompleted", resourceCulture);
            }
        }
        
        internal static string TaskItemStatusError {
            get {
                return ResourceManager.GetString("TaskItemStatusError", resourceCulture);
            }
        }
        
        internal static string TaskItemStatusIgnore {
            get {
                return ResourceManager.GetString("TaskItemStatusIgnore", resourceCulture);
            }
        }
        
        internal static string TaskItemStatusRunning {
            get {
                return ResourceManager.GetString("TaskItemStatusRunning", resourceCulture);
            }
        }
        
        internal static string TaskItemStatusWaitting {
            get {
                return ResourceManager.GetString("TaskItemStatusWaitting", resourceCulture);
            }
        }
        
        internal static string Unknown {
            get {
                return ResourceManager.GetString("Unknown", resourceCulture);
            }
        }
        
        internal static string WatermarkPositionBottomMiddle {
            get {
                return ResourceManager.GetString("WatermarkPositionBottomMiddle", resourceCulture);
            }
        }
        
        internal static string WatermarkPositionBottomRight {
            get {
                return ResourceManager.GetString("WatermarkPositionBottomRight", resourceCulture);
            }
        }
        
        internal static string WatermarkPositionBottonLeft {
            get {
                return ResourceManager.GetString("WatermarkPositionBottonLeft", resourceCulture);
            }
        }
        
        internal static string WatermarkPositionCenter {
            get {
                return ResourceManager.GetString("WatermarkPositionCenter", resourceCulture);
            }
        }
        
        internal static string WatermarkPositionMiddleLeft {
            get {
                return ResourceManager.GetString("WatermarkPositionMiddleLeft", resourceCulture);
            }
        }
        
        internal static string WatermarkPositionMiddleRight {
            get {
                return ResourceManager.GetString("WatermarkPositionMiddleRight", resourceCulture);
            }
        }
        
        internal static string WatermarkPositionTopLeft {
            get {
                return ResourceManager.GetString("WatermarkPositionTopLeft", resourceCulture);
            }
        }
        
        internal static string WatermarkPositionTopMiddle {
            get {
                return ResourceManager.GetString("WatermarkPositionTopMiddle", resourceCulture);
            }
        }
        
        internal static string WatermarkPositionTopRight {
            get {
                return ResourceManager.GetString("WatermarkPositionTopRight", resourceCulture);
            }
        }
    }
}
