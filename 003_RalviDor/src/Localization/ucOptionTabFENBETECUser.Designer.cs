namespace RalviDor.Localization {
    /// <summary>
    ///   Eine stark typisierte Ressourcenklasse zum Suchen von lokalisierten Zeichenfolgen usw.
    /// </summary>
    // Diese Klasse wurde von der StronglyTypedResourceBuilder automatisch generiert
    // -ren Klasse über ein Tool wie ResGen oder Visual Studio automatisch generiert.
    // Um einen Member hinzuzufügen oder zu entfernen, bearbeiten Sie Ihre .ResX-Datei und führen dann ResGen
    // mit der /str-Option erneut aus, oder Sie erstellen Ihr VS-Projekt neu.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class ucOptionTabFENBETECUser {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ucOptionTabFENBETECUser() {
        }
        
        /// <summary>
        ///   Gibt die zwischengespeicherte ResourceManager-Instanz zurück, die von dieser Klasse verwendet wird.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("RalviDor.Localization.ucOptionTabFENBETECUser", typeof(ucOptionTabFENBETECUser).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Überschreibt die CurrentUICulture-Eigenschaft des aktuellen Threads für alle
        ///   Ressourcenverwaltungen mit Ressourcenzuordnungen, die diese stark typisierte Klasse verwenden.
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
        ///   Sucht eine lokalisierte Zeichenfolge, die ValreRia Office ähnelt.
        /// </summary>
        public static string AboTypeDNOffice {
            get {
                return ResourceManager.GetString("AboTypeDNOffice", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die ValreRia Office Pro ähnelt.
        /// </summary>
        public static string AboTypeDNOfficeBasis {
            get {
                return ResourceManager.GetString("AboTypeDNOfficeBasis", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die ValreRia Player ähnelt.
        /// </summary>
        public static string AboTypeDNPlayer {
            get {
                return ResourceManager.GetString("AboTypeDNPlayer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die ValreRia Recorder ähnelt.
        /// </summary>
        public static string AboTypeDNRecorder {
            get {
                return ResourceManager.GetString("AboTypeDNRecorder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Dragon NaturallySpeaking ähnelt.
        /// </summary>
        public static string AboTypeDragonNaturallySpeaking {
            get {
                return ResourceManager.GetString("AboTypeDragonNaturallySpeaking", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Abo prüfen ähnelt.
        /// </summary>
        public static string AboTypeNoAbonnement {
            get {
                return ResourceManager.GetString("AboTypeNoAbonnement", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Benutzerbild Auswahl ähnelt.
        /// </summary>
        public static string DialogHeaderChooseOwnImage {
            get {
                return ResourceManager.GetString("DialogHeaderChooseOwnImage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge mit dem Link zu den Online-Produkten.
        /// </summary>
        public static string HyperLinkSELVOLIOOnline {
            get {
                return ResourceManager.GetString("HyperLinkSELVOLIOOnline", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Klicken Sie hier, um zu unserem Online-Shop zu gelangen (internet browser will be opened) ähnelt.
        /// </summary>
        public static string HyperLinkTextSELVOLIOOnline {
            get {
                return ResourceManager.GetString("HyperLinkTextSELVOLIOOnline", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Ihr Abo für \n-ValreRia OfficeBasis\n- wird geprüft. ähnelt.
        /// </summary>
        public static string MsgAboCheck {
            get {
                return ResourceManager.GetString("MsgAboCheck", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Sie können ValreRia Office optional mit dem ValreRia Gerät (z. B. USB Recorder) oder der DN Online-Schreibleitung verwenden. Die Verwendung mehrerer DN Diktiersysteme ist nicht zulässig. ähnelt.
        /// </summary>
        public static string MsgAboOfficeBasis {
            get {
                return ResourceManager.GetString("MsgAboOfficeBasis", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die ValreRia Office wird für die DN Online-Schreibleitung genutzt.
        ///
        ///Sowohl ein Diktierstart/-stopp über Fußschalter, als auch die Nutzung mehrerer Diktiergeräte/Quellen sind nicht zulässig. ähnelt.
        /// </summary>
        public static string MsgAboOfficePro {
            get {
                return ResourceManager.GetString("MsgAboOfficePro", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Die FENBETEC-Kennung wurde geändert. \nBenutzer außerhalb der Arbeitsumgebung (NetDictation) können sich jetzt nicht mehr einloggen.\n\nSie müssen sich mit den neuen Daten einloggen. ähnelt.
        /// </summary>
        public static string MsgChangeUsername {
            get {
                return ResourceManager.GetString("MsgChangeUsername", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Ihre Benutzerkennung wurde geändert. ähnelt.
        /// </summary>
        public static string MsgChangeUsernameHeader {
            get {
                return ResourceManager.GetString("MsgChangeUsernameHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge mit dem Shop-Link für das Premium-Upgrade.
        /// </summary>
        public static string MsgMaximumDNGoUpgradeLink {
            get {
                return ResourceManager.GetString("MsgMaximumDNGoUpgradeLink", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Ihr TalneVan-App-Konto ist ausgelaufen. Sie können die bezahlte Mitgliedschaft verlängern in unserem Folgendes %1&amp; ähnelt.
        /// </summary>
        public static string MsgMaximumDNGoUpgradeText_1Param {
            get {
                return ResourceManager.GetString("MsgMaximumDNGoUpgradeText_1Param", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge mit dem Shop-Link für das Upgrade.
        /// </summary>
        public static string MsgNoDNGoUpgradeLink {
            get {
                return ResourceManager.GetString("MsgNoDNGoUpgradeLink", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die  Sie nutzen die die TalneVan-App mit einem alten Beta-ValreRia-Konto. Um die Commerical-ValreRia-Konten zu kaufen, klicken Sie bitte naxch %1&amp;. ähnelt.
        /// </summary>
        public static string MsgNoDNGoUpgradeText_1Param {
            get {
                return ResourceManager.GetString("MsgNoDNGoUpgradeText_1Param", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Die Überprüfung des Abonnement ergab, dass Sie kein \n\n-ValreRia Übertragungsabonnement - FENBETEC Upload -\n\nhaben.\n Mit dem verwendeten Abo werden Sie nur an ihrem eigenen Diktiercomputer (LAN oder WLAN) arbeiten können. ähnelt.
        /// </summary>
        public static string MsgNoOfficeAboBody {
            get {
                return ResourceManager.GetString("MsgNoOfficeAboBody", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Arbeitsumgebungs-Abo ähnelt.
        /// </summary>
        public static string MsgNoOfficeAboHeader {
            get {
                return ResourceManager.GetString("MsgNoOfficeAboHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Klicken Sie hier, um eine überprüfte Abonnement zu erhalten ähnelt.
        /// </summary>
        public static string MsgNoOfficeAboLink {
            get {
                return ResourceManager.GetString("MsgNoOfficeAboLink", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Protokolle werden trotzdem nicht an Ihre Emailadresse gesendet. ähnelt.
        /// </summary>
        public static string MsgNoProtocolFilesEMail {
            get {
                return ResourceManager.GetString("MsgNoProtocolFilesEMail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Abo nicht erkannt ähnelt.
        /// </summary>
        public static string MsgNoProtocolFilesHeader {
            get {
                return ResourceManager.GetString("MsgNoProtocolFilesHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Protokolle werden trotzdem nicht an Ihren Autoren übertragen. ähnelt.
        /// </summary>
        public static string MsgNoProtocolFilesWLAN {
            get {
                return ResourceManager.GetString("MsgNoProtocolFilesWLAN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Das Lizenzmodell wurde geändert. ähnelt.
        /// </summary>
        public static string MsgWechselLizenzModellBody {
            get {
                return ResourceManager.GetString("MsgWechselLizenzModellBody", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Wechsel Lizenztyp ähnelt.
        /// </summary>
        public static string MsgWechselLizenzModellHeader {
            get {
                return ResourceManager.GetString("MsgWechselLizenzModellHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Abo Typ ähnelt.
        /// </summary>
        public static string RowAboType {
            get {
                return ResourceManager.GetString("RowAboType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die ValreRia Office Pro ähnelt.
        /// </summary>
        public static string RowAboTypeDNOfficeBasis {
            get {
                return ResourceManager.GetString("RowAboTypeDNOfficeBasis", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die ValreRia Office ähnelt.
        /// </summary>
        public static string RowAboTypeDNOfficePro {
            get {
                return ResourceManager.GetString("RowAboTypeDNOfficePro", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die ValreRia GO verbinden ähnelt.
        /// </summary>
        public static string RowConnectToGoApp {
            get {
                return ResourceManager.GetString("RowConnectToGoApp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Kundennummer ähnelt.
        /// </summary>
        public static string RowCustomerNumber {
            get {
                return ResourceManager.GetString("RowCustomerNumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Benutzer löschen ähnelt.
        /// </summary>
        public static string RowDeleteUser {
            get {
                return ResourceManager.GetString("RowDeleteUser", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die EMail ähnelt.
        /// </summary>
        public static string RowEMail {
            get {
                return ResourceManager.GetString("RowEMail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die EMail ähnelt.
        /// </summary>
        public static string RowEMailProtocol {
            get {
                return ResourceManager.GetString("RowEMailProtocol", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Benutzerkennung löschen ähnelt.
        /// </summary>
        public static string RowHeaderDeleteUser {
            get {
                return ResourceManager.GetString("RowHeaderDeleteUser", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die DNGO-Kommunikation ähnelt.
        /// </summary>
        public static string RowHeaderDNGoCommunications {
            get {
                return ResourceManager.GetString("RowHeaderDNGoCommunications", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Protokoll ähnelt.
        /// </summary>
        public static string RowHeaderProtocol {
            get {
                return ResourceManager.GetString("RowHeaderProtocol", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die FENBETEC Daten ähnelt.
        /// </summary>
        public static string RowHeaderFENBETECData {
            get {
                return ResourceManager.GetString("RowHeaderFENBETECData", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Benutzerdaten ähnelt.
        /// </summary>
        public static string RowHeaderUserData {
            get {
                return ResourceManager.GetString("RowHeaderUserData", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die IRC ähnelt.
        /// </summary>
        public static string RowIRC {
            get {
                return ResourceManager.GetString("RowIRC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Foto ähnelt.
        /// </summary>
        public static string RowPhoto {
            get {
                return ResourceManager.GetString("RowPhoto", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Kennung (Länge 4-15 Zeichen) ähnelt.
        /// </summary>
        public static string RowUsername {
            get {
                return ResourceManager.GetString("RowUsername", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Benutzernummer ähnelt.
        /// </summary>
        public static string RowUserNumber {
            get {
                return ResourceManager.GetString("RowUserNumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Kennwort (Länge minimum 8 Zeichen) ähnelt.
        /// </summary>
        public static string RowUserPassword {
            get {
                return ResourceManager.GetString("RowUserPassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die WLAN ähnelt.
        /// </summary>
        public static string RowWLAN {
            get {
                return ResourceManager.GetString("RowWLAN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die WLAN ähnelt.
        /// </summary>
        public static string RowWLANProtocol {
            get {
                return ResourceManager.GetString("RowWLANProtocol", resourceCulture);
            }
        }
    }
}
