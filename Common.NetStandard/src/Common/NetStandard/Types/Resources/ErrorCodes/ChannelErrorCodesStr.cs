namespace Common.NetStandard.Types.Resources.ErrorCodes {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class ChannelErrorCodesStr {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ChannelErrorCodesStr() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Common.NetStandard.Types.Resources.ErrorCodes.ChannelErrorCodesStr", typeof(ChannelErrorCodesStr).Assembly);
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
        
        internal static string ADC16OverflowError {
            get {
                return ResourceManager.GetString("ADC16OverflowError", resourceCulture);
            }
        }
        
        internal static string ADC32OverflowError {
            get {
                return ResourceManager.GetString("ADC32OverflowError", resourceCulture);
            }
        }
        
        internal static string CO2NeedPower {
            get {
                return ResourceManager.GetString("CO2NeedPower", resourceCulture);
            }
        }
        
        internal static string ComputeError {
            get {
                return ResourceManager.GetString("ComputeError", resourceCulture);
            }
        }
        
        internal static string FixMlErr01 {
            get {
                return ResourceManager.GetString("FixMlErr01", resourceCulture);
            }
        }
        
        internal static string FixMlErr02 {
            get {
                return ResourceManager.GetString("FixMlErr02", resourceCulture);
            }
        }
        
        internal static string FixMlErr03 {
            get {
                return ResourceManager.GetString("FixMlErr03", resourceCulture);
            }
        }
        
        internal static string FixMlErr04 {
            get {
                return ResourceManager.GetString("FixMlErr04", resourceCulture);
            }
        }
        
        internal static string FixMlErr05 {
            get {
                return ResourceManager.GetString("FixMlErr05", resourceCulture);
            }
        }
        
        internal static string FixMlErr06 {
            get {
                return ResourceManager.GetString("FixMlErr06", resourceCulture);
            }
        }
        
        internal static string FixMlErr07 {
            get {
                return ResourceManager.GetString("FixMlErr07", resourceCulture);
            }
        }
        
        internal static string FixMlErr08 {
            get {
                return ResourceManager.GetString("FixMlErr08", resourceCulture);
            }
        }
        
        internal static string FixMlErr09 {
            get {
                return ResourceManager.GetString("FixMlErr09", resourceCulture);
            }
        }
        
        internal static string FixMlErr10 {
            get {
                return ResourceManager.GetString("FixMlErr10", resourceCulture);
            }
        }
        
        internal static string FixMlErr11 {
            get {
                return ResourceManager.GetString("FixMlErr11", resourceCulture);
            }
        }
        
        internal static string FixMlErr12 {
            get {
                return ResourceManager.GetString("FixMlErr12", resourceCulture);
            }
        }
        
        internal static string FixMlErr13 {
            get {
                return ResourceManager.GetString("FixMlErr13", resourceCulture);
            }
        }
        
        internal static string FixMlErr14 {
            get {
                return ResourceManager.GetString("FixMlErr14", resourceCulture);
            }
        }
        
        internal static string FixMlErr15 {
            get {
                return ResourceManager.GetString("FixMlErr15", resourceCulture);
            }
        }
        
        internal static string FixMlErr16 {
            get {
                return ResourceManager.GetString("FixMlErr16", resourceCulture);
            }
        }
        
        internal static string FixMlErr17 {
            get {
                return ResourceManager.GetString("FixMlErr17", resourceCulture);
            }
        }
        
        internal static string FixMlErr19 {
            get {
                return ResourceManager.GetString("FixMlErr19", resourceCulture);
            }
        }
        
        internal static string FixMlErr20 {
            get {
                return ResourceManager.GetString("FixMlErr20", resourceCulture);
            }
        }
        
        internal static string FixMlErr21 {
            get {
                return ResourceManager.GetString("FixMlErr21", resourceCulture);
            }
        }
        
        internal static string FixMlErr22 {
            get {
                return ResourceManager.GetString("FixMlErr22", resourceCulture);
            }
        }
        
        internal static string FixMlErr50 {
            get {
                return ResourceManager.GetString("FixMlErr50", resourceCulture);
            }
        }
        
        internal static string FixMlErr51 {
            get {
                return ResourceManager.GetString("FixMlErr51", resourceCulture);
            }
        }
        
        internal static string FixMlErr52 {
            get {
                return ResourceManager.GetString("FixMlErr52", resourceCulture);
            }
        }
        
        internal static string FixMlErr53 {
            get {
                return ResourceManager.GetString("FixMlErr53", resourceCulture);
            }
        }
        
        internal static string FixMlErr54 {
            get {
                return ResourceManager.GetString("FixMlErr54", resourceCulture);
            }
        }
        
        internal static string FixMlErr55 {
            get {
                return ResourceManager.GetString("FixMlErr55", resourceCulture);
            }
        }
        
        internal static string FixMlErr56 {
            get {
                return ResourceManager.GetString("FixMlErr56", resourceCulture);
            }
        }
        
        internal static string FixMlErr57 {
            get {
                return ResourceManager.GetString("FixMlErr57", resourceCulture);
            }
        }
        
        internal static string FixULErr04 {
            get {
                return ResourceManager.GetString("FixULErr04", resourceCulture);
            }
        }
        
        internal static string FixULErr10 {
            get {
                return ResourceManager.GetString("FixULErr10", resourceCulture);
            }
        }
        
        internal static string FixULErr16 {
            get {
                return ResourceManager.GetString("FixULErr16", resourceCulture);
            }
        }
        
        internal static string FixULErr56 {
            get {
                return ResourceManager.GetString("FixULErr56", resourceCulture);
            }
        }
        
        internal static string FixULErr57 {
            get {
                return ResourceManager.GetString("FixULErr57", resourceCulture);
            }
        }
        
        internal static string InvalidPrevVal {
            get {
                return ResourceManager.GetString("InvalidPrevVal", resourceCulture);
            }
        }
        
        internal static string MeasurementError {
            get {
                return ResourceManager.GetString("MeasurementError", resourceCulture);
            }
        }
        
        internal static string MissCH2 {
            get {
                return ResourceManager.GetString("MissCH2", resourceCulture);
            }
        }
        
        internal static string MissDP {
            get {
                return ResourceManager.GetString("MissDP", resourceCulture);
            }
        }
        
        internal static string MissRHError {
            get {
                return ResourceManager.GetString("MissRHError", resourceCulture);
            }
        }
        
        internal static string MissTempError {
            get {
                return ResourceManager.GetString("MissTempError", resourceCulture);
            }
        }
        
        internal static string MissVal1 {
            get {
                return ResourceManager.GetString("MissVal1", resourceCulture);
            }
        }
        
        internal static string MissVal2 {
            get {
                return ResourceManager.GetString("MissVal2", resourceCulture);
            }
        }
        
        internal static string MissVal3 {
            get {
                return ResourceManager.GetString("MissVal3", resourceCulture);
            }
        }
        
        internal static string SigfoxErr1 {
            get {
                return ResourceManager.GetString("SigfoxErr1", resourceCulture);
            }
        }
        
        internal static string SigfoxErr10 {
            get {
                return ResourceManager.GetString("SigfoxErr10", resourceCulture);
            }
        }
        
        internal static string SigfoxErr11 {
            get {
                return ResourceManager.GetString("SigfoxErr11", resourceCulture);
            }
        }
        
        internal static string SigfoxErr12 {
            get {
                return ResourceManager.GetString("SigfoxErr12", resourceCulture);
            }
        }
        
        internal static string SigfoxErr13 {
            get {
                return ResourceManager.GetString("SigfoxErr13", resourceCulture);
            }
        }
        
        internal static string SigfoxErr14 {
            get {
                return ResourceManager.GetString("SigfoxErr14", resourceCulture);
            }
        }
        
        internal static string SigfoxErr2 {
            get {
                return ResourceManager.GetString("SigfoxErr2", resourceCulture);
            }
        }
        
        internal static string SigfoxErr3 {
            get {
                return ResourceManager.GetString("SigfoxErr3", resourceCulture);
            }
        }
        
        internal static string SigfoxErr4 {
            get {
                return ResourceManager.GetString("SigfoxErr4", resourceCulture);
            }
        }
        
        internal static string SigfoxErr5 {
            get {
                return ResourceManager.GetString("SigfoxErr5", resourceCulture);
            }
        }
        
        internal static string SigfoxErr6 {
            get {
                return ResourceManager.GetString("SigfoxErr6", resourceCulture);
            }
        }
        
        internal static string SigfoxErr7 {
            get {
                return ResourceManager.GetString("SigfoxErr7", resourceCulture);
            }
        }
        
        internal static string SigfoxErr8 {
            get {
                return ResourceManager.GetString("SigfoxErr8", resourceCulture);
            }
        }
        
        internal static string SigfoxErr9 {
            get {
                return ResourceManager.GetString("SigfoxErr9", resourceCulture);
            }
        }
        
        internal static string ThermocoupleChErr1 {
            get {
                return ResourceManager.GetString("ThermocoupleChErr1", resourceCulture);
            }
        }
        
        internal static string UnknownQ {
            get {
                return ResourceManager.GetString("UnknownQ", resourceCulture);
            }
        }
        
        internal static string VoltageChErr1 {
            get {
                return ResourceManager.GetString("VoltageChErr1", resourceCulture);
            }
        }
        
        internal static string VoltageChErr2 {
            get {
                return ResourceManager.GetString("VoltageChErr2", resourceCulture);
            }
        }
        
        internal static string WifiErr1 {
            get {
                return ResourceManager.GetString("WifiErr1", resourceCulture);
            }
        }
        
        internal static string WifiErr10 {
            get {
                return ResourceManager.GetString("WifiErr10", resourceCulture);
            }
        }
        
        internal static string WifiErr11 {
            get {
                return ResourceManager.GetString("WifiErr11", resourceCulture);
            }
        }
        
        internal static string WifiErr15 {
            get {
                return ResourceManager.GetString("WifiErr15", resourceCulture);
            }
        }
        
        internal static string WifiErr16 {
            get {
                return ResourceManager.GetString("WifiErr16", resourceCulture);
            }
        }
        
        internal static string WifiErr2 {
            get {
                return ResourceManager.GetString("WifiErr2", resourceCulture);
            }
        }
        
        internal static string WifiErr20 {
            get {
                return ResourceManager.GetString("WifiErr20", resourceCulture);
            }
        }
        
        internal static string WifiErr21 {
            get {
                return ResourceManager.GetString("WifiErr21", resourceCulture);
            }
        }
        
        internal static string WifiErr25 {
            get {
                return ResourceManager.GetString("WifiErr25", resourceCulture);
            }
        }
        
        internal static string WifiErr3 {
            get {
                return ResourceManager.GetString("WifiErr3", resourceCulture);
            }
        }
        
        internal static string WifiErr30 {
            get {
                return ResourceManager.GetString("WifiErr30", resourceCulture);
            }
        }
        
        internal static string WifiErr35 {
            get {
                return ResourceManager.GetString("WifiErr35", resourceCulture);
            }
        }
        
        internal static string WifiErr36 {
            get {
                return ResourceManager.GetString("WifiErr36", resourceCulture);
            }
        }
        
        internal static string WifiErr37 {
            get {
                return ResourceManager.GetString("WifiErr37", resourceCulture);
            }
        }
        
        internal static string WifiErr38 {
            get {
                return ResourceManager.GetString("WifiErr38", resourceCulture);
            }
        }
        
        internal static string WifiErr39 {
            get {
                return ResourceManager.GetString("WifiErr39", resourceCulture);
            }
        }
        
        internal static string WifiErr4 {
            get {
                return ResourceManager.GetString("WifiErr4", resourceCulture);
            }
        }
        
        internal static string WifiErr40 {
            get {
                return ResourceManager.GetString("WifiErr40", resourceCulture);
            }
        }
        
        internal static string WifiErr50 {
            get {
                return ResourceManager.GetString("WifiErr50", resourceCulture);
            }
        }
        
        internal static string WifiErr52 {
            get {
                return ResourceManager.GetString("WifiErr52", resourceCulture);
            }
        }
        
        internal static string WifiErr53 {
            get {
                return ResourceManager.GetString("WifiErr53", resourceCulture);
            }
        }
        
        internal static string WifiErr55 {
            get {
                return ResourceManager.GetString("WifiErr55", resourceCulture);
            }
        }
    }
}
