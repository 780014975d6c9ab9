namespace DictaRouterInterface.garreRen
{
    using System.Xml.Serialization;


    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.4084.0")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.licensing-online.example")]
    public class SelvoLioLizenzierungObj
    {

        private string lizenznummerField;

        private string nameLizenznehmerField;

        private string anzahlAPBisherField;

        private string anzahlAPField;

        private string anzahlAktenField;

        private string anzahlNotariatField;

        private string datumLizenzField;

        private string chiffreLizenzField;

        private string chiffreModulField;

        private string datumEinwilligungVerwaltungField;

        private string freischaltcodeErweiterungField;

        private string einmalKennungField;

        private string iPEintragungField;

        private string iPAbrufField;

        private string datumEintragungField;

        private string datumAbrufField;

        private string artLizenzierungField;

        private int fehlerCodeField;

        private string fehlerMeldungField;
        public string Lizenznummer
        {
            get
            {
                return lizenznummerField;
            }
            set
            {
                lizenznummerField = value;
            }
        }

        public string NameLizenznehmer
        {
            get
            {
                return nameLizenznehmerField;
            }
            set
            {
                nameLizenznehmerField = value;
            }
        }

        public string AnzahlAPBisher
        {
            get
            {
                return anzahlAPBisherField;
            }
            set
            {
                anzahlAPBisherField = value;
            }
        }

        public string AnzahlAP
        {
            get
            {
                return anzahlAPField;
            }
            set
            {
                anzahlAPField = value;
            }
        }

        public string AnzahlAkten
        {
            get
            {
                return anzahlAktenField;
            }
            set
            {
                anzahlAktenField = value;
            }
        }

        public string AnzahlNotariat
        {
            get
            {
                return anzahlNotariatField;
            }
            set
            {
                anzahlNotariatField = value;
            }
        }

        public string DatumLizenz
        {
            get
            {
                return datumLizenzField;
            }
            set
            {
                datumLizenzField = value;
            }
        }

        public string ChiffreLizenz
        {
            get
            {
                return chiffreLizenzField;
            }
            set
            {
                chiffreLizenzField = value;
            }
        }

        public string ChiffreModul
        {
            get
            {
                return chiffreModulField;
            }
            set
            {
                chiffreModulField = value;
            }
        }

        public string DatumEinwilligungVerwaltung
        {
            get
            {
                return datumEinwilligungVerwaltungField;
            }
            set
            {
                datumEinwilligungVerwaltungField = value;
            }
        }

        public string FreischaltcodeErweiterung
        {
            get
            {
                return freischaltcodeErweiterungField;
            }
            set
            {
                freischaltcodeErweiterungField = value;
            }
        }

        public string EinmalKennung
        {
            get
            {
                return einmalKennungField;
            }
            set
            {
                einmalKennungField = value;
            }
        }

        public string IPEintragung
        {
            get
            {
                return iPEintragungField;
            }
            set
            {
                iPEintragungField = value;
            }
        }

        public string IPAbruf
        {
            get
            {
                return iPAbrufField;
            }
            set
            {
                iPAbrufField = value;
            }
        }

        public string DatumEintragung
        {
            get
            {
                return datumEintragungField;
            }
            set
            {
                datumEintragungField = value;
            }
        }

        public string DatumAbruf
        {
            get
            {
                return datumAbrufField;
            }
            set
            {
                datumAbrufField = value;
            }
        }

        public string ArtLizenzierung
        {
            get
            {
                return artLizenzierungField;
            }
            set
            {
                artLizenzierungField = value;
            }
        }

        public int FehlerCode
        {
            get
            {
                return fehlerCodeField;
            }
            set
            {
                fehlerCodeField = value;
            }
        }

        public string FehlerMeldung
        {
            get
            {
                return fehlerMeldungField;
            }
            set
            {
                fehlerMeldungField = value;
            }
        }
    }

}
