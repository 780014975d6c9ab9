#pragma warning disable 1591

namespace RalviDor.raeWebService {
    using System;
    using System.Web.Services;
    using System.Diagnostics;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using System.ComponentModel;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="abo_funcsSoap", Namespace="http://www.aboservice.example")]
    public class abo_funcs : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback DatenpoolRegistrierungOperationCompleted;
        
        private System.Threading.SendOrPostCallback DeSync_SchluesselOperationCompleted;
        
        private System.Threading.SendOrPostCallback DeSync_NachrichtOperationCompleted;
        
        private System.Threading.SendOrPostCallback ProduktAktivierungOperationCompleted;
        
        private System.Threading.SendOrPostCallback IstTestKdNrOperationCompleted;
        
        private System.Threading.SendOrPostCallback NeueKundennummerOperationCompleted;
        
        private System.Threading.SendOrPostCallback seitenberechtigungOperationCompleted;
        
        private System.Threading.SendOrPostCallback PasswortVergessenOperationCompleted;
        
        private System.Threading.SendOrPostCallback LeseKommentarDatenOperationCompleted;
        
        private System.Threading.SendOrPostCallback LeseWebakteInfosOperationCompleted;
        
        private System.Threading.SendOrPostCallback InterneEmailLoginOperationCompleted;
        
        private System.Threading.SendOrPostCallback KundenInfoOperationCompleted;
        
        private System.Threading.SendOrPostCallback DASDAPPListeOperationCompleted;
        
        private System.Threading.SendOrPostCallback DASDAPPOperationCompleted;
        
        private System.Threading.SendOrPostCallback DASDVIEWABOOperationCompleted;
        
        private System.Threading.SendOrPostCallback SetzeWeitereAboEinstellungOperationCompleted;
        
        private System.Threading.SendOrPostCallback LeseProduktInfosAltOperationCompleted;
        
        private System.Threading.SendOrPostCallback LeseProduktInfosOperationCompleted;
        
        private System.Threading.SendOrPostCallback AbonnementEntfernenOperationCompleted;
        
        private System.Threading.SendOrPostCallback ProduktAbonnierenUndAktivierenAnderenNutzerOperationCompleted;
        
        private System.Threading.SendOrPostCallback ProduktAbonnierenUndAktivierenAnderenNutzerMultiLizOperationCompleted;
        
        private System.Threading.SendOrPostCallback AnzahlAbosOperationCompleted;
        
        private System.Threading.SendOrPostCallback AnzahlAktivierungenOperationCompleted;
        
        private System.Threading.SendOrPostCallback EMailKontoAOperationCompleted;
        
        private System.Threading.SendOrPostCallback EMailKontoOperationCompleted;
        
        private System.Threading.SendOrPostCallback gueltiger_benutzernameOperationCompleted;
        
        private System.Threading.SendOrPostCallback PasswortAendernOperationCompleted;
        
        private System.Threading.SendOrPostCallback ProduktAbonnierenUndAktivierenErweitertOperationCompleted;
        
        private System.Threading.SendOrPostCallback ProduktAbonnierenUndAktivierenOperationCompleted;
        
        private System.Threading.SendOrPostCallback ProduktAbonnierenUndAktivierenMultiLizOperationCompleted;
        
        private System.Threading.SendOrPostCallback JurionRegistrierungOperationCompleted;
        
        private System.Threading.SendOrPostCallback LeseNutzerInfosOperationCompleted;
        
        private System.Threading.SendOrPostCallback LeseNutzerInfosMitKdNrOperationCompleted;
        
        private System.Threading.SendOrPostCallback LeseNutzerInfosMitKdNrErweitert2OperationCompleted;
        
        private System.Threading.SendOrPostCallback LeseNutzerInfosMitKdNrErweitertOperationCompleted;
        
        private System.Threading.SendOrPostCallback AboStatusKundeOperationCompleted;
        
        private System.Threading.SendOrPostCallback AlleNutzerInfosOperationCompleted;
        
        private System.Threading.SendOrPostCallback AlleNutzerInfosOhneBilddatenOperationCompleted;
        
        private System.Threading.SendOrPostCallback AlleNutzerInfosErweitert2OperationCompleted;
        
        private System.Threading.SendOrPostCallback AlleNutzerInfosErweitertOperationCompleted;
        
        private System.Threading.SendOrPostCallback IstDeSyncAktivErweitertOperationCompleted;
        
        private System.Threading.SendOrPostCallback IstDeSyncAktivOperationCompleted;
        
        private System.Threading.SendOrPostCallback IstProduktAktivErweitertOperationCompleted;
        
        private System.Threading.SendOrPostCallback IstProduktAktivOperationCompleted;
        
        private System.Threading.SendOrPostCallback IstProduktAbonniertMultiLizOperationCompleted;
        
        private System.Threading.SendOrPostCallback IstProduktAbonniertOperationCompleted;
        
        private System.Threading.SendOrPostCallback SetzeKommRechtOperationCompleted;
        
        private System.Threading.SendOrPostCallback SetzeKommKdNrnOperationCompleted;
        
        private System.Threading.SendOrPostCallback LeseKommInfosOperationCompleted;
        
        private System.Threading.SendOrPostCallback checkDG2WSAVersionInfosOperationCompleted;
        
        private System.Threading.SendOrPostCallback DeSyncAOperationCompleted;
        
        private System.Threading.SendOrPostCallback DeSyncOperationCompleted;
        
        private System.Threading.SendOrPostCallback setDG2WSAVersionInfosOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetTokenOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetUserinfoByTokenOperationCompleted;
        
        private System.Threading.SendOrPostCallback UserExistsOperationCompleted;
        
        private System.Threading.SendOrPostCallback tblAbonnementsOperationCompleted;
        
        private System.Threading.SendOrPostCallback BenutzernameSpeichernOperationCompleted;
        
        private System.Threading.SendOrPostCallback BenutzernameOperationCompleted;
        
        private System.Threading.SendOrPostCallback BenutzernameInKanzleiVorhandenOperationCompleted;
        
        private System.Threading.SendOrPostCallback IstPasswortGueltigOperationCompleted;
        
        private System.Threading.SendOrPostCallback IstBenutzernameGueltigOperationCompleted;
        
        private System.Threading.SendOrPostCallback ohne_ungueltige_zeichenOperationCompleted;
        
        private System.Threading.SendOrPostCallback jurion_zugangsdatenOperationCompleted;
        
        private System.Threading.SendOrPostCallback LeseBenutzerdatenAusEmaiOderNutzernummerTestOperationCompleted;
        
        private System.Threading.SendOrPostCallback GeraetLoeschenOperationCompleted;
        
        private System.Threading.SendOrPostCallback GeraetUeberschreibenOperationCompleted;
        
        private System.Threading.SendOrPostCallback DatenpoolLoeschenAOperationCompleted;
        
        private System.Threading.SendOrPostCallback DatenpoolLoeschenOperationCompleted;
        
        private System.Threading.SendOrPostCallback DatenpoolRegistrierungAOperationCompleted;
        
        private bool useDefaultCredentialsSetExplicitly;
        
        public abo_funcs() {
            this.Url = global::RalviDor.Properties.Settings.Default.RalviDor_raeWebService_abo_funcs;
            if ((this.IsLocalFileSystemWebService(this.Url) == true)) {
                this.UseDefaultCredentials = true;
                this.useDefaultCredentialsSetExplicitly = false;
            }
            else {
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        public new string Url {
            get {
                return base.Url;
            }
            set {
                if ((((this.IsLocalFileSystemWebService(base.Url) == true) 
                            && (this.useDefaultCredentialsSetExplicitly == false)) 
                            && (this.IsLocalFileSystemWebService(value) == false))) {
                    base.UseDefaultCredentials = false;
                }
                base.Url = value;
            }
        }
        
        public new bool UseDefaultCredentials {
            get {
                return base.UseDefaultCredentials;
            }
            set {
                base.UseDefaultCredentials = value;
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        public event DatenpoolRegistrierungCompletedEventHandler DatenpoolRegistrierungCompleted;
        
        public event DeSync_SchluesselCompletedEventHandler DeSync_SchluesselCompleted;
        
        public event DeSync_NachrichtCompletedEventHandler DeSync_NachrichtCompleted;
        
        public event ProduktAktivierungCompletedEventHandler ProduktAktivierungCompleted;
        
        public event IstTestKdNrCompletedEventHandler IstTestKdNrCompleted;
        
        public event NeueKundennummerCompletedEventHandler NeueKundennummerCompleted;
        
        public event seitenberechtigungCompletedEventHandler seitenberechtigungCompleted;
        
        public event PasswortVergessenCompletedEventHandler PasswortVergessenCompleted;
        
        public event LeseKommentarDatenCompletedEventHandler LeseKommentarDatenCompleted;
        
        public event LeseWebakteInfosCompletedEventHandler LeseWebakteInfosCompleted;
        
        public event InterneEmailLoginCompletedEventHandler InterneEmailLoginCompleted;
        
        public event KundenInfoCompletedEventHandler KundenInfoCompleted;
        
        public event DASDAPPListeCompletedEventHandler DASDAPPListeCompleted;
        
        public event DASDAPPCompletedEventHandler DASDAPPCompleted;
        
        public event DASDVIEWABOCompletedEventHandler DASDVIEWABOCompleted;
        
        public event SetzeWeitereAboEinstellungCompletedEventHandler SetzeWeitereAboEinstellungCompleted;
        
        public event LeseProduktInfosAltCompletedEventHandler LeseProduktInfosAltCompleted;
        
        public event LeseProduktInfosCompletedEventHandler LeseProduktInfosCompleted;
        
        public event AbonnementEntfernenCompletedEventHandler AbonnementEntfernenCompleted;
        
        public event ProduktAbonnierenUndAktivierenAnderenNutzerCompletedEventHandler ProduktAbonnierenUndAktivierenAnderenNutzerCompleted;
        
        public event ProduktAbonnierenUndAktivierenAnderenNutzerMultiLizCompletedEventHandler ProduktAbonnierenUndAktivierenAnderenNutzerMultiLizCompleted;
        
        public event AnzahlAbosCompletedEventHandler AnzahlAbosCompleted;
        
        public event AnzahlAktivierungenCompletedEventHandler AnzahlAktivierungenCompleted;
        
        public event EMailKontoACompletedEventHandler EMailKontoACompleted;
        
        public event EMailKontoCompletedEventHandler EMailKontoCompleted;
        
        public event gueltiger_benutzernameCompletedEventHandler gueltiger_benutzernameCompleted;
        
        public event PasswortAendernCompletedEventHandler PasswortAendernCompleted;
        
        public event ProduktAbonnierenUndAktivierenErweitertCompletedEventHandler ProduktAbonnierenUndAktivierenErweitertCompleted;
        
        public event ProduktAbonnierenUndAktivierenCompletedEventHandler ProduktAbonnierenUndAktivierenCompleted;
        
        public event ProduktAbonnierenUndAktivierenMultiLizCompletedEventHandler ProduktAbonnierenUndAktivierenMultiLizCompleted;
        
        public event JurionRegistrierungCompletedEventHandler JurionRegistrierungCompleted;
        
        public event LeseNutzerInfosCompletedEventHandler LeseNutzerInfosCompleted;
        
        public event LeseNutzerInfosMitKdNrCompletedEventHandler LeseNutzerInfosMitKdNrCompleted;
        
        public event LeseNutzerInfosMitKdNrErweitert2CompletedEventHandler LeseNutzerInfosMitKdNrErweitert2Completed;
        
        public event LeseNutzerInfosMitKdNrErweitertCompletedEventHandler LeseNutzerInfosMitKdNrErweitertCompleted;
        
        public event AboStatusKundeCompletedEventHandler AboStatusKundeCompleted;
        
        public event AlleNutzerInfosCompletedEventHandler AlleNutzerInfosCompleted;
        
        public event AlleNutzerInfosOhneBilddatenCompletedEventHandler AlleNutzerInfosOhneBilddatenCompleted;
        
        public event AlleNutzerInfosErweitert2CompletedEventHandler AlleNutzerInfosErweitert2Completed;
        
        public event AlleNutzerInfosErweitertCompletedEventHandler AlleNutzerInfosErweitertCompleted;
        
        public event IstDeSyncAktivErweitertCompletedEventHandler IstDeSyncAktivErweitertCompleted;
        
        public event IstDeSyncAktivCompletedEventHandler IstDeSyncAktivCompleted;
        
        public event IstProduktAktivErweitertCompletedEventHandler IstProduktAktivErweitertCompleted;
        
        public event IstProduktAktivCompletedEventHandler IstProduktAktivCompleted;
        
        public event IstProduktAbonniertMultiLizCompletedEventHandler IstProduktAbonniertMultiLizCompleted;
        
        public event IstProduktAbonniertCompletedEventHandler IstProduktAbonniertCompleted;
        
        public event SetzeKommRechtCompletedEventHandler SetzeKommRechtCompleted;
        
        public event SetzeKommKdNrnCompletedEventHandler SetzeKommKdNrnCompleted;
        
        public event LeseKommInfosCompletedEventHandler LeseKommInfosCompleted;
        
        public event checkDG2WSAVersionInfosCompletedEventHandler checkDG2WSAVersionInfosCompleted;
        
        public event DeSyncACompletedEventHandler DeSyncACompleted;
        
        public event DeSyncCompletedEventHandler DeSyncCompleted;
        
        public event setDG2WSAVersionInfosCompletedEventHandler setDG2WSAVersionInfosCompleted;
        
        public event GetTokenCompletedEventHandler GetTokenCompleted;
        
        public event GetUserinfoByTokenCompletedEventHandler GetUserinfoByTokenCompleted;
        
        public event UserExistsCompletedEventHandler UserExistsCompleted;
        
        public event tblAbonnementsCompletedEventHandler tblAbonnementsCompleted;
        
        public event BenutzernameSpeichernCompletedEventHandler BenutzernameSpeichernCompleted;
        
        public event BenutzernameCompletedEventHandler BenutzernameCompleted;
        
        public event BenutzernameInKanzleiVorhandenCompletedEventHandler BenutzernameInKanzleiVorhandenCompleted;
        
        public event IstPasswortGueltigCompletedEventHandler IstPasswortGueltigCompleted;
        
        public event IstBenutzernameGueltigCompletedEventHandler IstBenutzernameGueltigCompleted;
        
        public event ohne_ungueltige_zeichenCompletedEventHandler ohne_ungueltige_zeichenCompleted;
        
        public event jurion_zugangsdatenCompletedEventHandler jurion_zugangsdatenCompleted;
        
        public event LeseBenutzerdatenAusEmaiOderNutzernummerTestCompletedEventHandler LeseBenutzerdatenAusEmaiOderNutzernummerTestCompleted;
        
        public event GeraetLoeschenCompletedEventHandler GeraetLoeschenCompleted;
        
        public event GeraetUeberschreibenCompletedEventHandler GeraetUeberschreibenCompleted;
        
        public event DatenpoolLoeschenACompletedEventHandler DatenpoolLoeschenACompleted;
        
        public event DatenpoolLoeschenCompletedEventHandler DatenpoolLoeschenCompleted;
        
        public event DatenpoolRegistrierungACompletedEventHandler DatenpoolRegistrierungACompleted;
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.aboservice.example/DatenpoolRegistrierung", RequestNamespace="http://www.aboservice.example", ResponseNamespace="http://www.aboservice.example", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string DatenpoolRegistrierung(string kdnr, int mitgliedid, string pw, string DatenpoolName) {
            object[] results = this.Invoke("DatenpoolRegistrierung", new object[] {
                        kdnr,
                        mitgliedid,
                        pw,
                        DatenpoolName});
            return ((string)(results[0]));
        }
        
        public void DatenpoolRegistrierungAsync(string kdnr, int mitgliedid, string pw, string DatenpoolName) {
            this.DatenpoolRegistrierungAsync(kdnr, mitgliedid, pw, DatenpoolName, null);
        }
        
        public void DatenpoolRegistrierungAsync(string kdnr, int mitgliedid, string pw, string DatenpoolName, object userState) {
            if ((this.DatenpoolRegistrierungOperationCompleted == null)) {
                this.DatenpoolRegistrierungOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDatenpoolRegistrierungOperationCompleted);
            }
            this.InvokeAsync("DatenpoolRegistrierung", new object[] {
                        kdnr,
                        mitgliedid,
                        pw,
                        DatenpoolName}, this.DatenpoolRegistrierungOperationCompleted, userState);
        }
        
        private void OnDatenpoolRegistrierungOperationCompleted(object arg) {
            if ((this.DatenpoolRegistrierungCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.DatenpoolRegistrierungCompleted(this, new DatenpoolRegistrierungCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.aboservice.example/DeSync_Schluessel", RequestNamespace="http://www.aboservice.example", ResponseNamespace="http://www.aboservice.example", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string DeSync_Schluessel(int Nutzerkennung, string sPW, string aktion, string schluessel, string geraete_id, string geraete_name, string ip) {
            object[] results = this.Invoke("DeSync_Schluessel", new object[] {
                        Nutzerkennung,
                        sPW,
                        aktion,
                        schluessel,
                        geraete_id,
                        geraete_name,
                        ip});
            return ((string)(results[0]));
        }
        
        public void DeSync_SchluesselAsync(int Nutzerkennung, string sPW, string aktion, string schluessel, string geraete_id, string geraete_name, string ip) {
            this.DeSync_SchluesselAsync(Nutzerkennung, sPW, aktion, schluessel, geraete_id, geraete_name, ip, null);
        }
        
        public void DeSync_SchluesselAsync(int Nutzerkennung, string sPW, string aktion, string schluessel, string geraete_id, string geraete_name, string ip, object userState) {
            if ((this.DeSync_SchluesselOperationCompleted == null)) {
                this.DeSync_SchluesselOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDeSync_SchluesselOperationCompleted);
            }
            this.InvokeAsync("DeSync_Schluessel", new object[] {
                        Nutzerkennung,
                        sPW,
                        aktion,
                        schluessel,
                        geraete_id,
                        geraete_name,
                        ip}, this.DeSync_SchluesselOperationCompleted, userState);
        }
        
        private void OnDeSync_SchluesselOperationCompleted(object arg) {
            if ((this.DeSync_SchluesselCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.DeSync_SchluesselCompleted(this, new DeSync_SchluesselCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.aboservice.example/DeSync_Nachricht", RequestNamespace="http://www.aboservice.example", ResponseNamespace="http://www.aboservice.example", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string DeSync_Nachricht(int Nutzerkennung, string sPW, int NutzerkennungEmpfaenger, string aktion, string Nachricht, string Filter_oder_ID) {
            object[] results = this.Invoke("DeSync_Nachricht", new object[] {
                        Nutzerkennung,
                        sPW,
                        NutzerkennungEmpfaenger,
                        aktion,
                        Nachricht,
                        Filter_oder_ID});
            return ((string)(results[0]));
        }
        
        public void DeSync_NachrichtAsync(int Nutzerkennung, string sPW, int NutzerkennungEmpfaenger, string aktion, string Nachricht, string Filter_oder_ID) {
            this.DeSync_NachrichtAsync(Nutzerkennung, sPW, NutzerkennungEmpfaenger, aktion, Nachricht, Filter_oder_ID, null);
        }
        
        public void DeSync_NachrichtAsync(int Nutzerkennung, string sPW, int NutzerkennungEmpfaenger, string aktion, string Nachricht, string Filter_oder_ID, object userState) {
            if ((this.DeSync_NachrichtOperationCompleted == null)) {
                this.DeSync_NachrichtOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDeSync_NachrichtOperationCompleted);
            }
            this.InvokeAsync("DeSync_Nachricht", new object[] {
                        Nutzerkennung,
                        sPW,
                        NutzerkennungEmpfaenger,
                        aktion,
                        Nachricht,
                        Filter_oder_ID}, this.DeSync_NachrichtOperationCompleted, userState);
        }
        
        private void OnDeSync_NachrichtOperationCompleted(object arg) {
            if ((this.DeSync_NachrichtCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.DeSync_NachrichtCompleted(this, new DeSync_NachrichtCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.aboservice.example/ProduktAktivierung", RequestNamespace="http://www.aboservice.example", ResponseNamespace="http://www.aboservice.example", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string ProduktAktivierung(string sProduktkuerzel, int Nutzerkennung, string sPW, int aktion, string Anwendung) {
            object[] results = this.Invoke("ProduktAktivierung", new object[] {
                        sProduktkuerzel,
                        Nutzerkennung,
                        sPW,
                        aktion,
                        Anwendung});
            return ((string)(results[0]));
        }
        
        public void ProduktAktivierungAsync(string sProduktkuerzel, int Nutzerkennung, string sPW, int aktion, string Anwendung) {
            this.ProduktAktivierungAsync(sProduktkuerzel, Nutzerkennung, sPW, aktion, Anwendung, null);
        }
        
        public void ProduktAktivierungAsync(string sProduktkuerzel, int Nutzerkennung, string sPW, int aktion, string Anwendung, object userState) {
            if ((this.ProduktAktivierungOperationCompleted == null)) {
                this.ProduktAktivierungOperationCompleted = new System.Threading.SendOrPostCallback(this.OnProduktAktivierungOperationCompleted);
            }
            this.InvokeAsync("ProduktAktivierung", new object[] {
                        sProduktkuerzel,
                        Nutzerkennung,
                        sPW,
                        aktion,
                        Anwendung}, this.ProduktAktivierungOperationCompleted, userState);
        }
        
        private void OnProduktAktivierungOperationCompleted(object arg) {
            if ((this.ProduktAktivierungCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ProduktAktivierungCompleted(this, new ProduktAktivierungCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.aboservice.example/IstTestKdNr", RequestNamespace="http://www.aboservice.example", ResponseNamespace="http://www.aboservice.example", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool IstTestKdNr(string kdnr) {
            object[] results = this.Invoke("IstTestKdNr", new object[] {
                        kdnr});
            return ((bool)(results[0]));
        }
        
        public void IstTestKdNrAsync(string kdnr) {
            this.IstTestKdNrAsync(kdnr, null);
        }
        
        public void IstTestKdNrAsync(string kdnr, object userState) {
            if ((this.IstTestKdNrOperationCompleted == null)) {
                this.IstTestKdNrOperationCompleted = new System.Threading.SendOrPostCallback(this.OnIstTestKdNrOperationCompleted);
            }
            this.InvokeAsync("IstTestKdNr", new object[] {
                        kdnr}, this.IstTestKdNrOperationCompleted, userState);
        }
        
        private void OnIstTestKdNrOperationCompleted(object arg) {
            if ((this.IstTestKdNrCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.IstTestKdNrCompleted(this, new IstTestKdNrCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.aboservice.example/NeueKundennummer", RequestNamespace="http://www.aboservice.example", ResponseNamespace="http://www.aboservice.example", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int NeueKundennummer(int Jahrgang, string WebservicePassword) {
            object[] results = this.Invoke("NeueKundennummer", new object[] {
                        Jahrgang,
                        WebservicePassword});
            return ((int)(results[0]));
        }
        
        public void NeueKundennummerAsync(int Jahrgang, string WebservicePassword) {
            this.NeueKundennummerAsync(Jahrgang, WebservicePassword, null);
        }
        
        public void NeueKundennummerAsync(int Jahrgang, string WebservicePassword, object userState) {
            if ((this.NeueKundennummerOperationCompleted == null)) {
                this.NeueKundennummerOperationCompleted = new System.Threading.SendOrPostCallback(this.OnNeueKundennummerOperationCompleted);
            }
            this.InvokeAsync("NeueKundennummer", new object[] {
                        Jahrgang,
                        WebservicePassword}, this.NeueKundennummerOperationCompleted, userState);
        }
        
        private void OnNeueKundennummerOperationCompleted(object arg) {
            if ((this.NeueKundennummerCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.NeueKundennummerCompleted(this, new NeueKundennummerCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.aboservice.example/seitenberechtigung", RequestNamespace="http://www.aboservice.example", ResponseNamespace="http://www.aboservice.example", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool seitenberechtigung(string cid, string kenn, string pfad, ref string ausgabe) {
            object[] results = this.Invoke("seitenberechtigung", new object[] {
                        cid,
                        kenn,
                        pfad,
                        ausgabe});
            ausgabe = ((string)(results[1]));
            return ((bool)(results[0]));
        }
        
        public void seitenberechtigungAsync(string cid, string kenn, string pfad, string ausgabe) {
            this.seitenberechtigungAsync(cid, kenn, pfad, ausgabe, null);
        }
        
        public void seitenberechtigungAsync(string cid, string kenn, string pfad, string ausgabe, object userState) {
            if ((this.seitenberechtigungOperationCompleted == null)) {
                this.seitenberechtigungOperationCompleted = new System.Threading.SendOrPostCallback(this.OnseitenberechtigungOperationCompleted);
            }
            this.InvokeAsync("seitenberechtigung", new object[] {
                        cid,
                        kenn,
                        pfad,
                        ausgabe}, this.seitenberechtigungOperationCompleted, userState);
        }
        
        private void OnseitenberechtigungOperationCompleted(object arg) {
            if ((this.seitenberechtigungCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.seitenberechtigungCompleted(this, new seitenberechtigungCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.aboservice.example/PasswortVergessen", RequestNamespace="http://www.aboservice.example", ResponseNamespace="http://www.aboservice.example", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string PasswortVergessen(string emailAdresse, int benutzerkennung) {
            object[] results = this.Invoke("PasswortVergessen", new object[] {
                        emailAdresse,
                        benutzerkennung});
            return ((string)(results[0]));
        }
        
        public void PasswortVergessenAsync(string emailAdresse, int benutzerkennung) {
            this.PasswortVergessenAsync(emailAdresse, benutzerkennung, null);
        }
        
        public void PasswortVergessenAsync(string emailAdresse, int benutzerkennung, object userState) {
            if ((this.PasswortVergessenOperationCompleted == null)) {
                this.PasswortVergessenOperationCompleted = new System.Threading.SendOrPostCallback(this.OnPasswortVergessenOperationCompleted);
            }
            this.InvokeAsync("PasswortVergessen", new object[] {
                        emailAdresse,
                        benutzerkennung}, this.PasswortVergessenOperationCompleted, userState);
        }
        
        private void OnPasswortVergessenOperationCompleted(object arg) {
            if ((this.PasswortVergessenCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.PasswortVergessenCompleted(this, new PasswortVergessenCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.aboservice.example/LeseKommentarDaten", RequestNamespace="http://www.aboservice.example", ResponseNamespace="http://www.aboservice.example", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string LeseKommentarDaten(string ueberschrift, string beschreibung) {
            object[] results = this.Invoke("LeseKommentarDaten", new object[] {
                        ueberschrift,
                        beschreibung});
            return ((string)(results[0]));
        }
        
        public void LeseKommentarDatenAsync(string ueberschrift, string beschreibung) {
            this.LeseKommentarDatenAsync(ueberschrift, beschreibung, null);
        }
        
        public void LeseKommentarDatenAsync(string ueberschrift, string beschreibung, object userState) {
            if ((this.LeseKommentarDatenOperationCompleted == null)) {
                this.LeseKommentarDatenOperationCompleted = new System.Threading.SendOrPostCallback(this.OnLeseKommentarDatenOperationCompleted);
            }
            this.InvokeAsync("LeseKommentarDaten", new object[] {
                        ueberschrift,
                        beschreibung}, this.LeseKommentarDatenOperationCompleted, userState);
        }
        
        private void OnLeseKommentarDatenOperationCompleted(object arg) {
            if ((this.LeseKommentarDatenCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.LeseKommentarDatenCompleted(this, new LeseKommentarDatenCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.aboservice.example/LeseWebakteInfos", RequestNamespace="http://www.aboservice.example", ResponseNamespace="http://www.aboservice.example", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string LeseWebakteInfos(int nutzerkennung, string pw) {
            object[] results = this.Invoke("LeseWebakteInfos", new object[] {
                        nutzerkennung,
                        pw});
            return ((string)(results[0]));
        }
        
        public void LeseWebakteInfosAsync(int nutzerkennung, string pw) {
            this.LeseWebakteInfosAsync(nutzerkennung, pw, null);
        }
        
        public void LeseWebakteInfosAsync(int nutzerkennung, string pw, object userState) {
            if ((this.LeseWebakteInfosOperationCompleted == null)) {
                this.LeseWebakteInfosOperationCompleted = new System.Threading.SendOrPostCallback(this.OnLeseWebakteInfosOperationCompleted);
            }
            this.InvokeAsync("LeseWebakteInfos", new object[] {
                        nutzerkennung,
                        pw}, this.LeseWebakteInfosOperationCompleted, userState);
        }
        
        private void OnLeseWebakteInfosOperationCompleted(object arg) {
            if ((this.LeseWebakteInfosCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.LeseWebakteInfosCompleted(this, new LeseWebakteInfosCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.aboservice.example/InterneEmailLogin", RequestNamespace="http://www.aboservice.example", ResponseNamespace="http://www.aboservice.example", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string InterneEmailLogin(string webservicePwd, int anzahlAnmeldeVersuche, string kdnr, int nutzerkennung, string appName, string geraeteId, string geraeteName) {
            object[] results = this.Invoke("InterneEmailLogin", new object[] {
                        webservicePwd,
                        anzahlAnmeldeVersuche,
                        kdnr,
                        nutzerkennung,
                        appName,
                        geraeteId,
                        geraeteName});
            return ((string)(results[0]));
        }
        
        public void InterneEmailLoginAsync(string webservicePwd, int anzahlAnmeldeVersuche, string kdnr, int nutzerkennung, string appName, string geraeteId, string geraeteName) {
            this.InterneEmailLoginAsync(webservicePwd, anzahlAnmeldeVersuche, kdnr, nutzerkennung, appName, geraeteId, geraeteName, null);
        }
        
        public void InterneEmailLoginAsync(string webservicePwd, int anzahlAnmeldeVersuche, string kdnr, int nutzerkennung, string appName, string geraeteId, string geraeteName, object userState) {
            if ((this.InterneEmailLoginOperationCompleted == null)) {
                this.InterneEmailLoginOperationCompleted = new System.Threading.SendOrPostCallback(this.OnInterneEmailLoginOperationCompleted);
            }
            this.InvokeAsync("InterneEmailLogin", new object[] {
                        webservicePwd,
                        anzahlAnmeldeVersuche,
                        kdnr,
                        nutzerkennung,
                        appName,
                        geraeteId,
                        geraeteName}, this.InterneEmailLoginOperationCompleted, userState);
        }
        
        private void OnInterneEmailLoginOperationCompleted(object arg) {
            if ((this.InterneEmailLoginCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.InterneEmailLoginCompleted(this, new InterneEmailLoginCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.aboservice.example/KundenInfo", RequestNamespace="http://www.aboservice.example", ResponseNamespace="http://www.aboservice.example", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string KundenInfo(int nutzerkennung, string pw) {
            object[] results = this.Invoke("KundenInfo", new object[] {
                        nutzerkennung,
                        pw});
            return ((string)(results[0]));
        }
        
        public void KundenInfoAsync(int nutzerkennung, string pw) {
            this.KundenInfoAsync(nutzerkennung, pw, null);
        }
        
        public void KundenInfoAsync(int nutzerkennung, string pw, object userState) {
            if ((this.KundenInfoOperationCompleted == null)) {
                this.KundenInfoOperationCompleted = new System.Threading.SendOrPostCallback(this.OnKundenInfoOperationCompleted);
            }
            this.InvokeAsync("KundenInfo", new object[] {
                        nutzerkennung,
                        pw}, this.KundenInfoOperationCompleted, userState);
        }
        
        private void OnKundenInfoOperationCompleted(object arg) {
            if ((this.KundenInfoCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.KundenInfoCompleted(this, new KundenInfoCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.aboservice.example/DASDAPPListe", RequestNamespace="http://www.aboservice.example", ResponseNamespace="http://www.aboservice.example", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string DASDAPPListe(string WebservicePassword, string nutzerkennung, string Typ) {
            object[] results = this.Invoke("DASDAPPListe", new object[] {
                        WebservicePassword,
                        nutzerkennung,
                        Typ});
            return ((string)(results[0]));
        }
        
        public void DASDAPPListeAsync(string WebservicePassword, string nutzerkennung, string Typ) {
            this.DASDAPPListeAsync(WebservicePassword, nutzerkennung, Typ, null);
        }
        
        public void DASDAPPListeAsync(string WebservicePassword, string nutzerkennung, string Typ, object userState) {
            if ((this.DASDAPPListeOperationCompleted == null)) {
                this.DASDAPPListeOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDASDAPPListeOperationCompleted);
            }
            this.InvokeAsync("DASDAPPListe", new object[] {
                        WebservicePassword,
                        nutzerkennung,
                        Typ}, this.DASDAPPListeOperationCompleted, userState);
        }
        
        private void OnDASDAPPListeOperationCompleted(object arg) {
            if ((this.DASDAPPListeCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.DASDAPPListeCompleted(this, new DASDAPPListeCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.aboservice.example/DASDAPP", RequestNamespace="http://www.aboservice.example", ResponseNamespace="http://www.aboservice.example", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string DASDAPP(string WebservicePassword, int nutzerkennung, int Typ) {
            object[] results = this.Invoke("DASDAPP", new object[] {
                        WebservicePassword,
                        nutzerkennung,
                        Typ});
            return ((string)(results[0]));
        }
        
        public void DASDAPPAsync(string WebservicePassword, int nutzerkennung, int Typ) {
            this.DASDAPPAsync(WebservicePassword, nutzerkennung, Typ, null);
        }
        
        public void DASDAPPAsync(string WebservicePassword, int nutzerkennung, int Typ, object userState) {
            if ((this.DASDAPPOperationCompleted == null)) {
                this.DASDAPPOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDASDAPPOperationCompleted);
            }
            this.InvokeAsync("DASDAPP", new object[] {
                        WebservicePassword,
                        nutzerkennung,
                        Typ}, this.DASDAPPOperationCompleted, userState);
        }
        
        private void OnDASDAPPOperationCompleted(object arg) {
            if ((this.DASDAPPCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.DASDAPPCompleted(this, new DASDAPPCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.aboservice.example/DASDVIEWABO", RequestNamespace="http://www.aboservice.example", ResponseNamespace="http://www.aboservice.example", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string DASDVIEWABO(string WebservicePassword, int nutzerkennung, int anzahlOffen) {
            object[] results = this.Invoke("DASDVIEWABO", new object[] {
                        WebservicePassword,
                        nutzerkennung,
                        anzahlOffen});
            return ((string)(results[0]));
        }
        
        public void DASDVIEWABOAsync(string WebservicePassword, int nutzerkennung, int anzahlOffen) {
            this.DASDVIEWABOAsync(WebservicePassword, nutzerkennung, anzahlOffen, null);
        }
        
        public void DASDVIEWABOAsync(string WebservicePassword, int nutzerkennung, int anzahlOffen, object userState) {
            if ((this.DASDVIEWABOOperationCompleted == null)) {
                this.DASDVIEWABOOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDASDVIEWABOOperationCompleted);
            }
            this.InvokeAsync("DASDVIEWABO", new object[] {
                        WebservicePassword,
                        nutzerkennung,
                        anzahlOffen}, this.DASDVIEWABOOperationCompleted, userState);
        }
        
        private void OnDASDVIEWABOOperationCompleted(object arg) {
            if ((this.DASDVIEWABOCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.DASDVIEWABOCompleted(this, new DASDVIEWABOCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.aboservice.example/SetzeWeitereAboEinstellung", RequestNamespace="http://www.aboservice.example", ResponseNamespace="http://www.aboservice.example", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string SetzeWeitereAboEinstellung(int Nutzerkennung, string sPW, string Produkt, string EinstellungName, string EinstellungWert) {
            object[] results = this.Invoke("SetzeWeitereAboEinstellung", new object[] {
                        Nutzerkennung,
                        sPW,
                        Produkt,
                        EinstellungName,
                        EinstellungWert});
            return ((string)(results[0]));
        }
        
        public void SetzeWeitereAboEinstellungAsync(int Nutzerkennung, string sPW, string Produkt, string EinstellungName, string EinstellungWert) {
            this.SetzeWeitereAboEinstellungAsync(Nutzerkennung, sPW, Produkt, EinstellungName, EinstellungWert, null);
        }
        
        public void SetzeWeitereAboEinstellungAsync(int Nutzerkennung, string sPW, string Produkt, string EinstellungName, string EinstellungWert, object userState) {
            if ((this.SetzeWeitereAboEinstellungOperationCompleted == null)) {
                this.SetzeWeitereAboEinstellungOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSetzeWeitereAboEinstellungOperationCompleted);
            }
            this.InvokeAsync("SetzeWeitereAboEinstellung", new object[] {
                        Nutzerkennung,
                        sPW,
                        Produkt,
                        EinstellungName,
                        EinstellungWert}, this.SetzeWeitereAboEinstellungOperationCompleted, userState);
        }
        
        private void OnSetzeWeitereAboEinstellungOperationCompleted(object arg) {
            if ((this.SetzeWeitereAboEinstellungCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SetzeWeitereAboEinstellungCompleted(this, new SetzeWeitereAboEinstellungCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.aboservice.example/LeseProduktInfosAlt", RequestNamespace="http://www.aboservice.example", ResponseNamespace="http://www.aboservice.example", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string LeseProduktInfosAlt(string sProduktKuerzel, int Nutzerkennung, string sPW) {
            object[] results = this.Invoke("LeseProduktInfosAlt", new object[] {
                        sProduktKuerzel,
                        Nutzerkennung,
                        sPW});
            return ((string)(results[0]));
        }
        
        public void LeseProduktInfosAltAsync(string sProduktKuerzel, int Nutzerkennung, string sPW) {
            this.LeseProduktInfosAltAsync(sProduktKuerzel, Nutzerkennung, sPW, null);
        }
        
        public void LeseProduktInfosAltAsync(string sProduktKuerzel, int Nutzerkennung, string sPW, object userState) {
            if ((this.LeseProduktInfosAltOperationCompleted == null)) {
                this.LeseProduktInfosAltOperationCompleted = new System.Threading.SendOrPostCallback(this.OnLeseProduktInfosAltOperationCompleted);
            }
            this.InvokeAsync("LeseProduktInfosAlt", new object[] {
                        sProduktKuerzel,
                        Nutzerkennung,
                        sPW}, this.LeseProduktInfosAltOperationCompleted, userState);
        }
        
        private void OnLeseProduktInfosAltOperationCompleted(object arg) {
            if ((this.LeseProduktInfosAltCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.LeseProduktInfosAltCompleted(this, new LeseProduktInfosAltCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.aboservice.example/LeseProduktInfos", RequestNamespace="http://www.aboservice.example", ResponseNamespace="http://www.aboservice.example", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string LeseProduktInfos(string sProduktKuerzel, int Nutzerkennung, string sPW) {
            object[] results = this.Invoke("LeseProduktInfos", new object[] {
                        sProduktKuerzel,
                        Nutzerkennung,
                        sPW});
            return ((string)(results[0]));
        }
        
        public void LeseProduktInfosAsync(string sProduktKuerzel, int Nutzerkennung, string sPW) {
            this.LeseProduktInfosAsync(sProduktKuerzel, Nutzerkennung, sPW, null);
        }
        
        public void LeseProduktInfosAsync(string sProduktKuerzel, int Nutzerkennung, string sPW, object userState) {
            if ((this.LeseProduktInfosOperationCompleted == null)) {
                this.LeseProduktInfosOperationCompleted = new System.Threading.SendOrPostCallback(this.OnLeseProduktInfosOperationCompleted);
            }
            this.InvokeAsync("LeseProduktInfos", new object[] {
                        sProduktKuerzel,
                        Nutzerkennung,
                        sPW}, this.LeseProduktInfosOperationCompleted, userState);
        }
        
        private void OnLeseProduktInfosOperationCompleted(object arg) {
            if ((this.LeseProduktInfosCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.LeseProduktInfosCompleted(this, new LeseProduktInfosCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.aboservice.example/AbonnementEntfernen", RequestNamespace="http://www.aboservice.example", ResponseNamespace="http://www.aboservice.example", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string AbonnementEntfernen(string sProduktKuerzel, int Nutzerkennung, string sPW, string sScriptKey) {
            object[] results = this.Invoke("AbonnementEntfernen", new object[] {
                        sProduktKuerzel,
                        Nutzerkennung,
                        sPW,
                        sScriptKey});
            return ((string)(results[0]));
        }
        
        public void AbonnementEntfernenAsync(string sProduktKuerzel, int Nutzerkennung, string sPW, string sScriptKey) {
            this.AbonnementEntfernenAsync(sProduktKuerzel, Nutzerkennung, sPW, sScriptKey, null);
        }
        
        public void AbonnementEntfernenAsync(string sProduktKuerzel, int Nutzerkennung, string sPW, string sScriptKey, object userState) {
            if ((this.AbonnementEntfernenOperationCompleted == null)) {
                this.AbonnementEntfernenOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAbonnementEntfernenOperationCompleted);
            }
            this.InvokeAsync("AbonnementEntfernen", new object[] {
                        sProduktKuerzel,
                        Nutzerkennung,
                        sPW,
                        sScriptKey}, this.AbonnementEntfernenOperationCompleted, userState);
        }
        
        private void OnAbonnementEntfernenOperationCompleted(object arg) {
            if ((this.AbonnementEntfernenCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AbonnementEntfernenCompleted(this, new AbonnementEntfernenCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.aboservice.example/ProduktAbonnierenUndAktivierenAnderenNutzer", RequestNamespace="http://www.aboservice.example", ResponseNamespace="http://www.aboservice.example", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string ProduktAbonnierenUndAktivierenAnderenNutzer(string sProduktKuerzel, int Eigene_Nutzerkennung, string sEigenes_PW, int Andere_Nutzerkennung, string sZahlungsweise) {
            object[] results = this.Invoke("ProduktAbonnierenUndAktivierenAnderenNutzer", new object[] {
                        sProduktKuerzel,
                        Eigene_Nutzerkennung,
                        sEigenes_PW,
                        Andere_Nutzerkennung,
                        sZahlungsweise});
            return ((string)(results[0]));
        }
        
        public void ProduktAbonnierenUndAktivierenAnderenNutzerAsync(string sProduktKuerzel, int Eigene_Nutzerkennung, string sEigenes_PW, int Andere_Nutzerkennung, string sZahlungsweise) {
            this.ProduktAbonnierenUndAktivierenAnderenNutzerAsync(sProduktKuerzel, Eigene_Nutzerkennung, sEigenes_PW, Andere_Nutzerkennung, sZahlungsweise, null);
        }
        
        public void ProduktAbonnierenUndAktivierenAnderenNutzerAsync(string sProduktKuerzel, int Eigene_Nutzerkennung, string sEigenes_PW, int Andere_Nutzerkennung, string sZahlungsweise, object userState) {
            if ((this.ProduktAbonnierenUndAktivierenAnderenNutzerOperationCompleted == null)) {
                this.ProduktAbonnierenUndAktivierenAnderenNutzerOperationCompleted = new System.Threading.SendOrPostCallback(this.OnProduktAbonnierenUndAktivierenAnderenNutzerOperationCompleted);
            }
            this.InvokeAsync("ProduktAbonnierenUndAktivierenAnderenNutzer", new object[] {
                        sProduktKuerzel,
                        Eigene_Nutzerkennung,
                        sEigenes_PW,
                        Andere_Nutzerkennung,
                        sZahlungsweise}, this.ProduktAbonnierenUndAktivierenAnderenNutzerOperationCompleted, userState);
        }
        
        private void OnProduktAbonnierenUndAktivierenAnderenNutzerOperationCompleted(object arg) {
            if ((this.ProduktAbonnierenUndAktivierenAnderenNutzerCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ProduktAbonnierenUndAktivierenAnderenNutzerCompleted(this, new ProduktAbonnierenUndAktivierenAnderenNutzerCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.aboservice.example/ProduktAbonnierenUndAktivierenAnderenNutzerMultiLiz", RequestNamespace="http://www.aboservice.example", ResponseNamespace="http://www.aboservice.example", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string ProduktAbonnierenUndAktivierenAnderenNutzerMultiLiz(string sProduktKuerzel, int Eigene_Nutzerkennung, string sEigenes_PW, int Andere_Nutzerkennung, string sZahlungsweise, int iAnzahlLizenzen) {
            object[] results = this.Invoke("ProduktAbonnierenUndAktivierenAnderenNutzerMultiLiz", new object[] {
                        sProduktKuerzel,
                        Eigene_Nutzerkennung,
                        sEigenes_PW,
                        Andere_Nutzerkennung,
                        sZahlungsweise,
                        iAnzahlLizenzen});
            return ((string)(results[0]));
        }
        
        public void ProduktAbonnierenUndAktivierenAnderenNutzerMultiLizAsync(string sProduktKuerzel, int Eigene_Nutzerkennung, string sEigenes_PW, int Andere_Nutzerkennung, string sZahlungsweise, int iAnzahlLizenzen) {
            this.ProduktAbonnierenUndAktivierenAnderenNutzerMultiLizAsync(sProduktKuerzel, Eigene_Nutzerkennung, sEigenes_PW, Andere_Nutzerkennung, sZahlungsweise, iAnzahlLizenzen, null);
        }
        
        public void ProduktAbonnierenUndAktivierenAnderenNutzerMultiLizAsync(string sProduktKuerzel, int Eigene_Nutzerkennung, string sEigenes_PW, int Andere_Nutzerkennung, string sZahlungsweise, int iAnzahlLizenzen, object userState) {
            if ((this.ProduktAbonnierenUndAktivierenAnderenNutzerMultiLizOperationCompleted == null)) {
                this.ProduktAbonnierenUndAktivierenAnderenNutzerMultiLizOperationCompleted = new System.Threading.SendOrPostCallback(this.OnProduktAbonnierenUndAktivierenAnderenNutzerMultiLizOperationCompleted);
            }
            this.InvokeAsync("ProduktAbonnierenUndAktivierenAnderenNutzerMultiLiz", new object[] {
                        sProduktKuerzel,
                        Eigene_Nutzerkennung,
                        sEigenes_PW,
                        Andere_Nutzerkennung,
                        sZahlungsweise,
                        iAnzahlLizenzen}, this.ProduktAbonnierenUndAktivierenAnderenNutzerMultiLizOperationCompleted, userState);
        }
        
        private void OnProduktAbonnierenUndAktivierenAnderenNutzerMultiLizOperationCompleted(object arg) {
            if ((this.ProduktAbonnierenUndAktivierenAnderenNutzerMultiLizCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ProduktAbonnierenUndAktivierenAnderenNutzerMultiLizCompleted(this, new ProduktAbonnierenUndAktivierenAnderenNutzerMultiLizCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.aboservice.example/AnzahlAbos", RequestNamespace="http://www.aboservice.example", ResponseNamespace="http://www.aboservice.example", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string AnzahlAbos(string sProduktKuerzel, string sKdNr, int Nutzerkennung, string sPwd, string sAusgabeArt) {
            object[] results = this.Invoke("AnzahlAbos", new object[] {
                        sProduktKuerzel,
                        sKdNr,
                        Nutzerkennung,
                        sPwd,
                        sAusgabeArt});
            return ((string)(results[0]));
        }
        
        public void AnzahlAbosAsync(string sProduktKuerzel, string sKdNr, int Nutzerkennung, string sPwd, string sAusgabeArt) {
            this.AnzahlAbosAsync(sProduktKuerzel, sKdNr, Nutzerkennung, sPwd, sAusgabeArt, null);
        }
        
        public void AnzahlAbosAsync(string sProduktKuerzel, string sKdNr, int Nutzerkennung, string sPwd, string sAusgabeArt, object userState) {
            if ((this.AnzahlAbosOperationCompleted == null)) {
                this.AnzahlAbosOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAnzahlAbosOperationCompleted);
            }
            this.InvokeAsync("AnzahlAbos", new object[] {
                        sProduktKuerzel,
                        sKdNr,
                        Nutzerkennung,
                        sPwd,
                        sAusgabeArt}, this.AnzahlAbosOperationCompleted, userState);
        }
        
        private void OnAnzahlAbosOperationCompleted(object arg) {
            if ((this.AnzahlAbosCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AnzahlAbosCompleted(this, new AnzahlAbosCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.aboservice.example/AnzahlAktivierungen", RequestNamespace="http://www.aboservice.example", ResponseNamespace="http://www.aboservice.example", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string AnzahlAktivierungen(string sProduktKuerzel, string sKdNr, int Nutzerkennung, string sPwd, string sAusgabeArt) {
            object[] results = this.Invoke("AnzahlAktivierungen", new object[] {
                        sProduktKuerzel,
                        sKdNr,
                        Nutzerkennung,
                        sPwd,
                        sAusgabeArt});
            return ((string)(results[0]));
        }
        
        public void AnzahlAktivierungenAsync(string sProduktKuerzel, string sKdNr, int Nutzerkennung, string sPwd, string sAusgabeArt) {
            this.AnzahlAktivierungenAsync(sProduktKuerzel, sKdNr, Nutzerkennung, sPwd, sAusgabeArt, null);
        }
        
        public void AnzahlAktivierungenAsync(string sProduktKuerzel, string sKdNr, int Nutzerkennung, string sPwd, string sAusgabeArt, object userState) {
            if ((this.AnzahlAktivierungenOperationCompleted == null)) {
                this.AnzahlAktivierungenOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAnzahlAktivierungenOperationCompleted);
            }
            this.InvokeAsync("AnzahlAktivierungen", new object[] {
                        sProduktKuerzel,
                        sKdNr,
                        Nutzerkennung,
                        sPwd,
                        sAusgabeArt}, this.AnzahlAktivierungenOperationCompleted, userState);
        }
        
        private void OnAnzahlAktivierungenOperationCompleted(object arg) {
            if ((this.AnzahlAktivierungenCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AnzahlAktivierungenCompleted(this, new AnzahlAktivierungenCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.aboservice.example/EMailKontoA", RequestNamespace="http://www.aboservice.example", ResponseNamespace="http://www.aboservice.example", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string EMailKontoA(string sBenutzername, string sKdnr, string sPWNeu, string aktion) {
            object[] results = this.Invoke("EMailKontoA", new object[] {
                        sBenutzername,
                        sKdnr,
                        sPWNeu,
                        aktion});
            return ((string)(results[0]));
        }
        
        public void EMailKontoAAsync(string sBenutzername, string sKdnr, string sPWNeu, string aktion) {
            this.EMailKontoAAsync(sBenutzername, sKdnr, sPWNeu, aktion, null);
        }
        
        public void EMailKontoAAsync(string sBenutzername, string sKdnr, string sPWNeu, string aktion, object userState) {
            if ((this.EMailKontoAOperationCompleted == null)) {
                this.EMailKontoAOperationCompleted = new System.Threading.SendOrPostCallback(this.OnEMailKontoAOperationCompleted);
            }
            this.InvokeAsync("EMailKontoA", new object[] {
                        sBenutzername,
                        sKdnr,
                        sPWNeu,
                        aktion}, this.EMailKontoAOperationCompleted, userState);
        }
        
        private void OnEMailKontoAOperationCompleted(object arg) {
            if ((this.EMailKontoACompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.EMailKontoACompleted(this, new EMailKontoACompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.aboservice.example/EMailKonto", RequestNamespace="http://www.aboservice.example", ResponseNamespace="http://www.aboservice.example", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string EMailKonto(int Nutzerkennung, string sPW, string sPWNeu, string aktion) {
            object[] results = this.Invoke("EMailKonto", new object[] {
                        Nutzerkennung,
                        sPW,
                        sPWNeu,
                        aktion});
            return ((string)(results[0]));
        }
        
        public void EMailKontoAsync(int Nutzerkennung, string sPW, string sPWNeu, string aktion) {
            this.EMailKontoAsync(Nutzerkennung, sPW, sPWNeu, aktion, null);
        }
        
        public void EMailKontoAsync(int Nutzerkennung, string sPW, string sPWNeu, string aktion, object userState) {
            if ((this.EMailKontoOperationCompleted == null)) {
                this.EMailKontoOperationCompleted = new System.Threading.SendOrPostCallback(this.OnEMailKontoOperationCompleted);
            }
            this.InvokeAsync("EMailKonto", new object[] {
                        Nutzerkennung,
                        sPW,
                        sPWNeu,
                        aktion}, this.EMailKontoOperationCompleted, userState);
        }
        
        private void OnEMailKontoOperationCompleted(object arg) {
            if ((this.EMailKontoCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.EMailKontoCompleted(this, new EMailKontoCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.aboservice.example/gueltiger_benutzername", RequestNamespace="http://www.aboservice.example", ResponseNamespace="http://www.aboservice.example", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string gueltiger_benutzername(int Nutzerkennung) {
            object[] results = this.Invoke("gueltiger_benutzername", new object[] {
                        Nutzerkennung});
            return ((string)(results[0]));
        }
        
        public void gueltiger_benutzernameAsync(int Nutzerkennung) {
            this.gueltiger_benutzernameAsync(Nutzerkennung, null);
        }
        
        public void gueltiger_benutzernameAsync(int Nutzerkennung, object userState) {
            if ((this.gueltiger_benutzernameOperationCompleted == null)) {
                this.gueltiger_benutzernameOperationCompleted = new System.Threading.SendOrPostCallback(this.Ongueltiger_benutzernameOperationCompleted);
            }
            this.InvokeAsync("gueltiger_benutzername", new object[] {
                        Nutzerkennung}, this.gueltiger_benutzernameOperationCompleted, userState);
        }
        
        private void Ongueltiger_benutzernameOperationCompleted(object arg) {
            if ((this.gueltiger_benutzernameCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.gueltiger_benutzernameCompleted(this, new gueltiger_benutzernameCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.aboservice.example/PasswortAendern", RequestNamespace="http://www.aboservice.example", ResponseNamespace="http://www.aboservice.example", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string PasswortAendern(int Nutzerkennung, string sPW, string sPWNeu) {
            object[] results = this.Invoke("PasswortAendern", new object[] {
                        Nutzerkennung,
                        sPW,
                        sPWNeu});
            return ((string)(results[0]));
        }
        
        public void PasswortAendernAsync(int Nutzerkennung, string sPW, string sPWNeu) {
            this.PasswortAendernAsync(Nutzerkennung, sPW, sPWNeu, null);
        }
        
        public void PasswortAendernAsync(int Nutzerkennung, string sPW, string sPWNeu, object userState) {
            if ((this.PasswortAendernOperationCompleted == null)) {
                this.PasswortAendernOperationCompleted = new System.Threading.SendOrPostCallback(this.OnPasswortAendernOperationCompleted);
            }
            this.InvokeAsync("PasswortAendern", new object[] {
                        Nutzerkennung,
                        sPW,
                        sPWNeu}, this.PasswortAendernOperationCompleted, userState);
        }
        
        private void OnPasswortAendernOperationCompleted(object arg) {
            if ((this.PasswortAendernCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.PasswortAendernCompleted(this, new PasswortAendernCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.aboservice.example/ProduktAbonnierenUndAktivierenErweitert", RequestNamespace="http://www.aboservice.example", ResponseNamespace="http://www.aboservice.example", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string ProduktAbonnierenUndAktivierenErweitert(string sProduktKuerzel, int Nutzerkennung, string sPW, string sZahlungsweise, string sBenutzername, string sKdnr) {
            object[] results = this.Invoke("ProduktAbonnierenUndAktivierenErweitert", new object[] {
                        sProduktKuerzel,
                        Nutzerkennung,
                        sPW,
                        sZahlungsweise,
                        sBenutzername,
                        sKdnr});
            return ((string)(results[0]));
        }
        
        public void ProduktAbonnierenUndAktivierenErweitertAsync(string sProduktKuerzel, int Nutzerkennung, string sPW, string sZahlungsweise, string sBenutzername, string sKdnr) {
            this.ProduktAbonnierenUndAktivierenErweitertAsync(sProduktKuerzel, Nutzerkennung, sPW, sZahlungsweise, sBenutzername, sKdnr, null);
        }
        
        public void ProduktAbonnierenUndAktivierenErweitertAsync(string sProduktKuerzel, int Nutzerkennung, string sPW, string sZahlungsweise, string sBenutzername, string sKdnr, object userState) {
            if ((this.ProduktAbonnierenUndAktivierenErweitertOperationCompleted == null)) {
                this.ProduktAbonnierenUndAktivierenErweitertOperationCompleted = new System.Threading.SendOrPostCallback(this.OnProduktAbonnierenUndAktivierenErweitertOperationCompleted);
            }
            this.InvokeAsync("ProduktAbonnierenUndAktivierenErweitert", new object[] {
                        sProduktKuerzel,
                        Nutzerkennung,
                        sPW,
                        sZahlungsweise,
                        sBenutzername,
                        sKdnr}, this.ProduktAbonnierenUndAktivierenErweitertOperationCompleted, userState);
        }
        
        private void OnProduktAbonnierenUndAktivierenErweitertOperationCompleted(object arg) {
            if ((this.ProduktAbonnierenUndAktivierenErweitertCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ProduktAbonnierenUndAktivierenErweitertCompleted(this, new ProduktAbonnierenUndAktivierenErweitertCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.aboservice.example/ProduktAbonnierenUndAktivieren", RequestNamespace="http://www.aboservice.example", ResponseNamespace="http://www.aboservice.example", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string ProduktAbonnierenUndAktivieren(string sProduktKuerzel, int Nutzerkennung, string sPW, string sZahlungsweise) {
            object[] results = this.Invoke("ProduktAbonnierenUndAktivieren", new object[] {
                        sProduktKuerzel,
                        Nutzerkennung,
                        sPW,
                        sZahlungsweise});
            return ((string)(results[0]));
        }
        
        public void ProduktAbonnierenUndAktivierenAsync(string sProduktKuerzel, int Nutzerkennung, string sPW, string sZahlungsweise) {
            this.ProduktAbonnierenUndAktivierenAsync(sProduktKuerzel, Nutzerkennung, sPW, sZahlungsweise, null);
        }
        
        public void ProduktAbonnierenUndAktivierenAsync(string sProduktKuerzel, int Nutzerkennung, string sPW, string sZahlungsweise, object userState) {
            if ((this.ProduktAbonnierenUndAktivierenOperationCompleted == null)) {
                this.ProduktAbonnierenUndAktivierenOperationCompleted = new System.Threading.SendOrPostCallback(this.OnProduktAbonnierenUndAktivierenOperationCompleted);
            }
            this.InvokeAsync("ProduktAbonnierenUndAktivieren", new object[] {
                        sProduktKuerzel,
                        Nutzerkennung,
                        sPW,
                        sZahlungsweise}, this.ProduktAbonnierenUndAktivierenOperationCompleted, userState);
        }
        
        private void OnProduktAbonnierenUndAktivierenOperationCompleted(object arg) {
            if ((this.ProduktAbonnierenUndAktivierenCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ProduktAbonnierenUndAktivierenCompleted(this, new ProduktAbonnierenUndAktivierenCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.aboservice.example/ProduktAbonnierenUndAktivierenMultiLiz", RequestNamespace="http://www.aboservice.example", ResponseNamespace="http://www.aboservice.example", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string ProduktAbonnierenUndAktivierenMultiLiz(string sProduktKuerzel, int Nutzerkennung, string sPW, string sZahlungsweise, int iAnzahlLizenzen) {
            object[] results = this.Invoke("ProduktAbonnierenUndAktivierenMultiLiz", new object[] {
                        sProduktKuerzel,
                        Nutzerkennung,
                        sPW,
                        sZahlungsweise,
                        iAnzahlLizenzen});
            return ((string)(results[0]));
        }
        
        public void ProduktAbonnierenUndAktivierenMultiLizAsync(string sProduktKuerzel, int Nutzerkennung, string sPW, string sZahlungsweise, int iAnzahlLizenzen) {
            this.ProduktAbonnierenUndAktivierenMultiLizAsync(sProduktKuerzel, Nutzerkennung, sPW, sZahlungsweise, iAnzahlLizenzen, null);
        }
        
        public void ProduktAbonnierenUndAktivierenMultiLizAsync(string sProduktKuerzel, int Nutzerkennung, string sPW, string sZahlungsweise, int iAnzahlLizenzen, object userState) {
            if ((this.ProduktAbonnierenUndAktivierenMultiLizOperationCompleted == null)) {
                this.ProduktAbonnierenUndAktivierenMultiLizOperationCompleted = new System.Threading.SendOrPostCallback(this.OnProduktAbonnierenUndAktivierenMultiLizOperationCompleted);
            }
            this.InvokeAsync("ProduktAbonnierenUndAktivierenMultiLiz", new object[] {
                        sProduktKuerzel,
                        Nutzerkennung,
                        sPW,
                        sZahlungsweise,
                        iAnzahlLizenzen}, this.ProduktAbonnierenUndAktivierenMultiLizOperationCompleted, userState);
        }
        
        private void OnProduktAbonnierenUndAktivierenMultiLizOperationCompleted(object arg) {
            if ((this.ProduktAbonnierenUndAktivierenMultiLizCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ProduktAbonnierenUndAktivierenMultiLizCompleted(this, new ProduktAbonnierenUndAktivierenMultiLizCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.aboservice.example/JurionRegistrierung", RequestNamespace="http://www.aboservice.example", ResponseNamespace="http://www.aboservice.example", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool JurionRegistrierung(int mitgliedid, string kdnr, ref int fehler_nr, ref string fehler_meldung) {
            object[] results = this.Invoke("JurionRegistrierung", new object[] {
                        mitgliedid,
                        kdnr,
                        fehler_nr,
                        fehler_meldung});
            fehler_nr = ((int)(results[1]));
            fehler_meldung = ((string)(results[2]));
            return ((bool)(results[0]));
        }
        
        public void JurionRegistrierungAsync(int mitgliedid, string kdnr, int fehler_nr, string fehler_meldung) {
            this.JurionRegistrierungAsync(mitgliedid, kdnr, fehler_nr, fehler_meldung, null);
        }
        
        public void JurionRegistrierungAsync(int mitgliedid, string kdnr, int fehler_nr, string fehler_meldung, object userState) {
            if ((this.JurionRegistrierungOperationCompleted == null)) {
                this.JurionRegistrierungOperationCompleted = new System.Threading.SendOrPostCallback(this.OnJurionRegistrierungOperationCompleted);
            }
            this.InvokeAsync("JurionRegistrierung", new object[] {
                        mitgliedid,
                        kdnr,
                        fehler_nr,
                        fehler_meldung}, this.JurionRegistrierungOperationCompleted, userState);
        }
        
        private void OnJurionRegistrierungOperationCompleted(object arg) {
            if ((this.JurionRegistrierungCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.JurionRegistrierungCompleted(this, new JurionRegistrierungCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.aboservice.example/LeseNutzerInfos", RequestNamespace="http://www.aboservice.example", ResponseNamespace="http://www.aboservice.example", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string LeseNutzerInfos(string Nutzerkennung_oder_Email, string sPW) {
            object[] results = this.Invoke("LeseNutzerInfos", new object[] {
                        Nutzerkennung_oder_Email,
                        sPW});
            return ((string)(results[0]));
        }
        
        public void LeseNutzerInfosAsync(string Nutzerkennung_oder_Email, string sPW) {
            this.LeseNutzerInfosAsync(Nutzerkennung_oder_Email, sPW, null);
        }
        
        public void LeseNutzerInfosAsync(string Nutzerkennung_oder_Email, string sPW, object userState) {
            if ((this.LeseNutzerInfosOperationCompleted == null)) {
                this.LeseNutzerInfosOperationCompleted = new System.Threading.SendOrPostCallback(this.OnLeseNutzerInfosOperationCompleted);
            }
            this.InvokeAsync("LeseNutzerInfos", new object[] {
                        Nutzerkennung_oder_Email,
                        sPW}, this.LeseNutzerInfosOperationCompleted, userState);
        }
        
        private void OnLeseNutzerInfosOperationCompleted(object arg) {
            if ((this.LeseNutzerInfosCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.LeseNutzerInfosCompleted(this, new LeseNutzerInfosCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.aboservice.example/LeseNutzerInfosMitKdNr", RequestNamespace="http://www.aboservice.example", ResponseNamespace="http://www.aboservice.example", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string LeseNutzerInfosMitKdNr(string Nutzerkennung_oder_Email, string sPW, string sKdNr) {
            object[] results = this.Invoke("LeseNutzerInfosMitKdNr", new object[] {
                        Nutzerkennung_oder_Email,
                        sPW,
                        sKdNr});
            return ((string)(results[0]));
        }
        
        public void LeseNutzerInfosMitKdNrAsync(string Nutzerkennung_oder_Email, string sPW, string sKdNr) {
            this.LeseNutzerInfosMitKdNrAsync(Nutzerkennung_oder_Email, sPW, sKdNr, null);
        }
        
        public void LeseNutzerInfosMitKdNrAsync(string Nutzerkennung_oder_Email, string sPW, string sKdNr, object userState) {
            if ((this.LeseNutzerInfosMitKdNrOperationCompleted == null)) {
                this.LeseNutzerInfosMitKdNrOperationCompleted = new System.Threading.SendOrPostCallback(this.OnLeseNutzerInfosMitKdNrOperationCompleted);
            }
            this.InvokeAsync("LeseNutzerInfosMitKdNr", new object[] {
                        Nutzerkennung_oder_Email,
                        sPW,
                        sKdNr}, this.LeseNutzerInfosMitKdNrOperationCompleted, userState);
        }
        
        private void OnLeseNutzerInfosMitKdNrOperationCompleted(object arg) {
            if ((this.LeseNutzerInfosMitKdNrCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.LeseNutzerInfosMitKdNrCompleted(this, new LeseNutzerInfosMitKdNrCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.aboservice.example/LeseNutzerInfosMitKdNrErweitert2", RequestNamespace="http://www.aboservice.example", ResponseNamespace="http://www.aboservice.example", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string LeseNutzerInfosMitKdNrErweitert2(string Nutzerkennung_oder_Email, string sPW, string sKdNr, string sProduktKuerzel, string sGeraeteId, string sGeraeteName, string sGeraeteTyp) {
            object[] results = this.Invoke("LeseNutzerInfosMitKdNrErweitert2", new object[] {
                        Nutzerkennung_oder_Email,
                        sPW,
                        sKdNr,
                        sProduktKuerzel,
                        sGeraeteId,
                        sGeraeteName,
                        sGeraeteTyp});
            return ((string)(results[0]));
        }
        
        public void LeseNutzerInfosMitKdNrErweitert2Async(string Nutzerkennung_oder_Email, string sPW, string sKdNr, string sProduktKuerzel, string sGeraeteId, string sGeraeteName, string sGeraeteTyp) {
            this.LeseNutzerInfosMitKdNrErweitert2Async(Nutzerkennung_oder_Email, sPW, sKdNr, sProduktKuerzel, sGeraeteId, sGeraeteName, sGeraeteTyp, null);
        }
        
        public void LeseNutzerInfosMitKdNrErweitert2Async(string Nutzerkennung_oder_Email, string sPW, string sKdNr, string sProduktKuerzel, string sGeraeteId, string sGeraeteName, string sGeraeteTyp, object userState) {
            if ((this.LeseNutzerInfosMitKdNrErweitert2OperationCompleted == null)) {
                this.LeseNutzerInfosMitKdNrErweitert2OperationCompleted = new System.Threading.SendOrPostCallback(this.OnLeseNutzerInfosMitKdNrErweitert2OperationCompleted);
            }
            this.InvokeAsync("LeseNutzerInfosMitKdNrErweitert2", new object[] {
                        Nutzerkennung_oder_Email,
                        sPW,
                        sKdNr,
                        sProduktKuerzel,
                        sGeraeteId,
                        sGeraeteName,
                        sGeraeteTyp}, this.LeseNutzerInfosMitKdNrErweitert2OperationCompleted, userState);
        }
        
        private void OnLeseNutzerInfosMitKdNrErweitert2OperationCompleted(object arg) {
            if ((this.LeseNutzerInfosMitKdNrErweitert2Completed != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.LeseNutzerInfosMitKdNrErweitert2Completed(this, new LeseNutzerInfosMitKdNrErweitert2CompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.aboservice.example/LeseNutzerInfosMitKdNrErweitert", RequestNamespace="http://www.aboservice.example", ResponseNamespace="http://www.aboservice.example", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string LeseNutzerInfosMitKdNrErweitert(string Nutzerkennung_oder_Email, string sPW, string sKdNr, string sProduktKuerzel, string sGeraeteId, string sGeraeteName) {
            object[] results = this.Invoke("LeseNutzerInfosMitKdNrErweitert", new object[] {
                        Nutzerkennung_oder_Email,
                        sPW,
                        sKdNr,
                        sProduktKuerzel,
                        sGeraeteId,
                        sGeraeteName});
            return ((string)(results[0]));
        }
        
        public void LeseNutzerInfosMitKdNrErweitertAsync(string Nutzerkennung_oder_Email, string sPW, string sKdNr, string sProduktKuerzel, string sGeraeteId, string sGeraeteName) {
            this.LeseNutzerInfosMitKdNrErweitertAsync(Nutzerkennung_oder_Email, sPW, sKdNr, sProduktKuerzel, sGeraeteId, sGeraeteName, null);
        }
        
        public void LeseNutzerInfosMitKdNrErweitertAsync(string Nutzerkennung_oder_Email, string sPW, string sKdNr, string sProduktKuerzel, string sGeraeteId, string sGeraeteName, object userState) {
            if ((this.LeseNutzerInfosMitKdNrErweitertOperationCompleted == null)) {
                this.LeseNutzerInfosMitKdNrErweitertOperationCompleted = new System.Threading.SendOrPostCallback(this.OnLeseNutzerInfosMitKdNrErweitertOperationCompleted);
            }
            this.InvokeAsync("LeseNutzerInfosMitKdNrErweitert", new object[] {
                        Nutzerkennung_oder_Email,
                        sPW,
                        sKdNr,
                        sProduktKuerzel,
                        sGeraeteId,
                        sGeraeteName}, this.LeseNutzerInfosMitKdNrErweitertOperationCompleted, userState);
        }
        
        private void OnLeseNutzerInfosMitKdNrErweitertOperationCompleted(object arg) {
            if ((this.LeseNutzerInfosMitKdNrErweitertCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.LeseNutzerInfosMitKdNrErweitertCompleted(this, new LeseNutzerInfosMitKdNrErweitertCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.aboservice.example/AboStatusKunde", RequestNamespace="http://www.aboservice.example", ResponseNamespace="http://www.aboservice.example", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string AboStatusKunde(int Nutzerkennung, string sPW) {
            object[] results = this.Invoke("AboStatusKunde", new object[] {
                        Nutzerkennung,
                        sPW});
            return ((string)(results[0]));
        }
        
        public void AboStatusKundeAsync(int Nutzerkennung, string sPW) {
            this.AboStatusKundeAsync(Nutzerkennung, sPW, null);
        }
        
        public void AboStatusKundeAsync(int Nutzerkennung, string sPW, object userState) {
            if ((this.AboStatusKundeOperationCompleted == null)) {
                this.AboStatusKundeOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAboStatusKundeOperationCompleted);
            }
            this.InvokeAsync("AboStatusKunde", new object[] {
                        Nutzerkennung,
                        sPW}, this.AboStatusKundeOperationCompleted, userState);
        }
        
        private void OnAboStatusKundeOperationCompleted(object arg) {
            if ((this.AboStatusKundeCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AboStatusKundeCompleted(this, new AboStatusKundeCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.aboservice.example/AlleNutzerInfos", RequestNamespace="http://www.aboservice.example", ResponseNamespace="http://www.aboservice.example", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string AlleNutzerInfos(int Nutzerkennung, string sPW) {
            object[] results = this.Invoke("AlleNutzerInfos", new object[] {
                        Nutzerkennung,
                        sPW});
            return ((string)(results[0]));
        }
        
        public void AlleNutzerInfosAsync(int Nutzerkennung, string sPW) {
            this.AlleNutzerInfosAsync(Nutzerkennung, sPW, null);
        }
        
        public void AlleNutzerInfosAsync(int Nutzerkennung, string sPW, object userState) {
            if ((this.AlleNutzerInfosOperationCompleted == null)) {
                this.AlleNutzerInfosOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAlleNutzerInfosOperationCompleted);
            }
            this.InvokeAsync("AlleNutzerInfos", new object[] {
                        Nutzerkennung,
                        sPW}, this.AlleNutzerInfosOperationCompleted, userState);
        }
        
        private void OnAlleNutzerInfosOperationCompleted(object arg) {
            if ((this.AlleNutzerInfosCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AlleNutzerInfosCompleted(this, new AlleNutzerInfosCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.aboservice.example/AlleNutzerInfosOhneBilddaten", RequestNamespace="http://www.aboservice.example", ResponseNamespace="http://www.aboservice.example", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string AlleNutzerInfosOhneBilddaten(int nutzerkennung, string pw, string produktKuerzel) {
            object[] results = this.Invoke("AlleNutzerInfosOhneBilddaten", new object[] {
                        nutzerkennung,
                        pw,
                        produktKuerzel});
            return ((string)(results[0]));
        }
        
        public void AlleNutzerInfosOhneBilddatenAsync(int nutzerkennung, string pw, string produktKuerzel) {
            this.AlleNutzerInfosOhneBilddatenAsync(nutzerkennung, pw, produktKuerzel, null);
        }
        
        public void AlleNutzerInfosOhneBilddatenAsync(int nutzerkennung, string pw, string produktKuerzel, object userState) {
            if ((this.AlleNutzerInfosOhneBilddatenOperationCompleted == null)) {
                this.AlleNutzerInfosOhneBilddatenOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAlleNutzerInfosOhneBilddatenOperationCompleted);
            }
            this.InvokeAsync("AlleNutzerInfosOhneBilddaten", new object[] {
                        nutzerkennung,
                        pw,
                        produktKuerzel}, this.AlleNutzerInfosOhneBilddatenOperationCompleted, userState);
        }
        
        private void OnAlleNutzerInfosOhneBilddatenOperationCompleted(object arg) {
            if ((this.AlleNutzerInfosOhneBilddatenCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AlleNutzerInfosOhneBilddatenCompleted(this, new AlleNutzerInfosOhneBilddatenCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.aboservice.example/AlleNutzerInfosErweitert2", RequestNamespace="http://www.aboservice.example", ResponseNamespace="http://www.aboservice.example", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string AlleNutzerInfosErweitert2(int Nutzerkennung, string sPW, string sProduktKuerzel, string sBenutzername, string sKdnr) {
            object[] results = this.Invoke("AlleNutzerInfosErweitert2", new object[] {
                        Nutzerkennung,
                        sPW,
                        sProduktKuerzel,
                        sBenutzername,
                        sKdnr});
            return ((string)(results[0]));
        }
        
        public void AlleNutzerInfosErweitert2Async(int Nutzerkennung, string sPW, string sProduktKuerzel, string sBenutzername, string sKdnr) {
            this.AlleNutzerInfosErweitert2Async(Nutzerkennung, sPW, sProduktKuerzel, sBenutzername, sKdnr, null);
        }
        
        public void AlleNutzerInfosErweitert2Async(int Nutzerkennung, string sPW, string sProduktKuerzel, string sBenutzername, string sKdnr, object userState) {
            if ((this.AlleNutzerInfosErweitert2OperationCompleted == null)) {
                this.AlleNutzerInfosErweitert2OperationCompleted = new System.Threading.SendOrPostCallback(this.OnAlleNutzerInfosErweitert2OperationCompleted);
            }
            this.InvokeAsync("AlleNutzerInfosErweitert2", new object[] {
                        Nutzerkennung,
                        sPW,
                        sProduktKuerzel,
                        sBenutzername,
                        sKdnr}, this.AlleNutzerInfosErweitert2OperationCompleted, userState);
        }
        
        private void OnAlleNutzerInfosErweitert2OperationCompleted(object arg) {
            if ((this.AlleNutzerInfosErweitert2Completed != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AlleNutzerInfosErweitert2Completed(this, new AlleNutzerInfosErweitert2CompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.aboservice.example/AlleNutzerInfosErweitert", RequestNamespace="http://www.aboservice.example", ResponseNamespace="http://www.aboservice.example", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string AlleNutzerInfosErweitert(int Nutzerkennung, string sPW, string sProduktKuerzel) {
            object[] results = this.Invoke("AlleNutzerInfosErweitert", new object[] {
                        Nutzerkennung,
                        sPW,
                        sProduktKuerzel});
            return ((string)(results[0]));
        }
        
        public void AlleNutzerInfosErweitertAsync(int Nutzerkennung, string sPW, string sProduktKuerzel) {
            this.AlleNutzerInfosErweitertAsync(Nutzerkennung, sPW, sProduktKuerzel, null);
        }
        
        public void AlleNutzerInfosErweitertAsync(int Nutzerkennung, string sPW, string sProduktKuerzel, object userState) {
            if ((this.AlleNutzerInfosErweitertOperationCompleted == null)) {
                this.AlleNutzerInfosErweitertOperationCompleted = new System.Threading.SendOrPostCallback(this.OnAlleNutzerInfosErweitertOperationCompleted);
            }
            this.InvokeAsync("AlleNutzerInfosErweitert", new object[] {
                        Nutzerkennung,
                        sPW,
                        sProduktKuerzel}, this.AlleNutzerInfosErweitertOperationCompleted, userState);
        }
        
        private void OnAlleNutzerInfosErweitertOperationCompleted(object arg) {
            if ((this.AlleNutzerInfosErweitertCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.AlleNutzerInfosErweitertCompleted(this, new AlleNutzerInfosErweitertCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.aboservice.example/IstDeSyncAktivErweitert", RequestNamespace="http://www.aboservice.example", ResponseNamespace="http://www.aboservice.example", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string IstDeSyncAktivErweitert(string sBenutzername, int Nutzerkennung, string sPW, string sKdnr, string sGeraeteId, string sDeSyncSchluessel) {
            object[] results = this.Invoke("IstDeSyncAktivErweitert", new object[] {
                        sBenutzername,
                        Nutzerkennung,
                        sPW,
                        sKdnr,
                        sGeraeteId,
                        sDeSyncSchluessel});
            return ((string)(results[0]));
        }
        
        public void IstDeSyncAktivErweitertAsync(string sBenutzername, int Nutzerkennung, string sPW, string sKdnr, string sGeraeteId, string sDeSyncSchluessel) {
            this.IstDeSyncAktivErweitertAsync(sBenutzername, Nutzerkennung, sPW, sKdnr, sGeraeteId, sDeSyncSchluessel, null);
        }
        
        public void IstDeSyncAktivErweitertAsync(string sBenutzername, int Nutzerkennung, string sPW, string sKdnr, string sGeraeteId, string sDeSyncSchluessel, object userState) {
            if ((this.IstDeSyncAktivErweitertOperationCompleted == null)) {
                this.IstDeSyncAktivErweitertOperationCompleted = new System.Threading.SendOrPostCallback(this.OnIstDeSyncAktivErweitertOperationCompleted);
            }
            this.InvokeAsync("IstDeSyncAktivErweitert", new object[] {
                        sBenutzername,
                        Nutzerkennung,
                        sPW,
                        sKdnr,
                        sGeraeteId,
                        sDeSyncSchluessel}, this.IstDeSyncAktivErweitertOperationCompleted, userState);
        }
        
        private void OnIstDeSyncAktivErweitertOperationCompleted(object arg) {
            if ((this.IstDeSyncAktivErweitertCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.IstDeSyncAktivErweitertCompleted(this, new IstDeSyncAktivErweitertCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.aboservice.example/IstDeSyncAktiv", RequestNamespace="http://www.aboservice.example", ResponseNamespace="http://www.aboservice.example", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string IstDeSyncAktiv(int Nutzerkennung, string sPW, string sKdnr, string sGeraeteId, string sDeSyncSchluessel) {
            object[] results = this.Invoke("IstDeSyncAktiv", new object[] {
                        Nutzerkennung,
                        sPW,
                        sKdnr,
                        sGeraeteId,
                        sDeSyncSchluessel});
            return ((string)(results[0]));
        }
        
        public void IstDeSyncAktivAsync(int Nutzerkennung, string sPW, string sKdnr, string sGeraeteId, string sDeSyncSchluessel) {
            this.IstDeSyncAktivAsync(Nutzerkennung, sPW, sKdnr, sGeraeteId, sDeSyncSchluessel, null);
        }
        
        public void IstDeSyncAktivAsync(int Nutzerkennung, string sPW, string sKdnr, string sGeraeteId, string sDeSyncSchluessel, object userState) {
            if ((this.IstDeSyncAktivOperationCompleted == null)) {
                this.IstDeSyncAktivOperationCompleted = new System.Threading.SendOrPostCallback(this.OnIstDeSyncAktivOperationCompleted);
            }
            this.InvokeAsync("IstDeSyncAktiv", new object[] {
                        Nutzerkennung,
                        sPW,
                        sKdnr,
                        sGeraeteId,
                        sDeSyncSchluessel}, this.IstDeSyncAktivOperationCompleted, userState);
        }
        
        private void OnIstDeSyncAktivOperationCompleted(object arg) {
            if ((this.IstDeSyncAktivCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.IstDeSyncAktivCompleted(this, new IstDeSyncAktivCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.aboservice.example/IstProduktAktivErweitert", RequestNamespace="http://www.aboservice.example", ResponseNamespace="http://www.aboservice.example", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string IstProduktAktivErweitert(string sProduktKuerzel, int Nutzerkennung, string sPW, string sBenutzername, string sKdnr) {
            object[] results = this.Invoke("IstProduktAktivErweitert", new object[] {
                        sProduktKuerzel,
                        Nutzerkennung,
                        sPW,
                        sBenutzername,
                        sKdnr});
            return ((string)(results[0]));
        }
        
        public void IstProduktAktivErweitertAsync(string sProduktKuerzel, int Nutzerkennung, string sPW, string sBenutzername, string sKdnr) {
            this.IstProduktAktivErweitertAsync(sProduktKuerzel, Nutzerkennung, sPW, sBenutzername, sKdnr, null);
        }
        
        public void IstProduktAktivErweitertAsync(string sProduktKuerzel, int Nutzerkennung, string sPW, string sBenutzername, string sKdnr, object userState) {
            if ((this.IstProduktAktivErweitertOperationCompleted == null)) {
                this.IstProduktAktivErweitertOperationCompleted = new System.Threading.SendOrPostCallback(this.OnIstProduktAktivErweitertOperationCompleted);
            }
            this.InvokeAsync("IstProduktAktivErweitert", new object[] {
                        sProduktKuerzel,
                        Nutzerkennung,
                        sPW,
                        sBenutzername,
                        sKdnr}, this.IstProduktAktivErweitertOperationCompleted, userState);
        }
        
        private void OnIstProduktAktivErweitertOperationCompleted(object arg) {
            if ((this.IstProduktAktivErweitertCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.IstProduktAktivErweitertCompleted(this, new IstProduktAktivErweitertCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.aboservice.example/IstProduktAktiv", RequestNamespace="http://www.aboservice.example", ResponseNamespace="http://www.aboservice.example", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string IstProduktAktiv(string sProduktKuerzel, int Nutzerkennung, string sPW) {
            object[] results = this.Invoke("IstProduktAktiv", new object[] {
                        sProduktKuerzel,
                        Nutzerkennung,
                        sPW});
            return ((string)(results[0]));
        }
        
        public void IstProduktAktivAsync(string sProduktKuerzel, int Nutzerkennung, string sPW) {
            this.IstProduktAktivAsync(sProduktKuerzel, Nutzerkennung, sPW, null);
        }
        
        public void IstProduktAktivAsync(string sProduktKuerzel, int Nutzerkennung, string sPW, object userState) {
            if ((this.IstProduktAktivOperationCompleted == null)) {
                this.IstProduktAktivOperationCompleted = new System.Threading.SendOrPostCallback(this.OnIstProduktAktivOperationCompleted);
            }
            this.InvokeAsync("IstProduktAktiv", new object[] {
                        sProduktKuerzel,
                        Nutzerkennung,
                        sPW}, this.IstProduktAktivOperationCompleted, userState);
        }
        
        private void OnIstProduktAktivOperationCompleted(object arg) {
            if ((this.IstProduktAktivCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.IstProduktAktivCompleted(this, new IstProduktAktivCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.aboservice.example/IstProduktAbonniertMultiLiz", RequestNamespace="http://www.aboservice.example", ResponseNamespace="http://www.aboservice.example", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string IstProduktAbonniertMultiLiz(string sProduktKuerzel, int Nutzerkennung, string sPW) {
            object[] results = this.Invoke("IstProduktAbonniertMultiLiz", new object[] {
                        sProduktKuerzel,
                        Nutzerkennung,
                        sPW});
            return ((string)(results[0]));
        }
        
        public void IstProduktAbonniertMultiLizAsync(string sProduktKuerzel, int Nutzerkennung, string sPW) {
            this.IstProduktAbonniertMultiLizAsync(sProduktKuerzel, Nutzerkennung, sPW, null);
        }
        
        public void IstProduktAbonniertMultiLizAsync(string sProduktKuerzel, int Nutzerkennung, string sPW, object userState) {
            if ((this.IstProduktAbonniertMultiLizOperationCompleted == null)) {
                this.IstProduktAbonniertMultiLizOperationCompleted = new System.Threading.SendOrPostCallback(this.OnIstProduktAbonniertMultiLizOperationCompleted);
            }
            this.InvokeAsync("IstProduktAbonniertMultiLiz", new object[] {
                        sProduktKuerzel,
                        Nutzerkennung,
                        sPW}, this.IstProduktAbonniertMultiLizOperationCompleted, userState);
        }
        
        private void OnIstProduktAbonniertMultiLizOperationCompleted(object arg) {
            if ((this.IstProduktAbonniertMultiLizCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.IstProduktAbonniertMultiLizCompleted(this, new IstProduktAbonniertMultiLizCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.aboservice.example/IstProduktAbonniert", RequestNamespace="http://www.aboservice.example", ResponseNamespace="http://www.aboservice.example", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string IstProduktAbonniert(string sProduktKuerzel, int Nutzerkennung, string sPW) {
            object[] results = this.Invoke("IstProduktAbonniert", new object[] {
                        sProduktKuerzel,
                        Nutzerkennung,
                        sPW});
            return ((string)(results[0]));
        }
        
        public void IstProduktAbonniertAsync(string sProduktKuerzel, int Nutzerkennung, string sPW) {
            this.IstProduktAbonniertAsync(sProduktKuerzel, Nutzerkennung, sPW, null);
        }
        
        public void IstProduktAbonniertAsync(string sProduktKuerzel, int Nutzerkennung, string sPW, object userState) {
            if ((this.IstProduktAbonniertOperationCompleted == null)) {
                this.IstProduktAbonniertOperationCompleted = new System.Threading.SendOrPostCallback(this.OnIstProduktAbonniertOperationCompleted);
            }
            this.InvokeAsync("IstProduktAbonniert", new object[] {
                        sProduktKuerzel,
                        Nutzerkennung,
                        sPW}, this.IstProduktAbonniertOperationCompleted, userState);
        }
        
        private void OnIstProduktAbonniertOperationCompleted(object arg) {
            if ((this.IstProduktAbonniertCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.IstProduktAbonniertCompleted(this, new IstProduktAbonniertCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.aboservice.example/SetzeKommRecht", RequestNamespace="http://www.aboservice.example", ResponseNamespace="http://www.aboservice.example", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string SetzeKommRecht(int Nutzerkennung, string sPW, bool bRechtEntfernen) {
            object[] results = this.Invoke("SetzeKommRecht", new object[] {
                        Nutzerkennung,
                        sPW,
                        bRechtEntfernen});
            return ((string)(results[0]));
        }
        
        public void SetzeKommRechtAsync(int Nutzerkennung, string sPW, bool bRechtEntfernen) {
            this.SetzeKommRechtAsync(Nutzerkennung, sPW, bRechtEntfernen, null);
        }
        
        public void SetzeKommRechtAsync(int Nutzerkennung, string sPW, bool bRechtEntfernen, object userState) {
            if ((this.SetzeKommRechtOperationCompleted == null)) {
                this.SetzeKommRechtOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSetzeKommRechtOperationCompleted);
            }
            this.InvokeAsync("SetzeKommRecht", new object[] {
                        Nutzerkennung,
                        sPW,
                        bRechtEntfernen}, this.SetzeKommRechtOperationCompleted, userState);
        }
        
        private void OnSetzeKommRechtOperationCompleted(object arg) {
            if ((this.SetzeKommRechtCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SetzeKommRechtCompleted(this, new SetzeKommRechtCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.aboservice.example/SetzeKommKdNrn", RequestNamespace="http://www.aboservice.example", ResponseNamespace="http://www.aboservice.example", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string SetzeKommKdNrn(int Nutzerkennung, string sPW, string sKdNrnEintragen, string sKdNrnAustragen) {
            object[] results = this.Invoke("SetzeKommKdNrn", new object[] {
                        Nutzerkennung,
                        sPW,
                        sKdNrnEintragen,
                        sKdNrnAustragen});
            return ((string)(results[0]));
        }
        
        public void SetzeKommKdNrnAsync(int Nutzerkennung, string sPW, string sKdNrnEintragen, string sKdNrnAustragen) {
            this.SetzeKommKdNrnAsync(Nutzerkennung, sPW, sKdNrnEintragen, sKdNrnAustragen, null);
        }
        
        public void SetzeKommKdNrnAsync(int Nutzerkennung, string sPW, string sKdNrnEintragen, string sKdNrnAustragen, object userState) {
            if ((this.SetzeKommKdNrnOperationCompleted == null)) {
                this.SetzeKommKdNrnOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSetzeKommKdNrnOperationCompleted);
            }
            this.InvokeAsync("SetzeKommKdNrn", new object[] {
                        Nutzerkennung,
                        sPW,
                        sKdNrnEintragen,
                        sKdNrnAustragen}, this.SetzeKommKdNrnOperationCompleted, userState);
        }
        
        private void OnSetzeKommKdNrnOperationCompleted(object arg) {
            if ((this.SetzeKommKdNrnCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SetzeKommKdNrnCompleted(this, new SetzeKommKdNrnCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.aboservice.example/LeseKommInfos", RequestNamespace="http://www.aboservice.example", ResponseNamespace="http://www.aboservice.example", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string LeseKommInfos(int Nutzerkennung, string sPW) {
            object[] results = this.Invoke("LeseKommInfos", new object[] {
                        Nutzerkennung,
                        sPW});
            return ((string)(results[0]));
        }
        
        public void LeseKommInfosAsync(int Nutzerkennung, string sPW) {
            this.LeseKommInfosAsync(Nutzerkennung, sPW, null);
        }
        
        public void LeseKommInfosAsync(int Nutzerkennung, string sPW, object userState) {
            if ((this.LeseKommInfosOperationCompleted == null)) {
                this.LeseKommInfosOperationCompleted = new System.Threading.SendOrPostCallback(this.OnLeseKommInfosOperationCompleted);
            }
            this.InvokeAsync("LeseKommInfos", new object[] {
                        Nutzerkennung,
                        sPW}, this.LeseKommInfosOperationCompleted, userState);
        }
        
        private void OnLeseKommInfosOperationCompleted(object arg) {
            if ((this.LeseKommInfosCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.LeseKommInfosCompleted(this, new LeseKommInfosCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.aboservice.example/checkDG2WSAVersionInfos", RequestNamespace="http://www.aboservice.example", ResponseNamespace="http://www.aboservice.example", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string checkDG2WSAVersionInfos(string client) {
            object[] results = this.Invoke("checkDG2WSAVersionInfos", new object[] {
                        client});
            return ((string)(results[0]));
        }
        
        public void checkDG2WSAVersionInfosAsync(string client) {
            this.checkDG2WSAVersionInfosAsync(client, null);
        }
        
        public void checkDG2WSAVersionInfosAsync(string client, object userState) {
            if ((this.checkDG2WSAVersionInfosOperationCompleted == null)) {
                this.checkDG2WSAVersionInfosOperationCompleted = new System.Threading.SendOrPostCallback(this.OncheckDG2WSAVersionInfosOperationCompleted);
            }
            this.InvokeAsync("checkDG2WSAVersionInfos", new object[] {
                        client}, this.checkDG2WSAVersionInfosOperationCompleted, userState);
        }
        
        private void OncheckDG2WSAVersionInfosOperationCompleted(object arg) {
            if ((this.checkDG2WSAVersionInfosCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.checkDG2WSAVersionInfosCompleted(this, new checkDG2WSAVersionInfosCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.aboservice.example/DeSyncA", RequestNamespace="http://www.aboservice.example", ResponseNamespace="http://www.aboservice.example", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string DeSyncA(int aktion, string NeuerWert, string sBenutzername, string sKdnr) {
            object[] results = this.Invoke("DeSyncA", new object[] {
                        aktion,
                        NeuerWert,
                        sBenutzername,
                        sKdnr});
            return ((string)(results[0]));
        }
        
        public void DeSyncAAsync(int aktion, string NeuerWert, string sBenutzername, string sKdnr) {
            this.DeSyncAAsync(aktion, NeuerWert, sBenutzername, sKdnr, null);
        }
        
        public void DeSyncAAsync(int aktion, string NeuerWert, string sBenutzername, string sKdnr, object userState) {
            if ((this.DeSyncAOperationCompleted == null)) {
                this.DeSyncAOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDeSyncAOperationCompleted);
            }
            this.InvokeAsync("DeSyncA", new object[] {
                        aktion,
                        NeuerWert,
                        sBenutzername,
                        sKdnr}, this.DeSyncAOperationCompleted, userState);
        }
        
        private void OnDeSyncAOperationCompleted(object arg) {
            if ((this.DeSyncACompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.DeSyncACompleted(this, new DeSyncACompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.aboservice.example/DeSync", RequestNamespace="http://www.aboservice.example", ResponseNamespace="http://www.aboservice.example", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string DeSync(int aktion, string NeuerWert, int Nutzerkennung, string sPW) {
            object[] results = this.Invoke("DeSync", new object[] {
                        aktion,
                        NeuerWert,
                        Nutzerkennung,
                        sPW});
            return ((string)(results[0]));
        }
        
        public void DeSyncAsync(int aktion, string NeuerWert, int Nutzerkennung, string sPW) {
            this.DeSyncAsync(aktion, NeuerWert, Nutzerkennung, sPW, null);
        }
        
        public void DeSyncAsync(int aktion, string NeuerWert, int Nutzerkennung, string sPW, object userState) {
            if ((this.DeSyncOperationCompleted == null)) {
                this.DeSyncOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDeSyncOperationCompleted);
            }
            this.InvokeAsync("DeSync", new object[] {
                        aktion,
                        NeuerWert,
                        Nutzerkennung,
                        sPW}, this.DeSyncOperationCompleted, userState);
        }
        
        private void OnDeSyncOperationCompleted(object arg) {
            if ((this.DeSyncCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.DeSyncCompleted(this, new DeSyncCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.aboservice.example/setDG2WSAVersionInfos", RequestNamespace="http://www.aboservice.example", ResponseNamespace="http://www.aboservice.example", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool setDG2WSAVersionInfos(string client, string version, string hinweis, string info, string pwd) {
            object[] results = this.Invoke("setDG2WSAVersionInfos", new object[] {
                        client,
                        version,
                        hinweis,
                        info,
                        pwd});
            return ((bool)(results[0]));
        }
        
        public void setDG2WSAVersionInfosAsync(string client, string version, string hinweis, string info, string pwd) {
            this.setDG2WSAVersionInfosAsync(client, version, hinweis, info, pwd, null);
        }
        
        public void setDG2WSAVersionInfosAsync(string client, string version, string hinweis, string info, string pwd, object userState) {
            if ((this.setDG2WSAVersionInfosOperationCompleted == null)) {
                this.setDG2WSAVersionInfosOperationCompleted = new System.Threading.SendOrPostCallback(this.OnsetDG2WSAVersionInfosOperationCompleted);
            }
            this.InvokeAsync("setDG2WSAVersionInfos", new object[] {
                        client,
                        version,
                        hinweis,
                        info,
                        pwd}, this.setDG2WSAVersionInfosOperationCompleted, userState);
        }
        
        private void OnsetDG2WSAVersionInfosOperationCompleted(object arg) {
            if ((this.setDG2WSAVersionInfosCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.setDG2WSAVersionInfosCompleted(this, new setDG2WSAVersionInfosCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.aboservice.example/GetToken", RequestNamespace="http://www.aboservice.example", ResponseNamespace="http://www.aboservice.example", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetToken(int benutzernummer, string passwort, string zusaetzliche_informationen_json) {
            object[] results = this.Invoke("GetToken", new object[] {
                        benutzernummer,
                        passwort,
                        zusaetzliche_informationen_json});
            return ((string)(results[0]));
        }
        
        public void GetTokenAsync(int benutzernummer, string passwort, string zusaetzliche_informationen_json) {
            this.GetTokenAsync(benutzernummer, passwort, zusaetzliche_informationen_json, null);
        }
        
        public void GetTokenAsync(int benutzernummer, string passwort, string zusaetzliche_informationen_json, object userState) {
            if ((this.GetTokenOperationCompleted == null)) {
                this.GetTokenOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetTokenOperationCompleted);
            }
            this.InvokeAsync("GetToken", new object[] {
                        benutzernummer,
                        passwort,
                        zusaetzliche_informationen_json}, this.GetTokenOperationCompleted, userState);
        }
        
        private void OnGetTokenOperationCompleted(object arg) {
            if ((this.GetTokenCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetTokenCompleted(this, new GetTokenCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.aboservice.example/GetUserinfoByToken", RequestNamespace="http://www.aboservice.example", ResponseNamespace="http://www.aboservice.example", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetUserinfoByToken(string token) {
            object[] results = this.Invoke("GetUserinfoByToken", new object[] {
                        token});
            return ((string)(results[0]));
        }
        
        public void GetUserinfoByTokenAsync(string token) {
            this.GetUserinfoByTokenAsync(token, null);
        }
        
        public void GetUserinfoByTokenAsync(string token, object userState) {
            if ((this.GetUserinfoByTokenOperationCompleted == null)) {
                this.GetUserinfoByTokenOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetUserinfoByTokenOperationCompleted);
            }
            this.InvokeAsync("GetUserinfoByToken", new object[] {
                        token}, this.GetUserinfoByTokenOperationCompleted, userState);
        }
        
        private void OnGetUserinfoByTokenOperationCompleted(object arg) {
            if ((this.GetUserinfoByTokenCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetUserinfoByTokenCompleted(this, new GetUserinfoByTokenCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.aboservice.example/UserExists", RequestNamespace="http://www.aboservice.example", ResponseNamespace="http://www.aboservice.example", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string UserExists(string token, int benutzernummer, string kdnr, string email) {
            object[] results = this.Invoke("UserExists", new object[] {
                        token,
                        benutzernummer,
                        kdnr,
                        email});
            return ((string)(results[0]));
        }
        
        public void UserExistsAsync(string token, int benutzernummer, string kdnr, string email) {
            this.UserExistsAsync(token, benutzernummer, kdnr, email, null);
        }
        
        public void UserExistsAsync(string token, int benutzernummer, string kdnr, string email, object userState) {
            if ((this.UserExistsOperationCompleted == null)) {
                this.UserExistsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnUserExistsOperationCompleted);
            }
            this.InvokeAsync("UserExists", new object[] {
                        token,
                        benutzernummer,
                        kdnr,
                        email}, this.UserExistsOperationCompleted, userState);
        }
        
        private void OnUserExistsOperationCompleted(object arg) {
            if ((this.UserExistsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.UserExistsCompleted(this, new UserExistsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.aboservice.example/tblAbonnements", RequestNamespace="http://www.aboservice.example", ResponseNamespace="http://www.aboservice.example", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string tblAbonnements(int Nutzerkennung, string sPW, string sProduktKuerzel, System.DateTime dtAbonniertAm, System.DateTime dtAbonniertZum, string sBemerkung, double dblPreis, string sZahlungsweise, int iPFLAbrechnung) {
            object[] results = this.Invoke("tblAbonnements", new object[] {
                        Nutzerkennung,
                        sPW,
                        sProduktKuerzel,
                        dtAbonniertAm,
                        dtAbonniertZum,
                        sBemerkung,
                        dblPreis,
                        sZahlungsweise,
                        iPFLAbrechnung});
            return ((string)(results[0]));
        }
        
        public void tblAbonnementsAsync(int Nutzerkennung, string sPW, string sProduktKuerzel, System.DateTime dtAbonniertAm, System.DateTime dtAbonniertZum, string sBemerkung, double dblPreis, string sZahlungsweise, int iPFLAbrechnung) {
            this.tblAbonnementsAsync(Nutzerkennung, sPW, sProduktKuerzel, dtAbonniertAm, dtAbonniertZum, sBemerkung, dblPreis, sZahlungsweise, iPFLAbrechnung, null);
        }
        
        public void tblAbonnementsAsync(int Nutzerkennung, string sPW, string sProduktKuerzel, System.DateTime dtAbonniertAm, System.DateTime dtAbonniertZum, string sBemerkung, double dblPreis, string sZahlungsweise, int iPFLAbrechnung, object userState) {
            if ((this.tblAbonnementsOperationCompleted == null)) {
                this.tblAbonnementsOperationCompleted = new System.Threading.SendOrPostCallback(this.OntblAbonnementsOperationCompleted);
            }
            this.InvokeAsync("tblAbonnements", new object[] {
                        Nutzerkennung,
                        sPW,
                        sProduktKuerzel,
                        dtAbonniertAm,
                        dtAbonniertZum,
                        sBemerkung,
                        dblPreis,
                        sZahlungsweise,
                        iPFLAbrechnung}, this.tblAbonnementsOperationCompleted, userState);
        }
        
        private void OntblAbonnementsOperationCompleted(object arg) {
            if ((this.tblAbonnementsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.tblAbonnementsCompleted(this, new tblAbonnementsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.aboservice.example/BenutzernameSpeichern", RequestNamespace="http://www.aboservice.example", ResponseNamespace="http://www.aboservice.example", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string BenutzernameSpeichern(int Nutzerkennung, string sPW, string benutzername) {
            object[] results = this.Invoke("BenutzernameSpeichern", new object[] {
                        Nutzerkennung,
                        sPW,
                        benutzername});
            return ((string)(results[0]));
        }
        
        public void BenutzernameSpeichernAsync(int Nutzerkennung, string sPW, string benutzername) {
            this.BenutzernameSpeichernAsync(Nutzerkennung, sPW, benutzername, null);
        }
        
        public void BenutzernameSpeichernAsync(int Nutzerkennung, string sPW, string benutzername, object userState) {
            if ((this.BenutzernameSpeichernOperationCompleted == null)) {
                this.BenutzernameSpeichernOperationCompleted = new System.Threading.SendOrPostCallback(this.OnBenutzernameSpeichernOperationCompleted);
            }
            this.InvokeAsync("BenutzernameSpeichern", new object[] {
                        Nutzerkennung,
                        sPW,
                        benutzername}, this.BenutzernameSpeichernOperationCompleted, userState);
        }
        
        private void OnBenutzernameSpeichernOperationCompleted(object arg) {
            if ((this.BenutzernameSpeichernCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.BenutzernameSpeichernCompleted(this, new BenutzernameSpeichernCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.aboservice.example/Benutzername", RequestNamespace="http://www.aboservice.example", ResponseNamespace="http://www.aboservice.example", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string Benutzername(int Nutzerkennung, string sPW) {
            object[] results = this.Invoke("Benutzername", new object[] {
                        Nutzerkennung,
                        sPW});
            return ((string)(results[0]));
        }
        
        public void BenutzernameAsync(int Nutzerkennung, string sPW) {
            this.BenutzernameAsync(Nutzerkennung, sPW, null);
        }
        
        public void BenutzernameAsync(int Nutzerkennung, string sPW, object userState) {
            if ((this.BenutzernameOperationCompleted == null)) {
                this.BenutzernameOperationCompleted = new System.Threading.SendOrPostCallback(this.OnBenutzernameOperationCompleted);
            }
            this.InvokeAsync("Benutzername", new object[] {
                        Nutzerkennung,
                        sPW}, this.BenutzernameOperationCompleted, userState);
        }
        
        private void OnBenutzernameOperationCompleted(object arg) {
            if ((this.BenutzernameCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.BenutzernameCompleted(this, new BenutzernameCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.aboservice.example/BenutzernameInKanzleiVorhanden", RequestNamespace="http://www.aboservice.example", ResponseNamespace="http://www.aboservice.example", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string BenutzernameInKanzleiVorhanden(string benutzername, string kdnr, int Nutzerkennung) {
            object[] results = this.Invoke("BenutzernameInKanzleiVorhanden", new object[] {
                        benutzername,
                        kdnr,
                        Nutzerkennung});
            return ((string)(results[0]));
        }
        
        public void BenutzernameInKanzleiVorhandenAsync(string benutzername, string kdnr, int Nutzerkennung) {
            this.BenutzernameInKanzleiVorhandenAsync(benutzername, kdnr, Nutzerkennung, null);
        }
        
        public void BenutzernameInKanzleiVorhandenAsync(string benutzername, string kdnr, int Nutzerkennung, object userState) {
            if ((this.BenutzernameInKanzleiVorhandenOperationCompleted == null)) {
                this.BenutzernameInKanzleiVorhandenOperationCompleted = new System.Threading.SendOrPostCallback(this.OnBenutzernameInKanzleiVorhandenOperationCompleted);
            }
            this.InvokeAsync("BenutzernameInKanzleiVorhanden", new object[] {
                        benutzername,
                        kdnr,
                        Nutzerkennung}, this.BenutzernameInKanzleiVorhandenOperationCompleted, userState);
        }
        
        private void OnBenutzernameInKanzleiVorhandenOperationCompleted(object arg) {
            if ((this.BenutzernameInKanzleiVorhandenCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.BenutzernameInKanzleiVorhandenCompleted(this, new BenutzernameInKanzleiVorhandenCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.aboservice.example/IstPasswortGueltig", RequestNamespace="http://www.aboservice.example", ResponseNamespace="http://www.aboservice.example", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string IstPasswortGueltig(int Nutzerkennung, string passwort) {
            object[] results = this.Invoke("IstPasswortGueltig", new object[] {
                        Nutzerkennung,
                        passwort});
            return ((string)(results[0]));
        }
        
        public void IstPasswortGueltigAsync(int Nutzerkennung, string passwort) {
            this.IstPasswortGueltigAsync(Nutzerkennung, passwort, null);
        }
        
        public void IstPasswortGueltigAsync(int Nutzerkennung, string passwort, object userState) {
            if ((this.IstPasswortGueltigOperationCompleted == null)) {
                this.IstPasswortGueltigOperationCompleted = new System.Threading.SendOrPostCallback(this.OnIstPasswortGueltigOperationCompleted);
            }
            this.InvokeAsync("IstPasswortGueltig", new object[] {
                        Nutzerkennung,
                        passwort}, this.IstPasswortGueltigOperationCompleted, userState);
        }
        
        private void OnIstPasswortGueltigOperationCompleted(object arg) {
            if ((this.IstPasswortGueltigCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.IstPasswortGueltigCompleted(this, new IstPasswortGueltigCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.aboservice.example/IstBenutzernameGueltig", RequestNamespace="http://www.aboservice.example", ResponseNamespace="http://www.aboservice.example", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string IstBenutzernameGueltig(string benutzername, int Nutzerkennung) {
            object[] results = this.Invoke("IstBenutzernameGueltig", new object[] {
                        benutzername,
                        Nutzerkennung});
            return ((string)(results[0]));
        }
        
        public void IstBenutzernameGueltigAsync(string benutzername, int Nutzerkennung) {
            this.IstBenutzernameGueltigAsync(benutzername, Nutzerkennung, null);
        }
        
        public void IstBenutzernameGueltigAsync(string benutzername, int Nutzerkennung, object userState) {
            if ((this.IstBenutzernameGueltigOperationCompleted == null)) {
                this.IstBenutzernameGueltigOperationCompleted = new System.Threading.SendOrPostCallback(this.OnIstBenutzernameGueltigOperationCompleted);
            }
            this.InvokeAsync("IstBenutzernameGueltig", new object[] {
                        benutzername,
                        Nutzerkennung}, this.IstBenutzernameGueltigOperationCompleted, userState);
        }
        
        private void OnIstBenutzernameGueltigOperationCompleted(object arg) {
            if ((this.IstBenutzernameGueltigCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.IstBenutzernameGueltigCompleted(this, new IstBenutzernameGueltigCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.aboservice.example/ohne_ungueltige_zeichen", RequestNamespace="http://www.aboservice.example", ResponseNamespace="http://www.aboservice.example", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string ohne_ungueltige_zeichen(ref string text) {
            object[] results = this.Invoke("ohne_ungueltige_zeichen", new object[] {
                        text});
            text = ((string)(results[1]));
            return ((string)(results[0]));
        }
        
        public void ohne_ungueltige_zeichenAsync(string text) {
            this.ohne_ungueltige_zeichenAsync(text, null);
        }
        
        public void ohne_ungueltige_zeichenAsync(string text, object userState) {
            if ((this.ohne_ungueltige_zeichenOperationCompleted == null)) {
                this.ohne_ungueltige_zeichenOperationCompleted = new System.Threading.SendOrPostCallback(this.Onohne_ungueltige_zeichenOperationCompleted);
            }
            this.InvokeAsync("ohne_ungueltige_zeichen", new object[] {
                        text}, this.ohne_ungueltige_zeichenOperationCompleted, userState);
        }
        
        private void Onohne_ungueltige_zeichenOperationCompleted(object arg) {
            if ((this.ohne_ungueltige_zeichenCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ohne_ungueltige_zeichenCompleted(this, new ohne_ungueltige_zeichenCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.aboservice.example/jurion_zugangsdaten", RequestNamespace="http://www.aboservice.example", ResponseNamespace="http://www.aboservice.example", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string jurion_zugangsdaten(int Nutzerkennung, string sPW, int aktion) {
            object[] results = this.Invoke("jurion_zugangsdaten", new object[] {
                        Nutzerkennung,
                        sPW,
                        aktion});
            return ((string)(results[0]));
        }
        
        public void jurion_zugangsdatenAsync(int Nutzerkennung, string sPW, int aktion) {
            this.jurion_zugangsdatenAsync(Nutzerkennung, sPW, aktion, null);
        }
        
        public void jurion_zugangsdatenAsync(int Nutzerkennung, string sPW, int aktion, object userState) {
            if ((this.jurion_zugangsdatenOperationCompleted == null)) {
                this.jurion_zugangsdatenOperationCompleted = new System.Threading.SendOrPostCallback(this.Onjurion_zugangsdatenOperationCompleted);
            }
            this.InvokeAsync("jurion_zugangsdaten", new object[] {
                        Nutzerkennung,
                        sPW,
                        aktion}, this.jurion_zugangsdatenOperationCompleted, userState);
        }
        
        private void Onjurion_zugangsdatenOperationCompleted(object arg) {
            if ((this.jurion_zugangsdatenCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.jurion_zugangsdatenCompleted(this, new jurion_zugangsdatenCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.aboservice.example/LeseBenutzerdatenAusEmaiOderNutzernummerTest", RequestNamespace="http://www.aboservice.example", ResponseNamespace="http://www.aboservice.example", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string LeseBenutzerdatenAusEmaiOderNutzernummerTest(string sNutzerNr_oder_email, string sKdNr, string sPW, string sProduktKuerzel) {
            object[] results = this.Invoke("LeseBenutzerdatenAusEmaiOderNutzernummerTest", new object[] {
                        sNutzerNr_oder_email,
                        sKdNr,
                        sPW,
                        sProduktKuerzel});
            return ((string)(results[0]));
        }
        
        public void LeseBenutzerdatenAusEmaiOderNutzernummerTestAsync(string sNutzerNr_oder_email, string sKdNr, string sPW, string sProduktKuerzel) {
            this.LeseBenutzerdatenAusEmaiOderNutzernummerTestAsync(sNutzerNr_oder_email, sKdNr, sPW, sProduktKuerzel, null);
        }
        
        public void LeseBenutzerdatenAusEmaiOderNutzernummerTestAsync(string sNutzerNr_oder_email, string sKdNr, string sPW, string sProduktKuerzel, object userState) {
            if ((this.LeseBenutzerdatenAusEmaiOderNutzernummerTestOperationCompleted == null)) {
                this.LeseBenutzerdatenAusEmaiOderNutzernummerTestOperationCompleted = new System.Threading.SendOrPostCallback(this.OnLeseBenutzerdatenAusEmaiOderNutzernummerTestOperationCompleted);
            }
            this.InvokeAsync("LeseBenutzerdatenAusEmaiOderNutzernummerTest", new object[] {
                        sNutzerNr_oder_email,
                        sKdNr,
                        sPW,
                        sProduktKuerzel}, this.LeseBenutzerdatenAusEmaiOderNutzernummerTestOperationCompleted, userState);
        }
        
        private void OnLeseBenutzerdatenAusEmaiOderNutzernummerTestOperationCompleted(object arg) {
            if ((this.LeseBenutzerdatenAusEmaiOderNutzernummerTestCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.LeseBenutzerdatenAusEmaiOderNutzernummerTestCompleted(this, new LeseBenutzerdatenAusEmaiOderNutzernummerTestCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.aboservice.example/GeraetLoeschen", RequestNamespace="http://www.aboservice.example", ResponseNamespace="http://www.aboservice.example", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GeraetLoeschen(int mitgliedid, string pw, string geraeteid, string produkt) {
            object[] results = this.Invoke("GeraetLoeschen", new object[] {
                        mitgliedid,
                        pw,
                        geraeteid,
                        produkt});
            return ((string)(results[0]));
        }
        
        public void GeraetLoeschenAsync(int mitgliedid, string pw, string geraeteid, string produkt) {
            this.GeraetLoeschenAsync(mitgliedid, pw, geraeteid, produkt, null);
        }
        
        public void GeraetLoeschenAsync(int mitgliedid, string pw, string geraeteid, string produkt, object userState) {
            if ((this.GeraetLoeschenOperationCompleted == null)) {
                this.GeraetLoeschenOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGeraetLoeschenOperationCompleted);
            }
            this.InvokeAsync("GeraetLoeschen", new object[] {
                        mitgliedid,
                        pw,
                        geraeteid,
                        produkt}, this.GeraetLoeschenOperationCompleted, userState);
        }
        
        private void OnGeraetLoeschenOperationCompleted(object arg) {
            if ((this.GeraetLoeschenCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GeraetLoeschenCompleted(this, new GeraetLoeschenCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.aboservice.example/GeraetUeberschreiben", RequestNamespace="http://www.aboservice.example", ResponseNamespace="http://www.aboservice.example", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GeraetUeberschreiben(int mitgliedid, string pw, string geraeteidAlt, string geraeteidNeu, string geraetenameNeu, string geraetetypNeu, string produkt) {
            object[] results = this.Invoke("GeraetUeberschreiben", new object[] {
                        mitgliedid,
                        pw,
                        geraeteidAlt,
                        geraeteidNeu,
                        geraetenameNeu,
                        geraetetypNeu,
                        produkt});
            return ((string)(results[0]));
        }
        
        public void GeraetUeberschreibenAsync(int mitgliedid, string pw, string geraeteidAlt, string geraeteidNeu, string geraetenameNeu, string geraetetypNeu, string produkt) {
            this.GeraetUeberschreibenAsync(mitgliedid, pw, geraeteidAlt, geraeteidNeu, geraetenameNeu, geraetetypNeu, produkt, null);
        }
        
        public void GeraetUeberschreibenAsync(int mitgliedid, string pw, string geraeteidAlt, string geraeteidNeu, string geraetenameNeu, string geraetetypNeu, string produkt, object userState) {
            if ((this.GeraetUeberschreibenOperationCompleted == null)) {
                this.GeraetUeberschreibenOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGeraetUeberschreibenOperationCompleted);
            }
            this.InvokeAsync("GeraetUeberschreiben", new object[] {
                        mitgliedid,
                        pw,
                        geraeteidAlt,
                        geraeteidNeu,
                        geraetenameNeu,
                        geraetetypNeu,
                        produkt}, this.GeraetUeberschreibenOperationCompleted, userState);
        }
        
        private void OnGeraetUeberschreibenOperationCompleted(object arg) {
            if ((this.GeraetUeberschreibenCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GeraetUeberschreibenCompleted(this, new GeraetUeberschreibenCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.aboservice.example/DatenpoolLoeschenA", RequestNamespace="http://www.aboservice.example", ResponseNamespace="http://www.aboservice.example", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string DatenpoolLoeschenA(string kdnr, int mitgliedid, string pw, string DatenpoolKuerzel) {
            object[] results = this.Invoke("DatenpoolLoeschenA", new object[] {
                        kdnr,
                        mitgliedid,
                        pw,
                        DatenpoolKuerzel});
            return ((string)(results[0]));
        }
        
        public void DatenpoolLoeschenAAsync(string kdnr, int mitgliedid, string pw, string DatenpoolKuerzel) {
            this.DatenpoolLoeschenAAsync(kdnr, mitgliedid, pw, DatenpoolKuerzel, null);
        }
        
        public void DatenpoolLoeschenAAsync(string kdnr, int mitgliedid, string pw, string DatenpoolKuerzel, object userState) {
            if ((this.DatenpoolLoeschenAOperationCompleted == null)) {
                this.DatenpoolLoeschenAOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDatenpoolLoeschenAOperationCompleted);
            }
            this.InvokeAsync("DatenpoolLoeschenA", new object[] {
                        kdnr,
                        mitgliedid,
                        pw,
                        DatenpoolKuerzel}, this.DatenpoolLoeschenAOperationCompleted, userState);
        }
        
        private void OnDatenpoolLoeschenAOperationCompleted(object arg) {
            if ((this.DatenpoolLoeschenACompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.DatenpoolLoeschenACompleted(this, new DatenpoolLoeschenACompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.aboservice.example/DatenpoolLoeschen", RequestNamespace="http://www.aboservice.example", ResponseNamespace="http://www.aboservice.example", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string DatenpoolLoeschen(string kdnr, int mitgliedid, string pw, string DatenpoolName) {
            object[] results = this.Invoke("DatenpoolLoeschen", new object[] {
                        kdnr,
                        mitgliedid,
                        pw,
                        DatenpoolName});
            return ((string)(results[0]));
        }
        
        public void DatenpoolLoeschenAsync(string kdnr, int mitgliedid, string pw, string DatenpoolName) {
            this.DatenpoolLoeschenAsync(kdnr, mitgliedid, pw, DatenpoolName, null);
        }
        
        public void DatenpoolLoeschenAsync(string kdnr, int mitgliedid, string pw, string DatenpoolName, object userState) {
            if ((this.DatenpoolLoeschenOperationCompleted == null)) {
                this.DatenpoolLoeschenOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDatenpoolLoeschenOperationCompleted);
            }
            this.InvokeAsync("DatenpoolLoeschen", new object[] {
                        kdnr,
                        mitgliedid,
                        pw,
                        DatenpoolName}, this.DatenpoolLoeschenOperationCompleted, userState);
        }
        
        private void OnDatenpoolLoeschenOperationCompleted(object arg) {
            if ((this.DatenpoolLoeschenCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.DatenpoolLoeschenCompleted(this, new DatenpoolLoeschenCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.aboservice.example/DatenpoolRegistrierungA", RequestNamespace="http://www.aboservice.example", ResponseNamespace="http://www.aboservice.example", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string DatenpoolRegistrierungA(string kdnr, int mitgliedid, string pw, string DatenpoolName, string DatenpoolKuerzel) {
            object[] results = this.Invoke("DatenpoolRegistrierungA", new object[] {
                        kdnr,
                        mitgliedid,
                        pw,
                        DatenpoolName,
                        DatenpoolKuerzel});
            return ((string)(results[0]));
        }
        
        public void DatenpoolRegistrierungAAsync(string kdnr, int mitgliedid, string pw, string DatenpoolName, string DatenpoolKuerzel) {
            this.DatenpoolRegistrierungAAsync(kdnr, mitgliedid, pw, DatenpoolName, DatenpoolKuerzel, null);
        }
        
        public void DatenpoolRegistrierungAAsync(string kdnr, int mitgliedid, string pw, string DatenpoolName, string DatenpoolKuerzel, object userState) {
            if ((this.DatenpoolRegistrierungAOperationCompleted == null)) {
                this.DatenpoolRegistrierungAOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDatenpoolRegistrierungAOperationCompleted);
            }
            this.InvokeAsync("DatenpoolRegistrierungA", new object[] {
                        kdnr,
                        mitgliedid,
                        pw,
                        DatenpoolName,
                        DatenpoolKuerzel}, this.DatenpoolRegistrierungAOperationCompleted, userState);
        }
        
        private void OnDatenpoolRegistrierungAOperationCompleted(object arg) {
            if ((this.DatenpoolRegistrierungACompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.DatenpoolRegistrierungACompleted(this, new DatenpoolRegistrierungACompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
        
        private bool IsLocalFileSystemWebService(string url) {
            if (((url == null) 
                        || (url == string.Empty))) {
                return false;
            }
            System.Uri wsUri = new System.Uri(url);
            if (((wsUri.Port >= 1024) 
                        && (string.Compare(wsUri.Host, "localHost", System.StringComparison.OrdinalIgnoreCase) == 0))) {
                return true;
            }
            return false;
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void DatenpoolRegistrierungCompletedEventHandler(object sender, DatenpoolRegistrierungCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class DatenpoolRegistrierungCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal DatenpoolRegistrierungCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public string Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void DeSync_SchluesselCompletedEventHandler(object sender, DeSync_SchluesselCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class DeSync_SchluesselCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal DeSync_SchluesselCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public string Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void DeSync_NachrichtCompletedEventHandler(object sender, DeSync_NachrichtCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class DeSync_NachrichtCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal DeSync_NachrichtCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public string Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void ProduktAktivierungCompletedEventHandler(object sender, ProduktAktivierungCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class ProduktAktivierungCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal ProduktAktivierungCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public string Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void IstTestKdNrCompletedEventHandler(object sender, IstTestKdNrCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class IstTestKdNrCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal IstTestKdNrCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public bool Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((bool)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void NeueKundennummerCompletedEventHandler(object sender, NeueKundennummerCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class NeueKundennummerCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal NeueKundennummerCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public int Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((int)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void seitenberechtigungCompletedEventHandler(object sender, seitenberechtigungCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class seitenberechtigungCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal seitenberechtigungCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public bool Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((bool)(this.results[0]));
            }
        }
        
        /// <remarks/>
        public string ausgabe {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[1]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void PasswortVergessenCompletedEventHandler(object sender, PasswortVergessenCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class PasswortVergessenCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal PasswortVergessenCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public string Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void LeseKommentarDatenCompletedEventHandler(object sender, LeseKommentarDatenCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class LeseKommentarDatenCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal LeseKommentarDatenCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public string Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void LeseWebakteInfosCompletedEventHandler(object sender, LeseWebakteInfosCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class LeseWebakteInfosCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal LeseWebakteInfosCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public string Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void InterneEmailLoginCompletedEventHandler(object sender, InterneEmailLoginCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class InterneEmailLoginCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal InterneEmailLoginCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public string Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void KundenInfoCompletedEventHandler(object sender, KundenInfoCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class KundenInfoCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal KundenInfoCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public string Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void DASDAPPListeCompletedEventHandler(object sender, DASDAPPListeCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class DASDAPPListeCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal DASDAPPListeCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public string Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void DASDAPPCompletedEventHandler(object sender, DASDAPPCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class DASDAPPCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal DASDAPPCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public string Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void DASDVIEWABOCompletedEventHandler(object sender, DASDVIEWABOCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class DASDVIEWABOCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal DASDVIEWABOCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public string Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void SetzeWeitereAboEinstellungCompletedEventHandler(object sender, SetzeWeitereAboEinstellungCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class SetzeWeitereAboEinstellungCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal SetzeWeitereAboEinstellungCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public string Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void LeseProduktInfosAltCompletedEventHandler(object sender, LeseProduktInfosAltCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class LeseProduktInfosAltCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal LeseProduktInfosAltCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public string Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void LeseProduktInfosCompletedEventHandler(object sender, LeseProduktInfosCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class LeseProduktInfosCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal LeseProduktInfosCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public string Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void AbonnementEntfernenCompletedEventHandler(object sender, AbonnementEntfernenCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class AbonnementEntfernenCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal AbonnementEntfernenCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public string Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void ProduktAbonnierenUndAktivierenAnderenNutzerCompletedEventHandler(object sender, ProduktAbonnierenUndAktivierenAnderenNutzerCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class ProduktAbonnierenUndAktivierenAnderenNutzerCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal ProduktAbonnierenUndAktivierenAnderenNutzerCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public string Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void ProduktAbonnierenUndAktivierenAnderenNutzerMultiLizCompletedEventHandler(object sender, ProduktAbonnierenUndAktivierenAnderenNutzerMultiLizCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class ProduktAbonnierenUndAktivierenAnderenNutzerMultiLizCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal ProduktAbonnierenUndAktivierenAnderenNutzerMultiLizCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public string Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void AnzahlAbosCompletedEventHandler(object sender, AnzahlAbosCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class AnzahlAbosCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal AnzahlAbosCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public string Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void AnzahlAktivierungenCompletedEventHandler(object sender, AnzahlAktivierungenCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class AnzahlAktivierungenCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal AnzahlAktivierungenCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public string Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void EMailKontoACompletedEventHandler(object sender, EMailKontoACompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class EMailKontoACompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal EMailKontoACompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public string Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void EMailKontoCompletedEventHandler(object sender, EMailKontoCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class EMailKontoCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal EMailKontoCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public string Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void gueltiger_benutzernameCompletedEventHandler(object sender, gueltiger_benutzernameCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class gueltiger_benutzernameCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal gueltiger_benutzernameCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public string Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void PasswortAendernCompletedEventHandler(object sender, PasswortAendernCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class PasswortAendernCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal PasswortAendernCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public string Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void ProduktAbonnierenUndAktivierenErweitertCompletedEventHandler(object sender, ProduktAbonnierenUndAktivierenErweitertCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class ProduktAbonnierenUndAktivierenErweitertCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal ProduktAbonnierenUndAktivierenErweitertCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public string Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void ProduktAbonnierenUndAktivierenCompletedEventHandler(object sender, ProduktAbonnierenUndAktivierenCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class ProduktAbonnierenUndAktivierenCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal ProduktAbonnierenUndAktivierenCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public string Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void ProduktAbonnierenUndAktivierenMultiLizCompletedEventHandler(object sender, ProduktAbonnierenUndAktivierenMultiLizCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class ProduktAbonnierenUndAktivierenMultiLizCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal ProduktAbonnierenUndAktivierenMultiLizCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public string Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void JurionRegistrierungCompletedEventHandler(object sender, JurionRegistrierungCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class JurionRegistrierungCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal JurionRegistrierungCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public bool Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((bool)(this.results[0]));
            }
        }
        
        /// <remarks/>
        public int fehler_nr {
            get {
                this.RaiseExceptionIfNecessary();
                return ((int)(this.results[1]));
            }
        }
        
        /// <remarks/>
        public string fehler_meldung {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[2]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void LeseNutzerInfosCompletedEventHandler(object sender, LeseNutzerInfosCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class LeseNutzerInfosCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal LeseNutzerInfosCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public string Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void LeseNutzerInfosMitKdNrCompletedEventHandler(object sender, LeseNutzerInfosMitKdNrCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class LeseNutzerInfosMitKdNrCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal LeseNutzerInfosMitKdNrCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public string Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void LeseNutzerInfosMitKdNrErweitert2CompletedEventHandler(object sender, LeseNutzerInfosMitKdNrErweitert2CompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class LeseNutzerInfosMitKdNrErweitert2CompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal LeseNutzerInfosMitKdNrErweitert2CompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public string Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void LeseNutzerInfosMitKdNrErweitertCompletedEventHandler(object sender, LeseNutzerInfosMitKdNrErweitertCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class LeseNutzerInfosMitKdNrErweitertCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal LeseNutzerInfosMitKdNrErweitertCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public string Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void AboStatusKundeCompletedEventHandler(object sender, AboStatusKundeCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class AboStatusKundeCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal AboStatusKundeCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public string Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void AlleNutzerInfosCompletedEventHandler(object sender, AlleNutzerInfosCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class AlleNutzerInfosCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal AlleNutzerInfosCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public string Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void AlleNutzerInfosOhneBilddatenCompletedEventHandler(object sender, AlleNutzerInfosOhneBilddatenCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class AlleNutzerInfosOhneBilddatenCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal AlleNutzerInfosOhneBilddatenCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public string Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void AlleNutzerInfosErweitert2CompletedEventHandler(object sender, AlleNutzerInfosErweitert2CompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class AlleNutzerInfosErweitert2CompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal AlleNutzerInfosErweitert2CompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public string Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void AlleNutzerInfosErweitertCompletedEventHandler(object sender, AlleNutzerInfosErweitertCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class AlleNutzerInfosErweitertCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal AlleNutzerInfosErweitertCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public string Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void IstDeSyncAktivErweitertCompletedEventHandler(object sender, IstDeSyncAktivErweitertCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class IstDeSyncAktivErweitertCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal IstDeSyncAktivErweitertCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public string Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void IstDeSyncAktivCompletedEventHandler(object sender, IstDeSyncAktivCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class IstDeSyncAktivCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal IstDeSyncAktivCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public string Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void IstProduktAktivErweitertCompletedEventHandler(object sender, IstProduktAktivErweitertCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class IstProduktAktivErweitertCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal IstProduktAktivErweitertCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public string Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void IstProduktAktivCompletedEventHandler(object sender, IstProduktAktivCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class IstProduktAktivCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal IstProduktAktivCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public string Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void IstProduktAbonniertMultiLizCompletedEventHandler(object sender, IstProduktAbonniertMultiLizCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class IstProduktAbonniertMultiLizCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal IstProduktAbonniertMultiLizCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public string Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void IstProduktAbonniertCompletedEventHandler(object sender, IstProduktAbonniertCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class IstProduktAbonniertCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal IstProduktAbonniertCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public string Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void SetzeKommRechtCompletedEventHandler(object sender, SetzeKommRechtCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class SetzeKommRechtCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal SetzeKommRechtCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public string Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void SetzeKommKdNrnCompletedEventHandler(object sender, SetzeKommKdNrnCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class SetzeKommKdNrnCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal SetzeKommKdNrnCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public string Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void LeseKommInfosCompletedEventHandler(object sender, LeseKommInfosCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class LeseKommInfosCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal LeseKommInfosCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public string Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void checkDG2WSAVersionInfosCompletedEventHandler(object sender, checkDG2WSAVersionInfosCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class checkDG2WSAVersionInfosCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal checkDG2WSAVersionInfosCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public string Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void DeSyncACompletedEventHandler(object sender, DeSyncACompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class DeSyncACompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal DeSyncACompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public string Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void DeSyncCompletedEventHandler(object sender, DeSyncCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class DeSyncCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal DeSyncCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public string Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void setDG2WSAVersionInfosCompletedEventHandler(object sender, setDG2WSAVersionInfosCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class setDG2WSAVersionInfosCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal setDG2WSAVersionInfosCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public bool Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((bool)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void GetTokenCompletedEventHandler(object sender, GetTokenCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class GetTokenCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal GetTokenCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public string Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void GetUserinfoByTokenCompletedEventHandler(object sender, GetUserinfoByTokenCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class GetUserinfoByTokenCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal GetUserinfoByTokenCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public string Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void UserExistsCompletedEventHandler(object sender, UserExistsCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class UserExistsCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal UserExistsCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public string Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void tblAbonnementsCompletedEventHandler(object sender, tblAbonnementsCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class tblAbonnementsCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal tblAbonnementsCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public string Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void BenutzernameSpeichernCompletedEventHandler(object sender, BenutzernameSpeichernCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class BenutzernameSpeichernCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal BenutzernameSpeichernCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public string Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void BenutzernameCompletedEventHandler(object sender, BenutzernameCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class BenutzernameCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal BenutzernameCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public string Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void BenutzernameInKanzleiVorhandenCompletedEventHandler(object sender, BenutzernameInKanzleiVorhandenCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class BenutzernameInKanzleiVorhandenCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal BenutzernameInKanzleiVorhandenCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public string Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void IstPasswortGueltigCompletedEventHandler(object sender, IstPasswortGueltigCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class IstPasswortGueltigCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal IstPasswortGueltigCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public string Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void IstBenutzernameGueltigCompletedEventHandler(object sender, IstBenutzernameGueltigCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class IstBenutzernameGueltigCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal IstBenutzernameGueltigCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public string Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void ohne_ungueltige_zeichenCompletedEventHandler(object sender, ohne_ungueltige_zeichenCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class ohne_ungueltige_zeichenCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal ohne_ungueltige_zeichenCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public string Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
        
        /// <remarks/>
        public string text {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[1]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void jurion_zugangsdatenCompletedEventHandler(object sender, jurion_zugangsdatenCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class jurion_zugangsdatenCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal jurion_zugangsdatenCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public string Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void LeseBenutzerdatenAusEmaiOderNutzernummerTestCompletedEventHandler(object sender, LeseBenutzerdatenAusEmaiOderNutzernummerTestCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class LeseBenutzerdatenAusEmaiOderNutzernummerTestCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal LeseBenutzerdatenAusEmaiOderNutzernummerTestCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public string Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void GeraetLoeschenCompletedEventHandler(object sender, GeraetLoeschenCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class GeraetLoeschenCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal GeraetLoeschenCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public string Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void GeraetUeberschreibenCompletedEventHandler(object sender, GeraetUeberschreibenCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class GeraetUeberschreibenCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal GeraetUeberschreibenCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public string Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void DatenpoolLoeschenACompletedEventHandler(object sender, DatenpoolLoeschenACompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class DatenpoolLoeschenACompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal DatenpoolLoeschenACompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public string Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void DatenpoolLoeschenCompletedEventHandler(object sender, DatenpoolLoeschenCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class DatenpoolLoeschenCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal DatenpoolLoeschenCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public string Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    public delegate void DatenpoolRegistrierungACompletedEventHandler(object sender, DatenpoolRegistrierungACompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.4084.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class DatenpoolRegistrierungACompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal DatenpoolRegistrierungACompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public string Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
}

#pragma warning restore 1591
