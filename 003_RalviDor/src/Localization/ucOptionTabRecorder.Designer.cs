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
    public class ucOptionTabRecorder {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ucOptionTabRecorder() {
        }
        
        /// <summary>
        ///   Gibt die zwischengespeicherte ResourceManager-Instanz zurück, die von dieser Klasse verwendet wird.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("RalviDor.Localization.ucOptionTabRecorder", typeof(ucOptionTabRecorder).Assembly);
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
        ///   Sucht eine lokalisierte Zeichenfolge, die Backup-Protokoll ähnelt.
        /// </summary>
        public static string ButtonBackupProtocol {
            get {
                return ResourceManager.GetString("ButtonBackupProtocol", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Zielpfad für Backups ähnelt.
        /// </summary>
        public static string ButtonChooseBackupPath {
            get {
                return ResourceManager.GetString("ButtonChooseBackupPath", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Gerät testen ähnelt.
        /// </summary>
        public static string ButtonTestDevice {
            get {
                return ResourceManager.GetString("ButtonTestDevice", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Aktuelle Standard-Einstellung ähnelt.
        /// </summary>
        public static string CheckStandardCaptureRenderDevice {
            get {
                return ResourceManager.GetString("CheckStandardCaptureRenderDevice", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Aus ähnelt.
        /// </summary>
        public static string ComboBoxStateOff {
            get {
                return ResourceManager.GetString("ComboBoxStateOff", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Das für Aufnahme-Verzögerung ausgewählte Audiomedium (%1&amp;) wird nicht von Ihrem PC unterstützt. Bitte wählen Sie ein anderes Medium aus! ähnelt.
        /// </summary>
        public static string ErrCaptureDeviceMessage_1Param {
            get {
                return ResourceManager.GetString("ErrCaptureDeviceMessage_1Param", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Aufnahme-Gerät ähnelt.
        /// </summary>
        public static string ErrCaptureDeviceTitle {
            get {
                return ResourceManager.GetString("ErrCaptureDeviceTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Wählen Sie ein Backup-Verzeichnis ähnelt.
        /// </summary>
        public static string GetBackupFolderHeader {
            get {
                return ResourceManager.GetString("GetBackupFolderHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Wenn Sie DSS Free im V-Modus betreiben wollen,
        ///
        ///müssen Sie den VModus vorerst auf alter Oberflächen-Schicht betrieben. ähnelt.
        /// </summary>
        public static string MsgAcitvateVModeOldTreeBody {
            get {
                return ResourceManager.GetString("MsgAcitvateVModeOldTreeBody", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die DSS-Free V-Modus ähnelt.
        /// </summary>
        public static string MsgAcitvateVModeOldTreeHeader {
            get {
                return ResourceManager.GetString("MsgAcitvateVModeOldTreeHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Die Mobilversion unterstützt keine externen Aufnahme-Geräte ähnelt.
        /// </summary>
        public static string MsgMobileCaptureDevice {
            get {
                return ResourceManager.GetString("MsgMobileCaptureDevice", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Programm-Modus ähnelt.
        /// </summary>
        public static string MsgMobileHeader {
            get {
                return ResourceManager.GetString("MsgMobileHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Die Mobilversion unterstützt keine externen Abspiel-Geräte ähnelt.
        /// </summary>
        public static string MsgMobileRenderDevice {
            get {
                return ResourceManager.GetString("MsgMobileRenderDevice", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die COM ähnelt.
        /// </summary>
        public static string RDComPort {
            get {
                return ResourceManager.GetString("RDComPort", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Dictaphone DN-Com ähnelt.
        /// </summary>
        public static string RDDeviceDNCom {
            get {
                return ResourceManager.GetString("RDDeviceDNCom", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Dictaphone DN-Com Waterproof ähnelt.
        /// </summary>
        public static string RDDeviceDNComWaterproof {
            get {
                return ResourceManager.GetString("RDDeviceDNComWaterproof", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Kein Device ähnelt.
        /// </summary>
        public static string RDDeviceNoDevice {
            get {
                return ResourceManager.GetString("RDDeviceNoDevice", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Grundig Digta 7FX (3.5mm Klinke-Adapter) ähnelt.
        /// </summary>
        public static string RecDeviceGrundig756FXAdapter {
            get {
                return ResourceManager.GetString("RecDeviceGrundig756FXAdapter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Grundig Digta 4.15 FX ähnelt.
        /// </summary>
        public static string RecDeviceGrundigDigta415 {
            get {
                return ResourceManager.GetString("RecDeviceGrundigDigta415", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Grundig DIGTA 7 FX ähnelt.
        /// </summary>
        public static string RecDeviceGrundigDigta7 {
            get {
                return ResourceManager.GetString("RecDeviceGrundigDigta7", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Grundig Digta 7 Rec Play Push ähnelt.
        /// </summary>
        public static string RecDeviceGrundigDigta7Push {
            get {
                return ResourceManager.GetString("RecDeviceGrundigDigta7Push", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Grundig Digta 7 UC 16 ähnelt.
        /// </summary>
        public static string RecDeviceGrundigDigta7US {
            get {
                return ResourceManager.GetString("RecDeviceGrundigDigta7US", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Grundig Digta Cordex ähnelt.
        /// </summary>
        public static string RecDeviceGrundigDigtaCordEx {
            get {
                return ResourceManager.GetString("RecDeviceGrundigDigtaCordEx", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Grundig Digta ProMic 840 ähnelt.
        /// </summary>
        public static string RecDeviceGrundigDigtaProMic840 {
            get {
                return ResourceManager.GetString("RecDeviceGrundigDigtaProMic840", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Grundig Digta ProMic 840 USBC ähnelt.
        /// </summary>
        public static string RecDeviceGrundigDigtaProMic840USBC {
            get {
                return ResourceManager.GetString("RecDeviceGrundigDigtaProMic840USBC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Grundig Digta SonicMic 2i ähnelt.
        /// </summary>
        public static string RecDeviceGrundigDigtaSonicMic2i {
            get {
                return ResourceManager.GetString("RecDeviceGrundigDigtaSonicMic2i", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Grundig Digta SonicMic II ähnelt.
        /// </summary>
        public static string RecDeviceGrundigDigtaSonicMicII {
            get {
                return ResourceManager.GetString("RecDeviceGrundigDigtaSonicMicII", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Grundig Digta SonicMic III ähnelt.
        /// </summary>
        public static string RecDeviceGrundigDigtaSonicMicIII {
            get {
                return ResourceManager.GetString("RecDeviceGrundigDigtaSonicMicIII", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Nuance PowerMic 3 ähnelt.
        /// </summary>
        public static string RecDeviceNuancePowerMic3 {
            get {
                return ResourceManager.GetString("RecDeviceNuancePowerMic3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Olympus DR 1000/DR 1200/DR 1100 ähnelt.
        /// </summary>
        public static string RecDeviceOlympusDR1000 {
            get {
                return ResourceManager.GetString("RecDeviceOlympusDR1000", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Olympus DR 1000/DR 1200/DR 1100 ähnelt.
        /// </summary>
        public static string RecDeviceOlympusDR1200 {
            get {
                return ResourceManager.GetString("RecDeviceOlympusDR1200", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Olympus DR 2000 ähnelt.
        /// </summary>
        public static string RecDeviceOlympusDR2000 {
            get {
                return ResourceManager.GetString("RecDeviceOlympusDR2000", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Olympus DR 2100 ähnelt.
        /// </summary>
        public static string RecDeviceOlympusDR2100 {
            get {
                return ResourceManager.GetString("RecDeviceOlympusDR2100", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Olympus DR 2200 ähnelt.
        /// </summary>
        public static string RecDeviceOlympusDR2200 {
            get {
                return ResourceManager.GetString("RecDeviceOlympusDR2200", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Olympus DR 2300 ähnelt.
        /// </summary>
        public static string RecDeviceOlympusDR2300 {
            get {
                return ResourceManager.GetString("RecDeviceOlympusDR2300", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Olympus DS 2400 ähnelt.
        /// </summary>
        public static string RecDeviceOlympusDS2400 {
            get {
                return ResourceManager.GetString("RecDeviceOlympusDS2400", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die DS 330 ähnelt.
        /// </summary>
        public static string RecDeviceOlympusDS330 {
            get {
                return ResourceManager.GetString("RecDeviceOlympusDS330", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Olympus DS 3300 ähnelt.
        /// </summary>
        public static string RecDeviceOlympusDS3300 {
            get {
                return ResourceManager.GetString("RecDeviceOlympusDS3300", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Olympus DS 3400 ähnelt.
        /// </summary>
        public static string RecDeviceOlympusDS3400 {
            get {
                return ResourceManager.GetString("RecDeviceOlympusDS3400", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Olympus DS 3500 ähnelt.
        /// </summary>
        public static string RecDeviceOlympusDS3500 {
            get {
                return ResourceManager.GetString("RecDeviceOlympusDS3500", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die DS 4000 ähnelt.
        /// </summary>
        public static string RecDeviceOlympusDS4000 {
            get {
                return ResourceManager.GetString("RecDeviceOlympusDS4000", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die DS 5000 ähnelt.
        /// </summary>
        public static string RecDeviceOlympusDS5000 {
            get {
                return ResourceManager.GetString("RecDeviceOlympusDS5000", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Olympus DS 5500 ähnelt.
        /// </summary>
        public static string RecDeviceOlympusDS5500 {
            get {
                return ResourceManager.GetString("RecDeviceOlympusDS5500", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Olympus DS 7000 ähnelt.
        /// </summary>
        public static string RecDeviceOlympusDS7000 {
            get {
                return ResourceManager.GetString("RecDeviceOlympusDS7000", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Olympus DS 9000 ähnelt.
        /// </summary>
        public static string RecDeviceOlympusDS9000 {
            get {
                return ResourceManager.GetString("RecDeviceOlympusDS9000", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Olympus DS 9500 ähnelt.
        /// </summary>
        public static string RecDeviceOlympusDS9500 {
            get {
                return ResourceManager.GetString("RecDeviceOlympusDS9500", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Olympus RM 4010P ähnelt.
        /// </summary>
        public static string RecDeviceOlympusRM4010P {
            get {
                return ResourceManager.GetString("RecDeviceOlympusRM4010P", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Olympus RM 4015P ähnelt.
        /// </summary>
        public static string RecDeviceOlympusRM4015P {
            get {
                return ResourceManager.GetString("RecDeviceOlympusRM4015P", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Olympus RM 4110S ähnelt.
        /// </summary>
        public static string RecDeviceOlympusRM4110S {
            get {
                return ResourceManager.GetString("RecDeviceOlympusRM4110S", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Zentevik DPM 6000 (MachOne) ähnelt.
        /// </summary>
        public static string RecDeviceZentevikDPM6000 {
            get {
                return ResourceManager.GetString("RecDeviceZentevikDPM6000", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Zentevik DPM 7000/7100 ähnelt.
        /// </summary>
        public static string RecDeviceZentevikDPM7000 {
            get {
                return ResourceManager.GetString("RecDeviceZentevikDPM7000", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Zentevik DPM 7200 (MERLIN – Workbench) ähnelt.
        /// </summary>
        public static string RecDeviceZentevikDPM7200 {
            get {
                return ResourceManager.GetString("RecDeviceZentevikDPM7200", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Zentevik DPM 8000/8100 (Falcon) ähnelt.
        /// </summary>
        public static string RecDeviceZentevikDPM8000 {
            get {
                return ResourceManager.GetString("RecDeviceZentevikDPM8000", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Zentevik DPM 8200/8300 (Eagle) ähnelt.
        /// </summary>
        public static string RecDeviceZentevikDPM8200_8300 {
            get {
                return ResourceManager.GetString("RecDeviceZentevikDPM8200_8300", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Zentevik DPM 9400i ähnelt.
        /// </summary>
        public static string RecDeviceZentevikDPM9400i {
            get {
                return ResourceManager.GetString("RecDeviceZentevikDPM9400i", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Zentevik DPM 9450 (Osprey NG) ähnelt.
        /// </summary>
        public static string RecDeviceZentevikDPM9450 {
            get {
                return ResourceManager.GetString("RecDeviceZentevikDPM9450", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Zentevik DPM 9450/9452 (Speech Processing Unit) ähnelt.
        /// </summary>
        public static string RecDeviceZentevikDPM9450_52 {
            get {
                return ResourceManager.GetString("RecDeviceZentevikDPM9450_52", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Zentevik DPM 9500 (Vultura) ähnelt.
        /// </summary>
        public static string RecDeviceZentevikDPM9500 {
            get {
                return ResourceManager.GetString("RecDeviceZentevikDPM9500", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Zentevik DPM 9520 (Steller) ähnelt.
        /// </summary>
        public static string RecDeviceZentevikDPM9520 {
            get {
                return ResourceManager.GetString("RecDeviceZentevikDPM9520", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Zentevik DPM 9600 (Panther) ähnelt.
        /// </summary>
        public static string RecDeviceZentevikDPM9600 {
            get {
                return ResourceManager.GetString("RecDeviceZentevikDPM9600", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Zentevik DPM 9620(Pelican) ähnelt.
        /// </summary>
        public static string RecDeviceZentevikDPM9620 {
            get {
                return ResourceManager.GetString("RecDeviceZentevikDPM9620", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Zentevik SpeechMike 3000 Air ähnelt.
        /// </summary>
        public static string RecDeviceZentevikSpeechMike3000Air {
            get {
                return ResourceManager.GetString("RecDeviceZentevikSpeechMike3000Air", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Zentevik SpeechMike 3010 Air ähnelt.
        /// </summary>
        public static string RecDeviceZentevikSpeechMike3010Air {
            get {
                return ResourceManager.GetString("RecDeviceZentevikSpeechMike3010Air", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Zentevik SpeechMike 3020 Air ähnelt.
        /// </summary>
        public static string RecDeviceZentevikSpeechMike3020Air {
            get {
                return ResourceManager.GetString("RecDeviceZentevikSpeechMike3020Air", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Zentevik SpeechMike 3200 ähnelt.
        /// </summary>
        public static string RecDeviceZentevikSpeechMike3200 {
            get {
                return ResourceManager.GetString("RecDeviceZentevikSpeechMike3200", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Zentevik SpeechMike 3210 ähnelt.
        /// </summary>
        public static string RecDeviceZentevikSpeechMike3210 {
            get {
                return ResourceManager.GetString("RecDeviceZentevikSpeechMike3210", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Zentevik SpeechMike 3220 ähnelt.
        /// </summary>
        public static string RecDeviceZentevikSpeechMike3220 {
            get {
                return ResourceManager.GetString("RecDeviceZentevikSpeechMike3220", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Zentevik SpeechMike 3300 (Barcode) ähnelt.
        /// </summary>
        public static string RecDeviceZentevikSpeechMike3300Barcode {
            get {
                return ResourceManager.GetString("RecDeviceZentevikSpeechMike3300Barcode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Zentevik SpeechMike 3310 (Barcode) ähnelt.
        /// </summary>
        public static string RecDeviceZentevikSpeechMike3310Barcode {
            get {
                return ResourceManager.GetString("RecDeviceZentevikSpeechMike3310Barcode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Zentevik SpeechMike 3500 ähnelt.
        /// </summary>
        public static string RecDeviceZentevikSpeechmike3500 {
            get {
                return ResourceManager.GetString("RecDeviceZentevikSpeechmike3500", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Zentevik SpeechMike 3510 ähnelt.
        /// </summary>
        public static string RecDeviceZentevikSpeechmike3510 {
            get {
                return ResourceManager.GetString("RecDeviceZentevikSpeechmike3510", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Zentevik SpeechMike 3520 ähnelt.
        /// </summary>
        public static string RecDeviceZentevikSpeechmike3520 {
            get {
                return ResourceManager.GetString("RecDeviceZentevikSpeechmike3520", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Zentevik SpeechMike 3610 ähnelt.
        /// </summary>
        public static string RecDeviceZentevikSpeechmike3610 {
            get {
                return ResourceManager.GetString("RecDeviceZentevikSpeechmike3610", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Zentevik SpeechMike 3700 ähnelt.
        /// </summary>
        public static string RecDeviceZentevikSpeechmike3700 {
            get {
                return ResourceManager.GetString("RecDeviceZentevikSpeechmike3700", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Zentevik SpeechMike 3710 ähnelt.
        /// </summary>
        public static string RecDeviceZentevikSpeechmike3710 {
            get {
                return ResourceManager.GetString("RecDeviceZentevikSpeechmike3710", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Zentevik SpeechMike 3800 (Barcode) ähnelt.
        /// </summary>
        public static string RecDeviceZentevikSpeechmike3800 {
            get {
                return ResourceManager.GetString("RecDeviceZentevikSpeechmike3800", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Zentevik SpeechMike 3810 (Barcode) ähnelt.
        /// </summary>
        public static string RecDeviceZentevikSpeechmike3810 {
            get {
                return ResourceManager.GetString("RecDeviceZentevikSpeechmike3810", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Zentevik SpeechMike V 5260/6264 Classic - Citrix ähnelt.
        /// </summary>
        public static string RecDeviceZentevikSpeechmike5260_6264ClassicCitrix {
            get {
                return ResourceManager.GetString("RecDeviceZentevikSpeechmike5260_6264ClassicCitrix", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Zentevik SpeechMike V 5260 Classic  ähnelt.
        /// </summary>
        public static string RecDeviceZentevikSpeechmike5260Classic {
            get {
                return ResourceManager.GetString("RecDeviceZentevikSpeechmike5260Classic", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Zentevik SpeechMike V 5262/5272 Classic ähnelt.
        /// </summary>
        public static string RecDeviceZentevikSpeechmike5262_5272Classic {
            get {
                return ResourceManager.GetString("RecDeviceZentevikSpeechmike5262_5272Classic", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Zentevik SpeechMike V 5270 Classic+  ähnelt.
        /// </summary>
        public static string RecDeviceZentevikSpeechmike5270ClassicPlus {
            get {
                return ResourceManager.GetString("RecDeviceZentevikSpeechmike5270ClassicPlus", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Zentevik SpeechMike V 5274 Pro ähnelt.
        /// </summary>
        public static string RecDeviceZentevikSpeechmike5274Pro {
            get {
                return ResourceManager.GetString("RecDeviceZentevikSpeechmike5274Pro", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Zentevik SpeechMike V 5276 Pro plus ähnelt.
        /// </summary>
        public static string RecDeviceZentevikSpeechmike5276ProPlus {
            get {
                return ResourceManager.GetString("RecDeviceZentevikSpeechmike5276ProPlus", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Zentevik SpeechMike V 5282 Classic+  ähnelt.
        /// </summary>
        public static string RecDeviceZentevikSpeechmike5282ClassicPlus {
            get {
                return ResourceManager.GetString("RecDeviceZentevikSpeechmike5282ClassicPlus", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Zentevik SpeechMike V 6174 COM ähnelt.
        /// </summary>
        public static string RecDeviceZentevikSpeechmike6174COM {
            get {
                return ResourceManager.GetString("RecDeviceZentevikSpeechmike6174COM", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Zentevik SpeechMike V 6264 Classic ähnelt.
        /// </summary>
        public static string RecDeviceZentevikSpeechmike6264Classic {
            get {
                return ResourceManager.GetString("RecDeviceZentevikSpeechmike6264Classic", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Zentevik SpeechMike V 6274 ähnelt.
        /// </summary>
        public static string RecDeviceZentevikSpeechmike6274 {
            get {
                return ResourceManager.GetString("RecDeviceZentevikSpeechmike6274", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Zentevik SpeechMike V 6274 Citrix ähnelt.
        /// </summary>
        public static string RecDeviceZentevikSpeechmike6274_Citrix {
            get {
                return ResourceManager.GetString("RecDeviceZentevikSpeechmike6274_Citrix", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Zentevik SpeechMike Premium Air 4000 (wireless) ähnelt.
        /// </summary>
        public static string RecDeviceZentevikSpeechMikePremiumAir4000 {
            get {
                return ResourceManager.GetString("RecDeviceZentevikSpeechMikePremiumAir4000", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Zentevik SpeechMike Premium Air 4010 (wireless) ähnelt.
        /// </summary>
        public static string RecDeviceZentevikSpeechMikePremiumAir4010 {
            get {
                return ResourceManager.GetString("RecDeviceZentevikSpeechMikePremiumAir4010", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Zentevik Speech One ähnelt.
        /// </summary>
        public static string RecDeviceZentevikSpeechOne {
            get {
                return ResourceManager.GetString("RecDeviceZentevikSpeechOne", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Plantronics CS60/USB ähnelt.
        /// </summary>
        public static string RecDevicePlantronicsCS60USB {
            get {
                return ResourceManager.GetString("RecDevicePlantronicsCS60USB", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die CD-Format ähnelt.
        /// </summary>
        public static string RecordFormatCD {
            get {
                return ResourceManager.GetString("RecordFormatCD", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die hohe Qualität ähnelt.
        /// </summary>
        public static string RecordFormatHigh {
            get {
                return ResourceManager.GetString("RecordFormatHigh", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Optimal ähnelt.
        /// </summary>
        public static string RecordFormatOptimal {
            get {
                return ResourceManager.GetString("RecordFormatOptimal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Standard ähnelt.
        /// </summary>
        public static string RecordFormatStandard {
            get {
                return ResourceManager.GetString("RecordFormatStandard", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Stereo hohe Qualität ähnelt.
        /// </summary>
        public static string RecordFormatStereoHigh {
            get {
                return ResourceManager.GetString("RecordFormatStereoHigh", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Zeitverzögerung für autom. Wiedergabe in ähnelt.
        /// </summary>
        public static string RowAutoPlayTime {
            get {
                return ResourceManager.GetString("RowAutoPlayTime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Aufnahme-Gerät ähnelt.
        /// </summary>
        public static string RowCaptureDevice {
            get {
                return ResourceManager.GetString("RowCaptureDevice", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Dynamisches Spoolen ähnelt.
        /// </summary>
        public static string RowDynamicSpooling {
            get {
                return ResourceManager.GetString("RowDynamicSpooling", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Fußschalter-Device ähnelt.
        /// </summary>
        public static string RowFootswitchDevice {
            get {
                return ResourceManager.GetString("RowFootswitchDevice", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Fußschalter für Aufnahme verwenden ähnelt.
        /// </summary>
        public static string RowFootswitchforRecording {
            get {
                return ResourceManager.GetString("RowFootswitchforRecording", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Audio ähnelt.
        /// </summary>
        public static string RowHeaderAudio {
            get {
                return ResourceManager.GetString("RowHeaderAudio", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Backup-Einstellungen ähnelt.
        /// </summary>
        public static string RowHeaderBackupSettings {
            get {
                return ResourceManager.GetString("RowHeaderBackupSettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Recordgerät ähnelt.
        /// </summary>
        public static string RowHeaderRecordDevice {
            get {
                return ResourceManager.GetString("RowHeaderRecordDevice", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Recorder-Steuerung ähnelt.
        /// </summary>
        public static string RowHeaderRecorderControl {
            get {
                return ResourceManager.GetString("RowHeaderRecorderControl", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Synchronisierung With NetDictation nicht modifizierter Dateien innerhalb xstart der TalneVan App ähnelt.
        /// </summary>
        public static string RowLocalToNetSynchronize {
            get {
                return ResourceManager.GetString("RowLocalToNetSynchronize", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Max. Backups ähnelt.
        /// </summary>
        public static string RowMaxBackups {
            get {
                return ResourceManager.GetString("RowMaxBackups", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Sofort uploaden ähnelt.
        /// </summary>
        public static string RowNewOrModfiedFileSave {
            get {
                return ResourceManager.GetString("RowNewOrModfiedFileSave", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Quickback ähnelt.
        /// </summary>
        public static string RowQuickback {
            get {
                return ResourceManager.GetString("RowQuickback", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Aufnahme-Beep ähnelt.
        /// </summary>
        public static string RowRecordBeep {
            get {
                return ResourceManager.GetString("RowRecordBeep", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Aufnahme-Format ähnelt.
        /// </summary>
        public static string RowRecordFormat {
            get {
                return ResourceManager.GetString("RowRecordFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Wiedergabe-Gerät ähnelt.
        /// </summary>
        public static string RowRenderDevice {
            get {
                return ResourceManager.GetString("RowRenderDevice", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Nur in SysTray anzeigen ähnelt.
        /// </summary>
        public static string RowShowOnlyinSystray {
            get {
                return ResourceManager.GetString("RowShowOnlyinSystray", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Smartphone Design ähnelt.
        /// </summary>
        public static string RowSmartPhoneDesign {
            get {
                return ResourceManager.GetString("RowSmartPhoneDesign", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Sound beim dynamischen Speichern ähnelt.
        /// </summary>
        public static string RowSpoolingSound {
            get {
                return ResourceManager.GetString("RowSpoolingSound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Stereo Conference Modus ähnelt.
        /// </summary>
        public static string RowStereoConferenceMode {
            get {
                return ResourceManager.GetString("RowStereoConferenceMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Quickback ähnelt.
        /// </summary>
        public static string RowTipQuickBack {
            get {
                return ResourceManager.GetString("RowTipQuickBack", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die V-Modus ähnelt.
        /// </summary>
        public static string RowVModus {
            get {
                return ResourceManager.GetString("RowVModus", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Voice Activation ähnelt.
        /// </summary>
        public static string RowVoiceActivation {
            get {
                return ResourceManager.GetString("RowVoiceActivation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die sehr leise ähnelt.
        /// </summary>
        public static string VoiceActivationHigh {
            get {
                return ResourceManager.GetString("VoiceActivationHigh", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die lauter ähnelt.
        /// </summary>
        public static string VoiceActivationLow {
            get {
                return ResourceManager.GetString("VoiceActivationLow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Mittel ähnelt.
        /// </summary>
        public static string VoiceActivationMiddle {
            get {
                return ResourceManager.GetString("VoiceActivationMiddle", resourceCulture);
            }
        }
    }
}
