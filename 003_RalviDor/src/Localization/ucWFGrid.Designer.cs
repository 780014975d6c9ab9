namespace RalviDor.Localization {
    /// <summary>
    ///   Eine stark typisierte Ressourcenklasse zum Suchen von lokalisierten Zeichenfolgen usw.
    /// </summary>
    // Diese Klasse wurde von der StronglyTypedResourceBuilder automatisch generiert
    // -Klasse über ein Tool wie ResGen oder Visual Studio automatisch generiert.
    // Um einen Member hinzuzufügen oder zu entfernen, bearbeiten Sie die ResX-Datei und führen Sie dann ResGen
    // mit der /str-Option erneut aus, oder Sie erstellen Ihr VS-Projekt neu.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class ucWFGrid {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ucWFGrid() {
        }
        
        /// <summary>
        ///   Gibt die zwischengespeicherte ResourceManager-Instanz zurück, die von dieser Klasse verwendet wird.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("RalviDor.Localization.ucWFGrid", typeof(ucWFGrid).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Überschreibt die CurrentUICulture-Eigenschaft des aktuellen Threads für alle
        ///   Ressourcenzugriffe mit dieser stark typisierten Ressourcenklasse.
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
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Akte ähnelt.
        /// </summary>
        public static string ColumnHeaderAkte {
            get {
                return ResourceManager.GetString("ColumnHeaderAkte", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Name und Akte eines Diktats ähnelt.
        /// </summary>
        public static string ColumnHeaderAkteDetail {
            get {
                return ResourceManager.GetString("ColumnHeaderAkteDetail", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Anhänge ähnelt.
        /// </summary>
        public static string ColumnHeaderAnhaenge {
            get {
                return ResourceManager.GetString("ColumnHeaderAnhaenge", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Name und Anhänge eines Diktats ähnelt.
        /// </summary>
        public static string ColumnHeaderAnhaengeDetail {
            get {
                return ResourceManager.GetString("ColumnHeaderAnhaengeDetail", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Autor ähnelt.
        /// </summary>
        public static string ColumnHeaderAutor {
            get {
                return ResourceManager.GetString("ColumnHeaderAutor", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Autorname eines Diktats ähnelt.
        /// </summary>
        public static string ColumnHeaderAutorDetail {
            get {
                return ResourceManager.GetString("ColumnHeaderAutorDetail", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Warten auf ähnelt.
        /// </summary>
        public static string ColumnHeaderAutoWriteChat {
            get {
                return ResourceManager.GetString("ColumnHeaderAutoWriteChat", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Status, Warten auf und Nachricht im AutoWriteChat ähnelt.
        /// </summary>
        public static string ColumnHeaderAutoWriteChatDetail {
            get {
                return ResourceManager.GetString("ColumnHeaderAutoWriteChatDetail", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Notiz ähnelt.
        /// </summary>
        public static string ColumnHeaderBemerkung {
            get {
                return ResourceManager.GetString("ColumnHeaderBemerkung", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Name und Notiz eines Diktats ähnelt.
        /// </summary>
        public static string ColumnHeaderBemerkungDetail {
            get {
                return ResourceManager.GetString("ColumnHeaderBemerkungDetail", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Spracherkennung ähnelt.
        /// </summary>
        public static string ColumnHeaderBGSRID {
            get {
                return ResourceManager.GetString("ColumnHeaderBGSRID", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Name und Spracherkennung eines Diktats ähnelt.
        /// </summary>
        public static string ColumnHeaderBGSRIDDetail {
            get {
                return ResourceManager.GetString("ColumnHeaderBGSRIDDetail", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Dateiname ähnelt.
        /// </summary>
        public static string ColumnHeaderDateiname {
            get {
                return ResourceManager.GetString("ColumnHeaderDateiname", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Diktiert am ähnelt.
        /// </summary>
        public static string ColumnHeaderDateWorked {
            get {
                return ResourceManager.GetString("ColumnHeaderDateWorked", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Name und Diktiert am eines Diktats ähnelt.
        /// </summary>
        public static string ColumnHeaderDateWorkedDetail {
            get {
                return ResourceManager.GetString("ColumnHeaderDateWorkedDetail", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Löschen ähnelt.
        /// </summary>
        public static string ColumnHeaderDeleteDictation {
            get {
                return ResourceManager.GetString("ColumnHeaderDeleteDictation", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Name und Löschen eines Diktats ähnelt.
        /// </summary>
        public static string ColumnHeaderDeleteDictationDetail {
            get {
                return ResourceManager.GetString("ColumnHeaderDeleteDictationDetail", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Diktatstatus ähnelt.
        /// </summary>
        public static string ColumnHeaderDictationStatus {
            get {
                return ResourceManager.GetString("ColumnHeaderDictationStatus", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Name und Diktatstatus eines Diktats ähnelt.
        /// </summary>
        public static string ColumnHeaderDictationStatusDetail {
            get {
                return ResourceManager.GetString("ColumnHeaderDictationStatusDetail", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Verschlüsselt ähnelt.
        /// </summary>
        public static string ColumnHeaderEncrypted {
            get {
                return ResourceManager.GetString("ColumnHeaderEncrypted", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Name und Verschlüsselung eines Diktats ähnelt.
        /// </summary>
        public static string ColumnHeaderEncryptedDetail {
            get {
                return ResourceManager.GetString("ColumnHeaderEncryptedDetail", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Erstellt am ähnelt.
        /// </summary>
        public static string ColumnHeaderErstelltAm {
            get {
                return ResourceManager.GetString("ColumnHeaderErstelltAm", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Name und Erstellt am eines Diktats ähnelt.
        /// </summary>
        public static string ColumnHeaderErstelltAmDetail {
            get {
                return ResourceManager.GetString("ColumnHeaderErstelltAmDetail", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Erzeugt am ähnelt.
        /// </summary>
        public static string ColumnHeaderErzeugtam {
            get {
                return ResourceManager.GetString("ColumnHeaderErzeugtam", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Name und Erzeugt am eines Diktats ähnelt.
        /// </summary>
        public static string ColumnHeaderErzeugtamDetail {
            get {
                return ResourceManager.GetString("ColumnHeaderErzeugtamDetail", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Fertig am ähnelt.
        /// </summary>
        public static string ColumnHeaderFertigAm {
            get {
                return ResourceManager.GetString("ColumnHeaderFertigAm", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Name und Fertig am eines Diktats ähnelt.
        /// </summary>
        public static string ColumnHeaderFertigAmDetail {
            get {
                return ResourceManager.GetString("ColumnHeaderFertigAmDetail", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Fertig bis ähnelt.
        /// </summary>
        public static string ColumnHeaderFertigBis {
            get {
                return ResourceManager.GetString("ColumnHeaderFertigBis", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Name und Fertig bis eines Diktats ähnelt.
        /// </summary>
        public static string ColumnHeaderFertigBisDetail {
            get {
                return ResourceManager.GetString("ColumnHeaderFertigBisDetail", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Gruppe ähnelt.
        /// </summary>
        public static string ColumnHeaderGruppe {
            get {
                return ResourceManager.GetString("ColumnHeaderGruppe", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Name und Gruppe eines Diktats ähnelt.
        /// </summary>
        public static string ColumnHeaderGruppeDetail {
            get {
                return ResourceManager.GetString("ColumnHeaderGruppeDetail", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Länge ähnelt.
        /// </summary>
        public static string ColumnHeaderLaenge {
            get {
                return ResourceManager.GetString("ColumnHeaderLaenge", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Name und Länge eines Diktats ähnelt.
        /// </summary>
        public static string ColumnHeaderLaengeDetail {
            get {
                return ResourceManager.GetString("ColumnHeaderLaengeDetail", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Foto ähnelt.
        /// </summary>
        public static string ColumnHeaderPhoto {
            get {
                return ResourceManager.GetString("ColumnHeaderPhoto", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Name und Foto eines Diktats ähnelt.
        /// </summary>
        public static string ColumnHeaderPhotoDetail {
            get {
                return ResourceManager.GetString("ColumnHeaderPhotoDetail", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Preis ähnelt.
        /// </summary>
        public static string ColumnHeaderPrice {
            get {
                return ResourceManager.GetString("ColumnHeaderPrice", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Name und Preis eines Diktats ähnelt.
        /// </summary>
        public static string ColumnHeaderPriceDetail {
            get {
                return ResourceManager.GetString("ColumnHeaderPriceDetail", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Priorität ähnelt.
        /// </summary>
        public static string ColumnHeaderPrioritaet {
            get {
                return ResourceManager.GetString("ColumnHeaderPrioritaet", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Name und Priorität eines Diktats ähnelt.
        /// </summary>
        public static string ColumnHeaderPrioritaetDetail {
            get {
                return ResourceManager.GetString("ColumnHeaderPrioritaetDetail", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Notiz für Laufzettel ähnelt.
        /// </summary>
        public static string ColumnHeaderRunningNote {
            get {
                return ResourceManager.GetString("ColumnHeaderRunningNote", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Name und Notiz für Laufzettel eines Diktats ähnelt.
        /// </summary>
        public static string ColumnHeaderRunningNoteDetail {
            get {
                return ResourceManager.GetString("ColumnHeaderRunningNoteDetail", resourceCulture);
            }
        }
        
        public static string ColumnHeaderSchreibkraft {
            get {
                return ResourceManager.GetString("ColumnHeaderSchreibkraft", resourceCulture);
            }
        }
        
        public static string ColumnHeaderSchreibkraftDetail {
            get {
                return ResourceManager.GetString("ColumnHeaderSchreibkraftDetail", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Absender ähnelt.
        /// </summary>
        public static string ColumnHeaderSender {
            get {
                return ResourceManager.GetString("ColumnHeaderSender", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Name und Absender eines Diktats ähnelt.
        /// </summary>
        public static string ColumnHeaderSenderDetail {
            get {
                return ResourceManager.GetString("ColumnHeaderSenderDetail", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Weiter zu ähnelt.
        /// </summary>
        public static string ColumnHeaderSendTo {
            get {
                return ResourceManager.GetString("ColumnHeaderSendTo", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Name und Weiter zu eines Diktats ähnelt.
        /// </summary>
        public static string ColumnHeaderSendToDetail {
            get {
                return ResourceManager.GetString("ColumnHeaderSendToDetail", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Allgemein 1 ähnelt.
        /// </summary>
        public static string ColumnHeaderSpalte1 {
            get {
                return ResourceManager.GetString("ColumnHeaderSpalte1", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Name und Allgemein 1 eines Diktats ähnelt.
        /// </summary>
        public static string ColumnHeaderSpalte1Detail {
            get {
                return ResourceManager.GetString("ColumnHeaderSpalte1Detail", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Allgemein 2 ähnelt.
        /// </summary>
        public static string ColumnHeaderSpalte2 {
            get {
                return ResourceManager.GetString("ColumnHeaderSpalte2", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Name und Allgemein 2 eines Diktats ähnelt.
        /// </summary>
        public static string ColumnHeaderSpalte2Detail {
            get {
                return ResourceManager.GetString("ColumnHeaderSpalte2Detail", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Diktatmitteilung ähnelt.
        /// </summary>
        public static string ColumnHeaderSTM {
            get {
                return ResourceManager.GetString("ColumnHeaderSTM", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Name und Diktatmitteilung eines Diktats ähnelt.
        /// </summary>
        public static string ColumnHeaderSTMDetail {
            get {
                return ResourceManager.GetString("ColumnHeaderSTMDetail", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Akte ähnelt.
        /// </summary>
        public static string ColumnHeaderTagAkte {
            get {
                return ResourceManager.GetString("ColumnHeaderTagAkte", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Alster ähnelt.
        /// </summary>
        public static string ColumnHeaderTagAlsterTextStatus {
            get {
                return ResourceManager.GetString("ColumnHeaderTagAlsterTextStatus", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Anhänge ähnelt.
        /// </summary>
        public static string ColumnHeaderTagAnhaenge {
            get {
                return ResourceManager.GetString("ColumnHeaderTagAnhaenge", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Autor ähnelt.
        /// </summary>
        public static string ColumnHeaderTagAutor {
            get {
                return ResourceManager.GetString("ColumnHeaderTagAutor", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Warten auf ähnelt.
        /// </summary>
        public static string ColumnHeaderTagAutoWriteChat {
            get {
                return ResourceManager.GetString("ColumnHeaderTagAutoWriteChat", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Notiz ähnelt.
        /// </summary>
        public static string ColumnHeaderTagBemerkung {
            get {
                return ResourceManager.GetString("ColumnHeaderTagBemerkung", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Spracherkennung ähnelt.
        /// </summary>
        public static string ColumnHeaderTagBGSRID {
            get {
                return ResourceManager.GetString("ColumnHeaderTagBGSRID", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Diktiert am ähnelt.
        /// </summary>
        public static string ColumnHeaderTagDateWorked {
            get {
                return ResourceManager.GetString("ColumnHeaderTagDateWorked", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Löschen ähnelt.
        /// </summary>
        public static string ColumnHeaderTagDeleteDictation {
            get {
                return ResourceManager.GetString("ColumnHeaderTagDeleteDictation", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Diktatstatus ähnelt.
        /// </summary>
        public static string ColumnHeaderTagDictationStatus {
            get {
                return ResourceManager.GetString("ColumnHeaderTagDictationStatus", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Verschlüsselt ähnelt.
        /// </summary>
        public static string ColumnHeaderTagEncrypted {
            get {
                return ResourceManager.GetString("ColumnHeaderTagEncrypted", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Erstellt am ähnelt.
        /// </summary>
        public static string ColumnHeaderTagErstelltAm {
            get {
                return ResourceManager.GetString("ColumnHeaderTagErstelltAm", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Erzeugt am ähnelt.
        /// </summary>
        public static string ColumnHeaderTagErzeugtam {
            get {
                return ResourceManager.GetString("ColumnHeaderTagErzeugtam", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Fertig bis ähnelt.
        /// </summary>
        public static string ColumnHeaderTagFertigBis {
            get {
                return ResourceManager.GetString("ColumnHeaderTagFertigBis", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Dateiname ähnelt.
        /// </summary>
        public static string ColumnHeaderTagFilename {
            get {
                return ResourceManager.GetString("ColumnHeaderTagFilename", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Abteilung ähnelt.
        /// </summary>
        public static string ColumnHeaderTagGruppe {
            get {
                return ResourceManager.GetString("ColumnHeaderTagGruppe", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Länge ähnelt.
        /// </summary>
        public static string ColumnHeaderTagLaenge {
            get {
                return ResourceManager.GetString("ColumnHeaderTagLaenge", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Foto ähnelt.
        /// </summary>
        public static string ColumnHeaderTagPhoto {
            get {
                return ResourceManager.GetString("ColumnHeaderTagPhoto", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Preis ähnelt.
        /// </summary>
        public static string ColumnHeaderTagPrice {
            get {
                return ResourceManager.GetString("ColumnHeaderTagPrice", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Priorität ähnelt.
        /// </summary>
        public static string ColumnHeaderTagPrioritaet {
            get {
                return ResourceManager.GetString("ColumnHeaderTagPrioritaet", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Notiz für Laufzettel ähnelt.
        /// </summary>
        public static string ColumnHeaderTagRunningNote {
            get {
                return ResourceManager.GetString("ColumnHeaderTagRunningNote", resourceCulture);
            }
        }
        
        public static string ColumnHeaderTagSchreibkraft {
            get {
                return ResourceManager.GetString("ColumnHeaderTagSchreibkraft", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Absender ähnelt.
        /// </summary>
        public static string ColumnHeaderTagSender {
            get {
                return ResourceManager.GetString("ColumnHeaderTagSender", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Weiter zu ähnelt.
        /// </summary>
        public static string ColumnHeaderTagSendTo {
            get {
                return ResourceManager.GetString("ColumnHeaderTagSendTo", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Allgemein 1 ähnelt.
        /// </summary>
        public static string ColumnHeaderTagSpalte1 {
            get {
                return ResourceManager.GetString("ColumnHeaderTagSpalte1", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Allgemein 2 ähnelt.
        /// </summary>
        public static string ColumnHeaderTagSpalte2 {
            get {
                return ResourceManager.GetString("ColumnHeaderTagSpalte2", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Diktatmitteilung ähnelt.
        /// </summary>
        public static string ColumnHeaderTagSTM {
            get {
                return ResourceManager.GetString("ColumnHeaderTagSTM", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Name ähnelt.
        /// </summary>
        public static string ColumnHeaderTagTitle {
            get {
                return ResourceManager.GetString("ColumnHeaderTagTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Abteilung ähnelt.
        /// </summary>
        public static string ColumnHeaderTagVerzeichnis {
            get {
                return ResourceManager.GetString("ColumnHeaderTagVerzeichnis", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Name ähnelt.
        /// </summary>
        public static string ColumnHeaderTitle {
            get {
                return ResourceManager.GetString("ColumnHeaderTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Name eines Diktats ähnelt.
        /// </summary>
        public static string ColumnHeaderTitleDetail {
            get {
                return ResourceManager.GetString("ColumnHeaderTitleDetail", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Abteilung ähnelt.
        /// </summary>
        public static string ColumnHeaderVerzeichnis {
            get {
                return ResourceManager.GetString("ColumnHeaderVerzeichnis", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Name und Abteilung eines Diktats ähnelt.
        /// </summary>
        public static string ColumnHeaderVerzeichnisDetail {
            get {
                return ResourceManager.GetString("ColumnHeaderVerzeichnisDetail", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Mitarbeiterfoto zeigen ähnelt.
        /// </summary>
        public static string ColumnTipFoto {
            get {
                return ResourceManager.GetString("ColumnTipFoto", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Autor ähnelt.
        /// </summary>
        public static string ColumnToolTipAuthor {
            get {
                return ResourceManager.GetString("ColumnToolTipAuthor", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Sachbearbeiter Warten auf ähnelt.
        /// </summary>
        public static string ColumnToolTipAutoWriteChat {
            get {
                return ResourceManager.GetString("ColumnToolTipAutoWriteChat", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Datum ähnelt.
        /// </summary>
        public static string ColumnToolTipChangeDate {
            get {
                return ResourceManager.GetString("ColumnToolTipChangeDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Gesendet ähnelt.
        /// </summary>
        public static string ColumnToolTipColumn1und2 {
            get {
                return ResourceManager.GetString("ColumnToolTipColumn1und2", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Datum ähnelt.
        /// </summary>
        public static string ColumnToolTipCreateDate {
            get {
                return ResourceManager.GetString("ColumnToolTipCreateDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Löschen ähnelt.
        /// </summary>
        public static string ColumnToolTipDeleteDictation {
            get {
                return ResourceManager.GetString("ColumnToolTipDeleteDictation", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Dokument ähnelt.
        /// </summary>
        public static string ColumnToolTipDocument {
            get {
                return ResourceManager.GetString("ColumnToolTipDocument", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Datei ähnelt.
        /// </summary>
        public static string ColumnToolTipFile {
            get {
                return ResourceManager.GetString("ColumnToolTipFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Gruppe ähnelt.
        /// </summary>
        public static string ColumnToolTipGroup {
            get {
                return ResourceManager.GetString("ColumnToolTipGroup", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Länge ähnelt.
        /// </summary>
        public static string ColumnToolTipLength {
            get {
                return ResourceManager.GetString("ColumnToolTipLength", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Notiz ähnelt.
        /// </summary>
        public static string ColumnToolTipNote {
            get {
                return ResourceManager.GetString("ColumnToolTipNote", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Priorität ähnelt.
        /// </summary>
        public static string ColumnToolTipPriority {
            get {
                return ResourceManager.GetString("ColumnToolTipPriority", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Sachbearbeiter ähnelt.
        /// </summary>
        public static string ColumnToolTipSachbearbeiter {
            get {
                return ResourceManager.GetString("ColumnToolTipSachbearbeiter", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Adresse ähnelt.
        /// </summary>
        public static string ColumnToolTipSchedule {
            get {
                return ResourceManager.GetString("ColumnToolTipSchedule", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Datum ähnelt.
        /// </summary>
        public static string ColumnToolTipSendToDate {
            get {
                return ResourceManager.GetString("ColumnToolTipSendToDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die SMS ähnelt.
        /// </summary>
        public static string ColumnToolTipSMS {
            get {
                return ResourceManager.GetString("ColumnToolTipSMS", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Name ähnelt.
        /// </summary>
        public static string ColumnToolTipTitle {
            get {
                return ResourceManager.GetString("ColumnToolTipTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Verschlüsselt ähnelt.
        /// </summary>
        public static string ColumnToolTipVerschluesslung {
            get {
                return ResourceManager.GetString("ColumnToolTipVerschluesslung", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Sprachdatei ähnelt.
        /// </summary>
        public static string ColumnToolTipWave {
            get {
                return ResourceManager.GetString("ColumnToolTipWave", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die n.v. ähnelt.
        /// </summary>
        public static string ComboBox_BGSR_KeinSprachprofil {
            get {
                return ResourceManager.GetString("ComboBox_BGSR_KeinSprachprofil", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Als priorität bearbeiten ähnelt.
        /// </summary>
        public static string ComboBox_Priority_Edit {
            get {
                return ResourceManager.GetString("ComboBox_Priority_Edit", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Fristauftrag ähnelt.
        /// </summary>
        public static string ComboBox_Priority_Frist {
            get {
                return ResourceManager.GetString("ComboBox_Priority_Frist", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Timecode ähnelt.
        /// </summary>
        public static string ComboBox_Priority_Hoch {
            get {
                return ResourceManager.GetString("ComboBox_Priority_Hoch", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Beachte ähnelt.
        /// </summary>
        public static string ComboBox_Priority_Message {
            get {
                return ResourceManager.GetString("ComboBox_Priority_Message", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Eilt ähnelt.
        /// </summary>
        public static string ComboBox_Priority_Normal {
            get {
                return ResourceManager.GetString("ComboBox_Priority_Normal", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Zeilenhöhe einstellen ähnelt.
        /// </summary>
        public static string ContextMenu_Header_ChangeRowHeight {
            get {
                return ResourceManager.GetString("ContextMenu_Header_ChangeRowHeight", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Spalten anordnen ähnelt.
        /// </summary>
        public static string ContextMenu_Header_ColumnSorting {
            get {
                return ResourceManager.GetString("ContextMenu_Header_ColumnSorting", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Spaltenname anzeigen ähnelt.
        /// </summary>
        public static string ContextMenu_Header_ColumnVisibility {
            get {
                return ResourceManager.GetString("ContextMenu_Header_ColumnVisibility", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Freigabe zurücknehmen ähnelt.
        /// </summary>
        public static string ContextMenu_LockedFileMenu_UnlockFile {
            get {
                return ResourceManager.GetString("ContextMenu_LockedFileMenu_UnlockFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Gruppe für alle ähnelt.
        /// </summary>
        public static string ContextMenu_Selected_DictationGroup {
            get {
                return ResourceManager.GetString("ContextMenu_Selected_DictationGroup", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Auto erledigt deaktivieren ähnelt.
        /// </summary>
        public static string ContextMenu_Selected_Erledigt {
            get {
                return ResourceManager.GetString("ContextMenu_Selected_Erledigt", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Erledigt setzen ähnelt.
        /// </summary>
        public static string ContextMenu_Selected_Group_AufErledigtSetzen {
            get {
                return ResourceManager.GetString("ContextMenu_Selected_Group_AufErledigtSetzen", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Löschen ähnelt.
        /// </summary>
        public static string ContextMenu_Selected_Group_Loeschen {
            get {
                return ResourceManager.GetString("ContextMenu_Selected_Group_Loeschen", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die View drucken ähnelt.
        /// </summary>
        public static string ContextMenu_Selected_Group_PrintViewNote {
            get {
                return ResourceManager.GetString("ContextMenu_Selected_Group_PrintViewNote", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Auswählen ähnelt.
        /// </summary>
        public static string ContextMenu_Selected_Group_Select {
            get {
                return ResourceManager.GetString("ContextMenu_Selected_Group_Select", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Weiter zu ähnelt.
        /// </summary>
        public static string ContextMenu_Selected_Group_SendTo {
            get {
                return ResourceManager.GetString("ContextMenu_Selected_Group_SendTo", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die E-Mail ähnelt.
        /// </summary>
        public static string ContextMenu_Selected_Group_SendTo_SendMail {
            get {
                return ResourceManager.GetString("ContextMenu_Selected_Group_SendTo_SendMail", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Löschen ähnelt.
        /// </summary>
        public static string ContextMenu_Selected_Loeschen {
            get {
                return ResourceManager.GetString("ContextMenu_Selected_Loeschen", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Mehr ähnelt.
        /// </summary>
        public static string ContextMenu_Selected_More {
            get {
                return ResourceManager.GetString("ContextMenu_Selected_More", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Ausschneiden ähnelt.
        /// </summary>
        public static string ContextMenu_Selected_More_Ausschneiden {
            get {
                return ResourceManager.GetString("ContextMenu_Selected_More_Ausschneiden", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Dateien anhängen ähnelt.
        /// </summary>
        public static string ContextMenu_Selected_More_DateienAnhaengen {
            get {
                return ResourceManager.GetString("ContextMenu_Selected_More_DateienAnhaengen", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Diktatlebenslauf ähnelt.
        /// </summary>
        public static string ContextMenu_Selected_More_Diktatlebenslauf {
            get {
                return ResourceManager.GetString("ContextMenu_Selected_More_Diktatlebenslauf", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Geschriebenes Dokument ähnelt.
        /// </summary>
        public static string ContextMenu_Selected_More_GeschriebenesDokument {
            get {
                return ResourceManager.GetString("ContextMenu_Selected_More_GeschriebenesDokument", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Klone markiertes Diktat ähnelt.
        /// </summary>
        public static string ContextMenu_Selected_More_KloneMarkiertesDiktat {
            get {
                return ResourceManager.GetString("ContextMenu_Selected_More_KloneMarkiertesDiktat", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Markiertes Diktat als Laufzettel drucken ähnelt.
        /// </summary>
        public static string ContextMenu_Selected_More_MarkiertesDiktatAlsLaufzettelDrucken {
            get {
                return ResourceManager.GetString("ContextMenu_Selected_More_MarkiertesDiktatAlsLaufzettelDrucken", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Markierte Diktate sofort bei Background Sprach Recognition AKTIVIEREN ähnelt.
        /// </summary>
        public static string ContextMenu_Selected_SendeZurHintergrundSpracherkennung {
            get {
                return ResourceManager.GetString("ContextMenu_Selected_SendeZurHintergrundSpracherkennung", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Weiter zu ähnelt.
        /// </summary>
        public static string ContextMenu_Selected_SendTo {
            get {
                return ResourceManager.GetString("ContextMenu_Selected_SendTo", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die E-Mail ähnelt.
        /// </summary>
        public static string ContextMenu_Selected_SendTo_SendMail {
            get {
                return ResourceManager.GetString("ContextMenu_Selected_SendTo_SendMail", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Weiterleiten an DN-Kontakt ähnelt.
        /// </summary>
        public static string ContextMenu_Selected_SendToDNContact {
            get {
                return ResourceManager.GetString("ContextMenu_Selected_SendToDNContact", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Weiterleiten an IRC ähnelt.
        /// </summary>
        public static string ContextMenu_Selected_SendToIrcContact {
            get {
                return ResourceManager.GetString("ContextMenu_Selected_SendToIrcContact", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die ELO zurücksetzen ähnelt.
        /// </summary>
        public static string ContextMenu_Selected_SentToElo {
            get {
                return ResourceManager.GetString("ContextMenu_Selected_SentToElo", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die OSE zurücksetzen ähnelt.
        /// </summary>
        public static string ContextMenu_Selected_SentToOSE {
            get {
                return ResourceManager.GetString("ContextMenu_Selected_SentToOSE", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Spracherkennung zurücksetzen ähnelt.
        /// </summary>
        public static string ContextMenu_Selected_SetzeSpracherkennungZurueck {
            get {
                return ResourceManager.GetString("ContextMenu_Selected_SetzeSpracherkennungZurueck", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Auto erledigt ähnelt.
        /// </summary>
        public static string ContextMenu_Selected_Unerledigt {
            get {
                return ResourceManager.GetString("ContextMenu_Selected_Unerledigt", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Abbrechen ähnelt.
        /// </summary>
        public static string ContextMenu_SendAbort_AbortSend {
            get {
                return ResourceManager.GetString("ContextMenu_SendAbort_AbortSend", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Ansicht ähnelt.
        /// </summary>
        public static string ContextMenu_Unselected_Ansicht {
            get {
                return ResourceManager.GetString("ContextMenu_Unselected_Ansicht", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Nach Gruppe ähnelt.
        /// </summary>
        public static string ContextMenu_Unselected_DictationGroup {
            get {
                return ResourceManager.GetString("ContextMenu_Unselected_DictationGroup", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Erledigt setzen ähnelt.
        /// </summary>
        public static string ContextMenu_Unselected_Group_AufErledigtSetzen {
            get {
                return ResourceManager.GetString("ContextMenu_Unselected_Group_AufErledigtSetzen", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Löschen ähnelt.
        /// </summary>
        public static string ContextMenu_Unselected_Group_Loeschen {
            get {
                return ResourceManager.GetString("ContextMenu_Unselected_Group_Loeschen", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die View drucken ähnelt.
        /// </summary>
        public static string ContextMenu_Unselected_Group_PrintViewNote {
            get {
                return ResourceManager.GetString("ContextMenu_Unselected_Group_PrintViewNote", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Auswählen ähnelt.
        /// </summary>
        public static string ContextMenu_Unselected_Group_Select {
            get {
                return ResourceManager.GetString("ContextMenu_Unselected_Group_Select", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Weiter zu ähnelt.
        /// </summary>
        public static string ContextMenu_Unselected_Group_SendTo {
            get {
                return ResourceManager.GetString("ContextMenu_Unselected_Group_SendTo", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die E-Mail ähnelt.
        /// </summary>
        public static string ContextMenu_Unselected_Group_SendTo_SendMail {
            get {
                return ResourceManager.GetString("ContextMenu_Unselected_Group_SendTo_SendMail", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Drucken ähnelt.
        /// </summary>
        public static string ContextMenu_Unselected_Print {
            get {
                return ResourceManager.GetString("ContextMenu_Unselected_Print", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Seite einrichten ähnelt.
        /// </summary>
        public static string ContextMenu_Unselected_Print_SeiteEinrichten {
            get {
                return ResourceManager.GetString("ContextMenu_Unselected_Print_SeiteEinrichten", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Grundansicht wiederherstellen ähnelt.
        /// </summary>
        public static string ContextMenu_Unselected_View_GrundeinstellungWiederherstellen {
            get {
                return ResourceManager.GetString("ContextMenu_Unselected_View_GrundeinstellungWiederherstellen", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die  Tooltips anzeigen ähnelt.
        /// </summary>
        public static string ContextMenu_Unselected_View_ToolTipsAnzeigen {
            get {
                return ResourceManager.GetString("ContextMenu_Unselected_View_ToolTipsAnzeigen", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Das Dokument hat eine ähnelt.
        /// </summary>
        public static string DropAboMessageBody {
            get {
                return ResourceManager.GetString("DropAboMessageBody", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die ACHTUNG ähnelt.
        /// </summary>
        public static string DropAboMessageHeader {
            get {
                return ResourceManager.GetString("DropAboMessageHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Die versandte Datei ist nicht verschlüsselt und enthält Personendaten. Sind Sie sicher, dass Sie die Datei verschicken möchten? ähnelt.
        /// </summary>
        public static string DropNoEncFiles {
            get {
                return ResourceManager.GetString("DropNoEncFiles", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Nach ähnelt.
        /// </summary>
        public static string GroupByAreaPrompt1 {
            get {
                return ResourceManager.GetString("GroupByAreaPrompt1", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die nach dem Datum ähnelt.
        /// </summary>
        public static string GroupByAreaPrompt2 {
            get {
                return ResourceManager.GetString("GroupByAreaPrompt2", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die In weiter Zukunft ähnelt.
        /// </summary>
        public static string GroupByMode_Description_BeyondNextMonth {
            get {
                return ResourceManager.GetString("GroupByMode_Description_BeyondNextMonth", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Letzter Monat ähnelt.
        /// </summary>
        public static string GroupByMode_Description_LastMonth {
            get {
                return ResourceManager.GetString("GroupByMode_Description_LastMonth", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Letzte Woche ähnelt.
        /// </summary>
        public static string GroupByMode_Description_LastWeek {
            get {
                return ResourceManager.GetString("GroupByMode_Description_LastWeek", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die {0}&quot; items&quot; ähnelt.
        /// </summary>
        public static string GroupByMode_Description_NotOneItem {
            get {
                return ResourceManager.GetString("GroupByMode_Description_NotOneItem", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Älter ähnelt.
        /// </summary>
        public static string GroupByMode_Description_Older {
            get {
                return ResourceManager.GetString("GroupByMode_Description_Older", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die {0}&quot; item&quot; ähnelt.
        /// </summary>
        public static string GroupByMode_Description_OneItem {
            get {
                return ResourceManager.GetString("GroupByMode_Description_OneItem", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Drei Wochen her ähnelt.
        /// </summary>
        public static string GroupByMode_Description_ThreeWeeksAgo {
            get {
                return ResourceManager.GetString("GroupByMode_Description_ThreeWeeksAgo", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Heute ähnelt.
        /// </summary>
        public static string GroupByMode_Description_Today {
            get {
                return ResourceManager.GetString("GroupByMode_Description_Today", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Zwei Wochen her ähnelt.
        /// </summary>
        public static string GroupByMode_Description_TwoWeeksAgo {
            get {
                return ResourceManager.GetString("GroupByMode_Description_TwoWeeksAgo", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Gestern ähnelt.
        /// </summary>
        public static string GroupByMode_Description_Yesterday {
            get {
                return ResourceManager.GetString("GroupByMode_Description_Yesterday", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Gruppierung == {0} ähnelt.
        /// </summary>
        public static string GroupByMode_ToolTip {
            get {
                return ResourceManager.GetString("GroupByMode_ToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Schedule ähnelt.
        /// </summary>
        public static string ImageFrist {
            get {
                return ResourceManager.GetString("ImageFrist", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Zugriff verweigert ähnelt.
        /// </summary>
        public static string MessageHeaderLockedFile {
            get {
                return ResourceManager.GetString("MessageHeaderLockedFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Auf die Datei &apos;{0}&apos; wird gerade zugegriffen. Sie kann von einem anderen Programm gelesen werden, sofern die Freigabeoption aktiviert ist. Möchten Sie die datei freigeben? ähnelt.
        /// </summary>
        public static string MessageLockedFile {
            get {
                return ResourceManager.GetString("MessageLockedFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Mehrere Diktate können nur nachträglich ausgewählt werden. ähnelt.
        /// </summary>
        public static string MoreThanOneDictation {
            get {
                return ResourceManager.GetString("MoreThanOneDictation", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Bitte wählen Sie nur ein Diktat aus. ähnelt.
        /// </summary>
        public static string OnlyOneDictation {
            get {
                return ResourceManager.GetString("OnlyOneDictation", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die / ähnelt.
        /// </summary>
        public static string RowLocalFolder {
            get {
                return ResourceManager.GetString("RowLocalFolder", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die E/ ähnelt.
        /// </summary>
        public static string RowNetFolder {
            get {
                return ResourceManager.GetString("RowNetFolder", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die durch ähnelt.
        /// </summary>
        public static string ToolTipBearbeitetVon {
            get {
                return ResourceManager.GetString("ToolTipBearbeitetVon", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Empfangsbekenntnis ähnelt.
        /// </summary>
        public static string ToolTipEmpfangsBekenntnis {
            get {
                return ResourceManager.GetString("ToolTipEmpfangsBekenntnis", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Datei ist verschlüsselt ähnelt.
        /// </summary>
        public static string ToolTipEncrypted {
            get {
                return ResourceManager.GetString("ToolTipEncrypted", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Diktat von Autor fertig, wartet auf Bearbeitung ähnelt.
        /// </summary>
        public static string ToolTipImagesAutoWriteChatAutorNachricht {
            get {
                return ResourceManager.GetString("ToolTipImagesAutoWriteChatAutorNachricht", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Diktat von Bearbeiter erstellt ähnelt.
        /// </summary>
        public static string ToolTipImagesAutoWriteChatBearbeiterNachricht {
            get {
                return ResourceManager.GetString("ToolTipImagesAutoWriteChatBearbeiterNachricht", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Keine Nachricht ähnelt.
        /// </summary>
        public static string ToolTipImagesAutoWriteChatKeineNachricht {
            get {
                return ResourceManager.GetString("ToolTipImagesAutoWriteChatKeineNachricht", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Erzeuge Dokument ähnelt.
        /// </summary>
        public static string ToolTipImagesAutoWriteDiktaterstellung {
            get {
                return ResourceManager.GetString("ToolTipImagesAutoWriteDiktaterstellung", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Vorlage laden ähnelt.
        /// </summary>
        public static string ToolTipImagesAutoWriteLaden {
            get {
                return ResourceManager.GetString("ToolTipImagesAutoWriteLaden", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Ausgangsdatei ähnelt.
        /// </summary>
        public static string ToolTipImagesDokumentDokument {
            get {
                return ResourceManager.GetString("ToolTipImagesDokumentDokument", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Bearbeitete Zieldatei ähnelt.
        /// </summary>
        public static string ToolTipImagesDokumentDruckdatei {
            get {
                return ResourceManager.GetString("ToolTipImagesDokumentDruckdatei", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Ausgangsdatei ähnelt.
        /// </summary>
        public static string ToolTipImagesDokumentPDF {
            get {
                return ResourceManager.GetString("ToolTipImagesDokumentPDF", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Rohentwurf ähnelt.
        /// </summary>
        public static string ToolTipImagesDokumentRohentwurf {
            get {
                return ResourceManager.GetString("ToolTipImagesDokumentRohentwurf", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die E-Mail Signatur anhängen ähnelt.
        /// </summary>
        public static string ToolTipImagesSendenMitEMail {
            get {
                return ResourceManager.GetString("ToolTipImagesSendenMitEMail", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Löschvormerkung ähnelt.
        /// </summary>
        public static string ToolTipImagesTrash {
            get {
                return ResourceManager.GetString("ToolTipImagesTrash", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Audiodatei ähnelt.
        /// </summary>
        public static string ToolTipImagesWave {
            get {
                return ResourceManager.GetString("ToolTipImagesWave", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die Fotodatei ähnelt.
        /// </summary>
        public static string ToolTipPhoto {
            get {
                return ResourceManager.GetString("ToolTipPhoto", resourceCulture);
            }
        }
        
        /// <summary>
        ///     Sucht nach einer lokalisierten Zeichenfolge, die ersetzt durch ähnelt.
        /// </summary>
        public static string ToolTipReplaceAt {
            get {
                return ResourceManager.GetString("ToolTipReplaceAt", resourceCulture);
            }
        }
    }
}
