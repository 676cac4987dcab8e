namespace Melvitia.Configuration.Builder.Resources {
    /// <summary>
    ///   Egy erősen típusos erőforrásosztály, amelynek keresése a lokalizált sztringekre, stb.
    /// </summary>
    // Ez az osztály automatikusan létre lett hozva a StronglyTypedResourceBuilder
    // osztály által a StronglyTypedResourceBuilder osztály segítségével.
    // Módosításához futtassa újra a ResGen eszközt, vagy húzza fel újra a VS.NET projektbe.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class StrLocal {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal StrLocal() {
        }
        
        /// <summary>
        ///   Visszaadja a ResourceManager példányt, amelyet ez az osztály használ.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Melvitia.Configuration.Builder.Resources.StrLocal", typeof(StrLocal).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Felülbírálja a jelenlegi szál CurrentUICulture tulajdonságát az összes
        ///   erőforrás-hozzárendelés kereséséhez, amely az erősen típusos erőforrásosztályt használja.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Konfiguráció létrehozási hiba az adatok visszafejtése során..
        /// </summary>
        internal static string ExcMessage1 {
            get {
                return ResourceManager.GetString("ExcMessage1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Konfiguráció létrehozási hiba az adatok kódolása során..
        /// </summary>
        internal static string ExcMessage2 {
            get {
                return ResourceManager.GetString("ExcMessage2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Konfiguráció létrehozási hiba - hibás konfigurácós bejegyzések (entries)..
        /// </summary>
        internal static string ExcMessage3 {
            get {
                return ResourceManager.GetString("ExcMessage3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Konfiguráció létrehozási hiba - a konfigurácós bejegyzések (entries) nem tartalmaznak szükséges adatokat..
        /// </summary>
        internal static string ExcMessage4 {
            get {
                return ResourceManager.GetString("ExcMessage4", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Konfiguráció létrehozási hiba - ismeretlen konfiguráció típus..
        /// </summary>
        internal static string ExcMessage5 {
            get {
                return ResourceManager.GetString("ExcMessage5", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Konfiguráció létrehozási hiba - az adatok visszafejtésénél a komponens  válasza érvénytelen..
        /// </summary>
        internal static string ExcMessage6 {
            get {
                return ResourceManager.GetString("ExcMessage6", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Konfiguráció létrehozási hiba az adatok visszafejtése során - nem lehet letölteni a komponensből a konfigurációt..
        /// </summary>
        internal static string ExcMessage7 {
            get {
                return ResourceManager.GetString("ExcMessage7", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Konfiguráció létrehozási hiba az adatok kódolása során - nem lehet feltölteni a konfigurációt a komponensbe..
        /// </summary>
        internal static string ExcMessage8 {
            get {
                return ResourceManager.GetString("ExcMessage8", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Konfiguracioépîtés során hiba, adatcsomag nem megfelelő! Verzió:.
        /// </summary>
        internal static string ExcMessage9 {
            get {
                return ResourceManager.GetString("ExcMessage9", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Konfiguráció létrehozásánál hibába futottunk!.
        /// </summary>
        internal static string LogMessage1 {
            get {
                return ResourceManager.GetString("LogMessage1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SGX .
        /// </summary>
        internal static string LogMessageSgx {
            get {
                return ResourceManager.GetString("LogMessageSgx", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to UL programfüggőség registryben nem találom!.
        /// </summary>
        internal static string LogMessageUL {
            get {
                return ResourceManager.GetString("LogMessageUL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Felhasználó.
        /// </summary>
        internal static string UserRight1 {
            get {
                return ResourceManager.GetString("UserRight1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Szervíz.
        /// </summary>
        internal static string UserRight2 {
            get {
                return ResourceManager.GetString("UserRight2", resourceCulture);
            }
        }
    }
}
