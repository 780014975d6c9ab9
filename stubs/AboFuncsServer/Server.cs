// Stand-in for the licence and user web service (abo_funcs): a small SOAP 1.1 server on 127.0.0.1.
// It answers every licence, subscription and activation question with a refusal (not subscribed,
// not active, device not registered, subscribing not possible, no user holding a product) and user
// questions from its start data. Operations it does not know are answered with a SOAP fault.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace AboFuncsServer
{
    public class Server : IDisposable
    {
        private static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly XNamespace Service = "http://www.aboservice.example";

        private static readonly string[] UserKeys = { "Nutzerkennung", "Nutzerkennung_oder_Email", "mitgliedid", "Eigene_Nutzerkennung" };
        private static readonly string[] PasswordKeys = { "sPW", "pw", "sPwd", "sEigenes_PW" };

        private static readonly string[] Known = {
            "BenutzernameInKanzleiVorhanden", "InterneEmailLogin", "AlleNutzerInfos", "AlleNutzerInfosErweitert", "AlleNutzerInfosErweitert2",
            "AlleNutzerInfosOhneBilddaten", "LeseNutzerInfos", "LeseNutzerInfosMitKdNr", "LeseNutzerInfosMitKdNrErweitert",
            "LeseNutzerInfosMitKdNrErweitert2", "GeraetLoeschen", "LeseProduktInfos", "LeseProduktInfosAlt", "IstProduktAbonniert",
            "IstProduktAbonniertMultiLiz", "IstProduktAktiv", "IstProduktAktivErweitert", "IstDeSyncAktiv", "IstDeSyncAktivErweitert",
            "AnzahlAbos", "AnzahlAktivierungen", "AboStatusKunde", "ProduktAbonnierenUndAktivieren", "ProduktAbonnierenUndAktivierenMultiLiz",
            "ProduktAbonnierenUndAktivierenErweitert", "ProduktAbonnierenUndAktivierenAnderenNutzer",
            "ProduktAbonnierenUndAktivierenAnderenNutzerMultiLiz", "ProduktAktivierung" };

        private readonly StartData data;
        private readonly HttpListener listener = new HttpListener();
        private Thread thread;

        public string Url { get; private set; }

        public Server(StartData data, int port)
        {
            this.data = data;
            Url = "http://127.0.0.1:" + port + "/abo_funcs.asmx";
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        }

        public void Start()
        {
            listener.Start();
            thread = new Thread(Serve) { IsBackground = true, Name = "AboFuncsServer" };
            thread.Start();
        }

        public void Dispose()
        {
            if (listener.IsListening)
                listener.Stop();
            listener.Close();
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            string body;
            int status = 200;
            try
            {
                XElement request;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    request = XElement.Parse(reader.ReadToEnd()).Element(Soap + "Body").Elements().First();
                string operation = request.Name.LocalName;
                // the client's parameter names differ in case between operations (Nutzerkennung, nutzerkennung)
                Func<string, string> arg = name => (string)request.Elements().FirstOrDefault(e => string.Equals(e.Name.LocalName, name, StringComparison.OrdinalIgnoreCase)) ?? "";
                Func<string[], string> firstArg = names => names.Select(arg).FirstOrDefault(v => v != "") ?? "";
                string result = Answer(operation, arg, firstArg(UserKeys), firstArg(PasswordKeys));
                body = new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", Soap),
                    new XElement(Soap + "Body",
                        new XElement(Service + (operation + "Response"),
                            new XElement(Service + (operation + "Result"), result)))).ToString(SaveOptions.DisableFormatting);
            }
            catch (Exception e)
            {
                status = 500;
                body = new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", Soap),
                    new XElement(Soap + "Body",
                        new XElement(Soap + "Fault",
                            new XElement("faultcode", "soap:Server"),
                            new XElement("faultstring", e.Message)))).ToString(SaveOptions.DisableFormatting);
            }
            byte[] bytes = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?>" + body);
            context.Response.StatusCode = status;
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        /// <summary>
        /// The text the operation returns. Every answer is an ANTWORT document with FEHLER_CODE
        /// (0 = no error) and FEHLER_TEXT.
        /// </summary>
        private string Answer(string operation, Func<string, string> arg, string userId, string password)
        {
            if (!Known.Contains(operation))
                throw new NotSupportedException("The stand-in does not answer " + operation + ".");
            switch (operation)
            {
                case "BenutzernameInKanzleiVorhanden":
                    {
                        bool present = data.Root.Elements("KUNDE")
                            .Where(k => ((string)k.Element("KDNR") ?? "").Trim() == arg("kdnr").Trim())
                            .Elements("BENUTZER")
                            .Any(u => ((string)u.Element("BENUTZERNR") ?? "").Trim() == arg("Nutzerkennung").Trim()
                                   && string.Equals(((string)u.Element("BENUTZERNAME") ?? "").Trim(), arg("benutzername").Trim(), StringComparison.OrdinalIgnoreCase));
                        return Reply(0, "", new XElement("VORHANDEN", present ? "true" : "false"));
                    }
                case "InterneEmailLogin":
                    return Reply(0, "");
            }

            XElement user = data.Login(userId, password);
            if (user == null)
                return Reply(2, "Benutzernummer oder Passwort falsch.");
            XElement customer = user.Parent;
            var imagePath = new XElement("IMAGE_PATH", data.ImagePath);
            var kdnr = new XElement(customer.Element("KDNR"));

            switch (operation)
            {
                case "AlleNutzerInfos":
                    return Reply(0, "", imagePath, new XElement("KUNDE", kdnr, customer.Elements("BENUTZER").Select(u => UserAnswer(u, true))));
                case "AlleNutzerInfosErweitert":
                case "AlleNutzerInfosErweitert2":
                case "AlleNutzerInfosOhneBilddaten":
                    {
                        // The users holding a product: nobody holds one here. DESYNC_ALLE asks for every user
                        // of the customer, whatever they hold.
                        string product = (arg("sProduktKuerzel") + arg("produktKuerzel")).ToUpperInvariant();
                        var users = product == "DESYNC_ALLE" ? customer.Elements("BENUTZER") : Enumerable.Empty<XElement>();
                        return Reply(0, "", imagePath, new XElement("KUNDE", kdnr, users.Select(u => UserAnswer(u, operation != "AlleNutzerInfosOhneBilddaten"))));
                    }
                case "LeseNutzerInfos":
                case "LeseNutzerInfosMitKdNr":
                    return Reply(0, "", imagePath, kdnr, UserAnswer(user, true));
                case "LeseNutzerInfosMitKdNrErweitert":
                case "LeseNutzerInfosMitKdNrErweitert2":
                    {
                        // Device registration for a product: never possible, the product is not subscribed.
                        var answer = UserAnswer(user, false);
                        answer.Add(new XElement("GERAETE", Status(9, "Produkt " + arg("sProduktKuerzel") + " ist nicht abonniert.")));
                        return Reply(0, "", imagePath, kdnr, answer);
                    }
                case "GeraetLoeschen":
                    return Reply(0, "", new XElement("GERAETE", Status(7, "Gerät ist nicht registriert.")));
                case "LeseProduktInfos":
                case "LeseProduktInfosAlt":
                    return Reply(0, "", new XElement("PRODUKT_KUERZEL", arg("sProduktKuerzel")), new XElement("PRODUKT_NAME", arg("sProduktKuerzel")));
                case "IstProduktAbonniert":
                case "IstProduktAbonniertMultiLiz":
                case "IstProduktAktiv":
                case "IstProduktAktivErweitert":
                case "IstDeSyncAktiv":
                case "IstDeSyncAktivErweitert":
                case "AnzahlAbos":
                case "AnzahlAktivierungen":
                case "AboStatusKunde":
                    return Reply(0, "", new XElement("ABONNIERT", "false"), new XElement("AKTIV", "false"),
                        new XElement("ANZAHL_LIZENZEN", 0), new XElement("ANZAHL", 0));
                default: // subscribing and activating
                    return Reply(3, "Abonnieren und Aktivieren ist bei diesem Dienst nicht möglich.", new XElement("PRODUKT_ABONNIERT", "false"));
            }
        }

        private static string Reply(int code, string text, params object[] content)
        {
            return new XElement("ANTWORT", new XElement("FEHLER_CODE", code), new XElement("FEHLER_TEXT", text), content)
                .ToString(SaveOptions.DisableFormatting);
        }

        private static XElement Status(int code, string text)
        {
            return new XElement("STATUS", new XElement("CODE", code), new XElement("TEXT", text));
        }

        /// <summary>
        /// A user as the service returns it: without password, without active products.
        /// </summary>
        private static XElement UserAnswer(XElement user, bool withImage)
        {
            var answer = new XElement(user);
            answer.Elements("PASSWORT").Remove();
            if (!withImage)
                answer.Elements("IMAGE").Remove();
            foreach (string name in new[] { "BENUTZERNAME", "EMAIL", "EMAILDESYNC", "IMAGENAME" })
                if (answer.Element(name) == null)
                    answer.Add(new XElement(name, ""));
            answer.Add(new XElement("AKTIVEPRODUKTE", ""));
            return answer;
        }
    }
}
