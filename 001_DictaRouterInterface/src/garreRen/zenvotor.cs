namespace DictaRouterInterface.garreRen
{
    /// <summary>
    /// The editor's client of the licence web service: 003's abo_funcs, whose IstProduktAktivErweitert is the
    /// operation the subscription window calls, under the parameter names that window uses.
    /// </summary>
    public class zenvotor : RalviDor.raeWebService.abo_funcs
    {
        /// <summary>
        /// The new modifier hides the base method, and a call through a base-typed variable reaches
        /// the same operation.
        /// </summary>
        public new string IstProduktAktivErweitert(string productID, int userNo, string userPass, string auftragNr, string kundenNr)
        {
            return base.IstProduktAktivErweitert(productID, userNo, userPass, auftragNr, kundenNr);
        }
    }
}
