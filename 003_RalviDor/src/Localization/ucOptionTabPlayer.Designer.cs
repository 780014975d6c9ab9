namespace RalviDor.Localization {
    /// <summary>
    ///   Eine stark typisierte Ressourcenklasse zum Suchen von lokalisierten Zeichenfolgen usw.
    /// </summary>
    // Diese Klasse wurde von der StronglyTypedResourceBuilder automatisch generiert
    // -Klasse über ein Tool wie ResGen oder Visual Studio automatisch generiert.
    // Um Änderungen hinzuzufügen oder zu entfernen, bearbeiten Sie die .ResX-Datei und führen Sie ResGen
    // mit der /str-Option erneut aus, oder Sie erstellen Ihr VS-Projekt neu.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class ucOptionTabPlayer {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ucOptionTabPlayer() {
        }
        
        /// <summary>
        ///   Gibt die zwischengespeicherte ResourceManager-Instanz zurück, die von dieser Klasse verwendet wird.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("RalviDor.Localization.ucOptionTabPlayer", typeof(ucOptionTabPlayer).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Überschreibt die CurrentUICulture-Eigenschaft des aktuellen Threads für alle
        ///   Ressourcenzuordnungen mithilfe dieser stark typisierten Ressourcenklasse.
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
        ///   Sucht eine lokalisierte Zeichenfolge, die Test ähnelt.
        /// </summary>
        public static string ButtonTestDevice {
            get {
                return ResourceManager.GetString("ButtonTestDevice", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Standard-Sound-Capture- und Render-Geräte verwenden ähnelt.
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
        ///   Sucht eine lokalisierte Zeichenfolge, die {0} ist nicht geöffnet.\nDie Anwendung wird mit{1} ähnelt.
        /// </summary>
        public static string ErrRenderDeviceMessage_1Param {
            get {
                return ResourceManager.GetString("ErrRenderDeviceMessage_1Param", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Fehler RenderDevice ähnelt.
        /// </summary>
        public static string ErrRenderDeviceTitle {
            get {
                return ResourceManager.GetString("ErrRenderDeviceTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die COM-Port ähnelt.
        /// </summary>
        public static string FSComPort {
            get {
                return ResourceManager.GetString("FSComPort", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die DN-COM ähnelt.
        /// </summary>
        public static string FSDeviceDNCom {
            get {
                return ResourceManager.GetString("FSDeviceDNCom", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die COM-Anschluss ähnelt.
        /// </summary>
        public static string FSDeviceDNComWaterproof {
            get {
                return ResourceManager.GetString("FSDeviceDNComWaterproof", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die DN USB ähnelt.
        /// </summary>
        public static string FSDeviceDNUSB {
            get {
                return ResourceManager.GetString("FSDeviceDNUSB", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die DN-USB (Citrix) ähnelt.
        /// </summary>
        public static string FSDeviceDNUSBCitrix {
            get {
                return ResourceManager.GetString("FSDeviceDNUSBCitrix", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die USB-Anschluss ähnelt.
        /// </summary>
        public static string FSDeviceDNUSBWaterproof {
            get {
                return ResourceManager.GetString("FSDeviceDNUSBWaterproof", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Grundig SDrive FS536 Adapter ähnelt.
        /// </summary>
        public static string FSDeviceGrundFS536Adapter {
            get {
                return ResourceManager.GetString("FSDeviceGrundFS536Adapter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Grundig Report Line (RM 820 US) ähnelt.
        /// </summary>
        public static string FSDeviceGrundFS536Soundbox820US {
            get {
                return ResourceManager.GetString("FSDeviceGrundFS536Soundbox820US", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Grundig Report Line (RM 830 US) ähnelt.
        /// </summary>
        public static string FSDeviceGrundFS536Soundbox830US {
            get {
                return ResourceManager.GetString("FSDeviceGrundFS536Soundbox830US", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Grundig SDrive FS538 USB ähnelt.
        /// </summary>
        public static string FSDeviceGrundFS538USB {
            get {
                return ResourceManager.GetString("FSDeviceGrundFS538USB", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Grundig Report Line (RM 540 US) ähnelt.
        /// </summary>
        public static string FSDeviceGrundFS540USB {
            get {
                return ResourceManager.GetString("FSDeviceGrundFS540USB", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Infinity USB ähnelt.
        /// </summary>
        public static string FSDeviceInfinityUSB {
            get {
                return ResourceManager.GetString("FSDeviceInfinityUSB", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Kein Gerät ähnelt.
        /// </summary>
        public static string FSDeviceNoDevice {
            get {
                return ResourceManager.GetString("FSDeviceNoDevice", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Olympus RS-2300, RS-2500 Seriell ähnelt.
        /// </summary>
        public static string FSDeviceOlympusRS23_25Com {
            get {
                return ResourceManager.GetString("FSDeviceOlympusRS23_25Com", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Olympus RS-2300, RS-2500 USB ähnelt.
        /// </summary>
        public static string FSDeviceOlympusRS23_25USB {
            get {
                return ResourceManager.GetString("FSDeviceOlympusRS23_25USB", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Olympus RS-2400, RS-2600 Seriell ähnelt.
        /// </summary>
        public static string FSDeviceOlympusRS24_26Com {
            get {
                return ResourceManager.GetString("FSDeviceOlympusRS24_26Com", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Olympus RS-2400, RS-2600 USB ähnelt.
        /// </summary>
        public static string FSDeviceOlympusRS24_26USB {
            get {
                return ResourceManager.GetString("FSDeviceOlympusRS24_26USB", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Olympus RS-2800 Seriell ähnelt.
        /// </summary>
        public static string FSDeviceOlympusRS28Com {
            get {
                return ResourceManager.GetString("FSDeviceOlympusRS28Com", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Olympus RS-2800 USB ähnelt.
        /// </summary>
        public static string FSDeviceOlympusRS28USB {
            get {
                return ResourceManager.GetString("FSDeviceOlympusRS28USB", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Olympus RS-3100 USB ähnelt.
        /// </summary>
        public static string FSDeviceOlympusRS31USB {
            get {
                return ResourceManager.GetString("FSDeviceOlympusRS31USB", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Zentevik SpeechMike V USB-Adapter (IWT-1900P/1901P, US) ähnelt.
        /// </summary>
        public static string FSDeviceZentevik210Adapter6220USB {
            get {
                return ResourceManager.GetString("FSDeviceZentevik210Adapter6220USB", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Zentevik SR210 USB Adapter (IWT-1900P/1901P, US) -Citrix ähnelt.
        /// </summary>
        public static string FSDeviceZentevik210Adapter6220USBCitrix {
            get {
                return ResourceManager.GetString("FSDeviceZentevik210Adapter6220USBCitrix", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Zentevik SR 210 Gameport ähnelt.
        /// </summary>
        public static string FSDeviceZentevik210Gameport {
            get {
                return ResourceManager.GetString("FSDeviceZentevik210Gameport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die SD-Karte ähnelt.
        ///..
        /// </summary>
        public static string FSDeviceZentevik210HamaUSB {
            get {
                return ResourceManager.GetString("FSDeviceZentevik210HamaUSB", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Zentevik SpeechMike V Serieller Adapter (LFH-1100/1110) ähnelt.
        /// </summary>
        public static string FSDeviceZentevik210SeriellAdapterCom {
            get {
                return ResourceManager.GetString("FSDeviceZentevik210SeriellAdapterCom", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Zentevik SpeechMike II USB Adapter (IWT-1900P/1901P, US) ähnelt.
        /// </summary>
        public static string FSDeviceZentevik2210Adapter6220USB {
            get {
                return ResourceManager.GetString("FSDeviceZentevik2210Adapter6220USB", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Zentevik SpeechMike II USB (SMP 2300) ähnelt.
        /// </summary>
        public static string FSDeviceZentevik2310USB {
            get {
                return ResourceManager.GetString("FSDeviceZentevik2310USB", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Zentevik SpeechMike II Premium USB (SMP 2330) ähnelt.
        /// </summary>
        public static string FSDeviceZentevik2330USB {
            get {
                return ResourceManager.GetString("FSDeviceZentevik2330USB", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Zentevik LFH 6212 USB ähnelt.
        /// </summary>
        public static string FSDeviceZentevik6212USB {
            get {
                return ResourceManager.GetString("FSDeviceZentevik6212USB", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Zentevik SpeechMike III USB (ACC 2310) ähnelt.
        /// </summary>
        public static string FSDeviceZentevikACC2310USB {
            get {
                return ResourceManager.GetString("FSDeviceZentevikACC2310USB", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Zentevik SpeechMike III Pro USB (ACC 2320) ähnelt.
        /// </summary>
        public static string FSDeviceZentevikACC2320USB {
            get {
                return ResourceManager.GetString("FSDeviceZentevikACC2320USB", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Zentevik SpeechMike III Pro (ACC 2330) ähnelt.
        /// </summary>
        public static string FSDeviceZentevikACC2330USB {
            get {
                return ResourceManager.GetString("FSDeviceZentevikACC2330USB", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Autom. Wiedergabezeit ähnelt.
        /// </summary>
        public static string RowAutoPlayTime {
            get {
                return ResourceManager.GetString("RowAutoPlayTime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Dynamisches Spooling ähnelt.
        /// </summary>
        public static string RowDynamicSpooling {
            get {
                return ResourceManager.GetString("RowDynamicSpooling", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Titelleistenanzeige erweitern ähnelt.
        /// </summary>
        public static string RowExpandTitlebar {
            get {
                return ResourceManager.GetString("RowExpandTitlebar", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Fußschalter ähnelt.
        /// </summary>
        public static string RowFootswitchDevice {
            get {
                return ResourceManager.GetString("RowFootswitchDevice", resourceCulture);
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
        ///   Sucht eine lokalisierte Zeichenfolge, die Fußschalter ähnelt.
        /// </summary>
        public static string RowHeaderFootswitch {
            get {
                return ResourceManager.GetString("RowHeaderFootswitch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Wiedergabeeinstellungen ähnelt.
        /// </summary>
        public static string RowHeaderPlayerControl {
            get {
                return ResourceManager.GetString("RowHeaderPlayerControl", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Wiedergabe nach Laden ähnelt.
        /// </summary>
        public static string RowPlayafterLoad {
            get {
                return ResourceManager.GetString("RowPlayafterLoad", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Renderausgang ähnelt.
        /// </summary>
        public static string RowRenderDevice {
            get {
                return ResourceManager.GetString("RowRenderDevice", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Nach Anhalten zurückspulen ähnelt.
        /// </summary>
        public static string RowRewindAfterStopp {
            get {
                return ResourceManager.GetString("RowRewindAfterStopp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Sclip-Datei schreiben / löschen ähnelt.
        /// </summary>
        public static string RowSclipWriter {
            get {
                return ResourceManager.GetString("RowSclipWriter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Spoolton ähnelt.
        /// </summary>
        public static string RowSpoolSound {
            get {
                return ResourceManager.GetString("RowSpoolSound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Anzahl Sekunden zurückspulen nach Stopp ähnelt.
        /// </summary>
        public static string RowTipQuickBack {
            get {
                return ResourceManager.GetString("RowTipQuickBack", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Zoom ähnelt.
        /// </summary>
        public static string TitleBarExpandViewPercent {
            get {
                return ResourceManager.GetString("TitleBarExpandViewPercent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Restzeit ähnelt.
        /// </summary>
        public static string TitleBarExpandViewPlayTimetoGo {
            get {
                return ResourceManager.GetString("TitleBarExpandViewPlayTimetoGo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Aktuelle Position ähnelt.
        /// </summary>
        public static string TitleBarExpandViewPosition {
            get {
                return ResourceManager.GetString("TitleBarExpandViewPosition", resourceCulture);
            }
        }
    }
}
