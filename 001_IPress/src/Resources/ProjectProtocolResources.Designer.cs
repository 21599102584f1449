namespace IPress.Resources {
    /// <summary>
    ///   Eine stark typisierte Ressourcenklasse zum Suchen von lokalisierten Zeichenfolgen usw.
    /// </summary>
    // Diese Klasse wurde von der StronglyTypedResourceBuilder automatisch generiert
    // -Klasse über ein Tool wie ResGen oder Visual Studio automatisch generiert.
    // Um einen Member hinzuzufügen oder zu entfernen, bearbeiten Sie die .ResX-Datei und führen Sie dann ResGen
    // mit der /str-Option erneut aus, oder Sie erstellen Ihr VS-Projekt neu.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class ProjectProtocolResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ProjectProtocolResources() {
        }
        
        /// <summary>
        ///   Gibt die zwischengespeicherte ResourceManager-Instanz zurück, die von dieser Klasse verwendet wird.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("IPress.Resources.ProjectProtocolResources", typeof(ProjectProtocolResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Überschreibt die CurrentUICulture-Eigenschaft des aktuellen Threads für alle
        ///   Ressourcenzuordnungen, die diese stark typisierte Ressourcenklasse verwenden.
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
        ///   Sucht eine lokalisierte Zeichenfolge, die Alle genutzte Werkzeug ähnelt.
        /// </summary>
        public static string AllUsedTools {
            get {
                return ResourceManager.GetString("AllUsedTools", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die {0} Art. az: ähnelt.
        /// </summary>
        public static string ArticleNumberShort {
            get {
                return ResourceManager.GetString("ArticleNumberShort", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Bemerkung ähnelt.
        /// </summary>
        public static string Comment {
            get {
                return ResourceManager.GetString("Comment", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Device Company ähnelt.
        /// </summary>
        public static string Company {
            get {
                return ResourceManager.GetString("Company", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Erfasste Daten vom Gerät ähnelt.
        /// </summary>
        public static string DataCaptured {
            get {
                return ResourceManager.GetString("DataCaptured", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Erfasste Daten für das Werkzeug {0} ähnelt.
        /// </summary>
        public static string DataCapturedTool {
            get {
                return ResourceManager.GetString("DataCapturedTool", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Verwendetes Gerät: {0} ähnelt.
        /// </summary>
        public static string DeviceUsed {
            get {
                return ResourceManager.GetString("DeviceUsed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Bearbeitet von ähnelt.
        /// </summary>
        public static string EditedBy {
            get {
                return ResourceManager.GetString("EditedBy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die End-Zeit: {0} {1} ähnelt.
        /// </summary>
        public static string EndTime {
            get {
                return ResourceManager.GetString("EndTime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Das Projekt ist nicht abgeschlossen. ähnelt.
        /// </summary>
        public static string ExceptionIncompleteProject {
            get {
                return ResourceManager.GetString("ExceptionIncompleteProject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die h ähnelt.
        /// </summary>
        public static string Hrs {
            get {
                return ResourceManager.GetString("Hrs", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Zuletzt gewartet am: {0} durch: {1} ähnelt.
        /// </summary>
        public static string LastService {
            get {
                return ResourceManager.GetString("LastService", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Nr ähnelt.
        /// </summary>
        public static string NumberOfOperations {
            get {
                return ResourceManager.GetString("NumberOfOperations", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Anzahl der Verschraubung ähnelt.
        /// </summary>
        public static string OperationTotalFirstRow {
            get {
                return ResourceManager.GetString("OperationTotalFirstRow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Prüfungen mit maximalem ΔP ähnelt.
        /// </summary>
        public static string OperationTotalSecondRow {
            get {
                return ResourceManager.GetString("OperationTotalSecondRow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Prüfungen mit minimalem ∆P ähnelt.
        /// </summary>
        public static string OperationTotalThirdRow {
            get {
                return ResourceManager.GetString("OperationTotalThirdRow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Übersicht Daten des Projektes ähnelt.
        /// </summary>
        public static string OverviewDataProject {
            get {
                return ResourceManager.GetString("OverviewDataProject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Seite ähnelt.
        /// </summary>
        public static string Page {
            get {
                return ResourceManager.GetString("Page", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Seite {0} von {1} ähnelt.
        /// </summary>
        public static string PageOf {
            get {
                return ResourceManager.GetString("PageOf", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Ort, Datum ähnelt.
        /// </summary>
        public static string PlaceDate {
            get {
                return ResourceManager.GetString("PlaceDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Soll-Druck ähnelt.
        /// </summary>
        public static string Pressure {
            get {
                return ResourceManager.GetString("Pressure", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Soll-Druck ist nicht erreicht worden ähnelt.
        /// </summary>
        public static string PressureNotReached {
            get {
                return ResourceManager.GetString("PressureNotReached", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Soll-Druck ist erreicht worden ähnelt.
        /// </summary>
        public static string PressureReached {
            get {
                return ResourceManager.GetString("PressureReached", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Projektname: ähnelt.
        /// </summary>
        public static string ProjectName {
            get {
                return ResourceManager.GetString("ProjectName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Projektprotokoll ähnelt.
        /// </summary>
        public static string ProjectProtocol {
            get {
                return ResourceManager.GetString("ProjectProtocol", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Projektprotokoll von: ähnelt.
        /// </summary>
        public static string ProjectProtocolFrom {
            get {
                return ResourceManager.GetString("ProjectProtocolFrom", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die S/N: {0} ähnelt.
        /// </summary>
        public static string SerialNumber {
            get {
                return ResourceManager.GetString("SerialNumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Seriennummer des Gerät ähnelt.
        /// </summary>
        public static string SerialNumberOfDevice {
            get {
                return ResourceManager.GetString("SerialNumberOfDevice", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Servicebericht ähnelt.
        /// </summary>
        public static string ServiceReport {
            get {
                return ResourceManager.GetString("ServiceReport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Unterschrift Mitarbeiter ähnelt.
        /// </summary>
        public static string SignatureEmployee {
            get {
                return ResourceManager.GetString("SignatureEmployee", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Start-Zeit: {0} {1} ähnelt.
        /// </summary>
        public static string StartTime {
            get {
                return ResourceManager.GetString("StartTime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Ort, Datum ähnelt.
        /// </summary>
        public static string TestPlaceDate {
            get {
                return ResourceManager.GetString("TestPlaceDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Einzelheiten siehe Anhang ähnelt.
        /// </summary>
        public static string TextForDetailsSeeAttachment {
            get {
                return ResourceManager.GetString("TextForDetailsSeeAttachment", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Zeit ähnelt.
        /// </summary>
        public static string Time {
            get {
                return ResourceManager.GetString("Time", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Anhang ähnelt.
        /// </summary>
        public static string TitleAttachment {
            get {
                return ResourceManager.GetString("TitleAttachment", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Projektprotokoll ähnelt.
        /// </summary>
        public static string TitleProjectLog {
            get {
                return ResourceManager.GetString("TitleProjectLog", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Werkzeug: {0} ähnelt.
        /// </summary>
        public static string Tool {
            get {
                return ResourceManager.GetString("Tool", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Anzahl der Verschverschraubung ähnelt.
        /// </summary>
        public static string TotalOperations {
            get {
                return ResourceManager.GetString("TotalOperations", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Anzahl der Verschverschraubung {0}: ähnelt.
        /// </summary>
        public static string TotalOperationsTool {
            get {
                return ResourceManager.GetString("TotalOperationsTool", resourceCulture);
            }
        }
    }
}
