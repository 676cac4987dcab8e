namespace CalleLia.Resources {
    /// <summary>
    ///   Třída prostředků se silnými typy pro vyhledávání lokalizovaných řetězců atp.
    /// </summary>
    // Tato třída byla automaticky generována nástrojem StronglyTypedResourceBuilder
    // pomocí nástroje, například ResGen nebo Visual Studio.
    // Chcete-li přidat nebo odebrat člena, upravte soubor .ResX a znovu spusťte ResGen
    // s možností /str nebo znovu sestavte svůj projekt VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class TextToUI {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal TextToUI() {
        }
        
        /// <summary>
        ///   Vrací instanci mezipaměti ResourceManager používanou touto třídou.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("CalleLia.Resources.TextToUI", typeof(TextToUI).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Přepíše vlastnost CurrentUICulture aktuálního vlákna pro všechna
        ///   vyhledání prostředků pomocí této třídy prostředků se silnými typy.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Hledá přeložený řetězec, který odpovídá Administrator.
        /// </summary>
        public static string Administrator {
            get {
                return ResourceManager.GetString("Administrator", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Hledá přeložený řetězec, který odpovídá AlarmAdministrator.
        /// </summary>
        public static string AlarmAdministrator {
            get {
                return ResourceManager.GetString("AlarmAdministrator", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Hledá přeložený řetězec, který odpovídá cz.
        /// </summary>
        public static string cz {
            get {
                return ResourceManager.GetString("cz", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Hledá přeložený řetězec, který odpovídá de.
        /// </summary>
        public static string de {
            get {
                return ResourceManager.GetString("de", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Hledá přeložený řetězec, který odpovídá DeviceAdministrator.
        /// </summary>
        public static string DeviceAdministrator {
            get {
                return ResourceManager.GetString("DeviceAdministrator", resourceCulture);
            }
        }

        /// <summary>
        ///   Hledá přeložený řetězec, který odpovídá DistributorAdmin.
        /// </summary>
        public static string DistributorAdmin {
            get {
                return ResourceManager.GetString("DistributorAdmin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Hledá přeložený řetězec, který odpovídá en.
        /// </summary>
        public static string en {
            get {
                return ResourceManager.GetString("en", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Hledá přeložený řetězec, který odpovídá es.
        /// </summary>
        public static string es {
            get {
                return ResourceManager.GetString("es", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Hledá přeložený řetězec, který odpovídá EveryDayStr.
        /// </summary>
        public static string EveryDayStr {
            get {
                return ResourceManager.GetString("EveryDayStr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Hledá přeložený řetězec, který odpovídá fr.
        /// </summary>
        public static string fr {
            get {
                return ResourceManager.GetString("fr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Hledá přeložený řetězec, který odpovídá Guest.
        /// </summary>
        public static string Guest {
            get {
                return ResourceManager.GetString("Guest", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Hledá přeložený řetězec, který odpovídá GuestAdmin.
        /// </summary>
        public static string GuestAdmin {
            get {
                return ResourceManager.GetString("GuestAdmin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Hledá přeložený řetězec, který odpovídá hour1.
        /// </summary>
        public static string hour1 {
            get {
                return ResourceManager.GetString("hour1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Hledá přeložený řetězec, který odpovídá hour12.
        /// </summary>
        public static string hour12 {
            get {
                return ResourceManager.GetString("hour12", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Hledá přeložený řetězec, který odpovídá Hour1Minutes20.
        /// </summary>
        public static string Hour1Minutes20 {
            get {
                return ResourceManager.GetString("Hour1Minutes20", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Hledá přeložený řetězec, který odpovídá Hour1Minutes40.
        /// </summary>
        public static string Hour1Minutes40 {
            get {
                return ResourceManager.GetString("Hour1Minutes40", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Hledá přeložený řetězec, který odpovídá hour2.
        /// </summary>
        public static string hour2 {
            get {
                return ResourceManager.GetString("hour2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Hledá přeložený řetězec, který odpovídá hour24.
        /// </summary>
        public static string hour24 {
            get {
                return ResourceManager.GetString("hour24", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Hledá přeložený řetězec, který odpovídá hour3.
        /// </summary>
        public static string hour3 {
            get {
                return ResourceManager.GetString("hour3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Hledá přeložený řetězec, který odpovídá hour4.
        /// </summary>
        public static string hour4 {
            get {
                return ResourceManager.GetString("hour4", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Hledá přeložený řetězec, který odpovídá hour6.
        /// </summary>
        public static string hour6 {
            get {
                return ResourceManager.GetString("hour6", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Hledá přeložený řetězec, který odpovídá hour8.
        /// </summary>
        public static string hour8 {
            get {
                return ResourceManager.GetString("hour8", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Hledá přeložený řetězec, který odpovídá Hours2Minutes30.
        /// </summary>
        public static string Hours2Minutes30 {
            get {
                return ResourceManager.GetString("Hours2Minutes30", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Hledá přeložený řetězec, který odpovídá Hours3Minutes30.
        /// </summary>
        public static string Hours3Minutes30 {
            get {
                return ResourceManager.GetString("Hours3Minutes30", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Hledá přeložený řetězec, který odpovídá hu.
        /// </summary>
        public static string hu {
            get {
                return ResourceManager.GetString("hu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Hledá přeložený řetězec, který odpovídá Immediately.
        /// </summary>
        public static string Immediately {
            get {
                return ResourceManager.GetString("Immediately", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Hledá přeložený řetězec, který odpovídá it.
        /// </summary>
        public static string it {
            get {
                return ResourceManager.GetString("it", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Hledá přeložený řetězec, který odpovídá LoraSensor.
        /// </summary>
        public static string LoraSensor {
            get {
                return ResourceManager.GetString("LoraSensor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Hledá přeložený řetězec, který odpovídá MeasuredPlaceUser.
        /// </summary>
        public static string MeasuredPlaceUser {
            get {
                return ResourceManager.GetString("MeasuredPlaceUser", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Hledá přeložený řetězec, který odpovídá min1.
        /// </summary>
        public static string min1 {
            get {
                return ResourceManager.GetString("min1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Hledá přeložený řetězec, který odpovídá min10.
        /// </summary>
        public static string min10 {
            get {
                return ResourceManager.GetString("min10", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Hledá přeložený řetězec, který odpovídá min15.
        /// </summary>
        public static string min15 {
            get {
                return ResourceManager.GetString("min15", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Hledá přeložený řetězec, který odpovídá min20.
        /// </summary>
        public static string min20 {
            get {
                return ResourceManager.GetString("min20", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Hledá přeložený řetězec, který odpovídá min30.
        /// </summary>
        public static string min30 {
            get {
                return ResourceManager.GetString("min30", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Hledá přeložený řetězec, který odpovídá min5.
        /// </summary>
        public static string min5 {
            get {
                return ResourceManager.GetString("min5", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Hledá přeložený řetězec, který odpovídá Minutes25.
        /// </summary>
        public static string Minutes25 {
            get {
                return ResourceManager.GetString("Minutes25", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Hledá přeložený řetězec, který odpovídá Minutes2Str.
        /// </summary>
        public static string Minutes2Str {
            get {
                return ResourceManager.GetString("Minutes2Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Hledá přeložený řetězec, který odpovídá Minutes3Str.
        /// </summary>
        public static string Minutes3Str {
            get {
                return ResourceManager.GetString("Minutes3Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Hledá přeložený řetězec, který odpovídá Minutes40Str.
        /// </summary>
        public static string Minutes40Str {
            get {
                return ResourceManager.GetString("Minutes40Str", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Hledá přeložený řetězec, který odpovídá Minutes50.
        /// </summary>
        public static string Minutes50 {
            get {
                return ResourceManager.GetString("Minutes50", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Hledá přeložený řetězec, který odpovídá Minutes8.
        /// </summary>
        public static string Minutes8 {
            get {
                return ResourceManager.GetString("Minutes8", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Hledá přeložený řetězec, který odpovídá MS.
        /// </summary>
        public static string MS {
            get {
                return ResourceManager.GetString("MS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Hledá přeložený řetězec, který odpovídá PaymentAdmin.
        /// </summary>
        public static string PaymentAdmin {
            get {
                return ResourceManager.GetString("PaymentAdmin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Hledá přeložený řetězec, který odpovídá pl.
        /// </summary>
        public static string pl {
            get {
                return ResourceManager.GetString("pl", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Hledá přeložený řetězec, který odpovídá ServiceAdministrator.
        /// </summary>
        public static string ServiceAdministrator {
            get {
                return ResourceManager.GetString("ServiceAdministrator", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Hledá přeložený řetězec, který odpovídá SigfoxSensor.
        /// </summary>
        public static string SigfoxSensor {
            get {
                return ResourceManager.GetString("SigfoxSensor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Hledá přeložený řetězec, který odpovídá ULogger.
        /// </summary>
        public static string ULogger {
            get {
                return ResourceManager.GetString("ULogger", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Hledá přeložený řetězec, který odpovídá User.
        /// </summary>
        public static string User {
            get {
                return ResourceManager.GetString("User", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Hledá přeložený řetězec, který odpovídá WebSensor.
        /// </summary>
        public static string WebSensor {
            get {
                return ResourceManager.GetString("WebSensor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Hledá přeložený řetězec, který odpovídá WifiSensor.
        /// </summary>
        public static string WifiSensor {
            get {
                return ResourceManager.GetString("WifiSensor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Hledá přeložený řetězec, který odpovídá zh.
        /// </summary>
        public static string zh {
            get {
                return ResourceManager.GetString("zh", resourceCulture);
            }
        }
    }
}
