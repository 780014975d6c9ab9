/*
 * Holds the state that the subscription window gathers step by step: the login data it is created
 * with, the user and product records parsed from the web service's XML replies, the optional admin
 * credentials and the chosen payment period. UserInfo and ProductInfo cannot change after
 * creation, because their constructors are private and every property has a private setter. Their
 * static Get factories are the only way to build them, so all values are fixed at that one call.
 */
namespace RalviDor.Subscribe2FENBETEC
{
    /// <summary>
    /// Mutable holder shared by the window's asynchronous callbacks. The fields are filled at
    /// different stages, so UserInfo, ProductInfo and PaymentMethod stay at their null default
    /// until the step that sets them has run.
    /// </summary>
    class SetupData
    {
        internal string FENBETECCustomerNumber;
        /// <summary>
        /// Starts as the number passed to the window. After the first user-info reply it is
        /// overwritten with BENUTZERNR, but only when that value parses as an int.
        /// </summary>
        internal int FENBETECUserNumber;
        internal string FENBETECUserPassword;

        /// <summary>
        /// -1 is the sentinel for no admin number. Subscribe tests for exactly this value when
        /// choosing between a direct subscription and one made with the admin credentials.
        /// </summary>
        internal int FENBETECCustomerAdminNumber = -1; //wenn unterschiedlich zu FENBETECCustomerNumber angegeben
        /// <summary>
        /// Subscribe compares this only with the empty string. The default null is not equal to it,
        /// so in those tests a null password behaves like a given one.
        /// </summary>
        internal string FENBETECCustomerAdminPassword; //wenn unterschiedlich zu FENBETECCustomerNumber angegeben
        /// <summary>
        /// Set to the inverse of the ADMIN flag from the user-info reply and passed on to the
        /// subscription view. It is also true when ADMIN is missing or is not a valid boolean.
        /// </summary>
        internal bool FENBETECCustomerNoAdmin;

        internal UserInfo UserInfo;
        internal ProductInfo ProductInfo;

        /// <summary>
        /// Nullable, so that no choice yet is distinct from Month. Subscribe sends nothing while it
        /// is null.
        /// </summary>
        internal PaymentMethods? PaymentMethod;

        /// <summary>
        /// Subscribe maps these values to the period codes "m" and "y" that it sends to the web
        /// service.
        /// </summary>
        internal enum PaymentMethods
        {
            Month,
            Year
        }
    }

    /// <summary>
    /// Snapshot of one user as the window fills it from the user-info reply. Values are the trimmed
    /// text of XML elements, so numbers stay strings and a missing element arrives as an empty
    /// string. In that flow only ImagePath can be null.
    /// </summary>
    class UserInfo
    {
        public string UserNumber { get; private set; }
        public string CustomerNumber { get; private set; }
        public bool IsAdmin { get; private set; }
        public string FirstName { get; private set; }
        public string LastName { get; private set; }
        public string UserName { get; private set; }
        /// <summary>
        /// Semicolon-separated list of product codes. The window splits it on ';' and compares each
        /// part case-insensitively to detect an existing subscription.
        /// </summary>
        public string ActiveProducts { get; private set; }
        public string EMailAddress { get; private set; }
        public string DeSyncEMailAddress { get; private set; }
        /// <summary>
        /// Directory text joined directly with the image name, with no separator added. It is null
        /// when either part was empty.
        /// </summary>
        public string ImagePath { get; private set; }

        private UserInfo()
        {
        }

        /// <summary>
        /// The only way to create a UserInfo. It copies each argument unchanged into the matching
        /// property, with no validation.
        /// </summary>
        public static UserInfo Get(string userNumber,
                                   string customerNumber,
                                   bool isAdmin,
                                   string firstName,
                                   string lastName,
                                   string userName,
                                   string activeProducts,
                                   string eMailAddress,
                                   string deSyncEMailAddress,
                                   string imagePath)
        {
            return new UserInfo
                                  {
                                      UserNumber = userNumber,
                                      CustomerNumber = customerNumber,
                                      IsAdmin = isAdmin,
                                      FirstName = firstName,
                                      LastName = lastName,
                                      UserName = userName,
                                      ActiveProducts = activeProducts,
                                      EMailAddress = eMailAddress,
                                      DeSyncEMailAddress = deSyncEMailAddress,
                                      ImagePath = imagePath
                                  };
        }

    }

    /// <summary>
    /// Product and pricing data taken from the product-info reply and handed to the subscription
    /// view.
    /// </summary>
    class ProductInfo
    {
        private ProductInfo()
        {
        }

        public string ProductShortName { get; private set; }
        public string ProductName { get; private set; }
        public string ProductDescription { get; private set; }
        public string ProductDescriptionRTF { get; private set; }
        /// <summary>
        /// Filled from ABO_NUR_DURCH_ADMIN. When true, Subscribe subscribes directly only for an
        /// admin user; otherwise it uses the admin credentials.
        /// </summary>
        public bool SubscriptionNeedAdminRights { get; private set; }
        /// <summary>
        /// Monthly price. It is 0 when the reply value does not parse as a decimal, so 0 can mean
        /// either free or unreadable.
        /// </summary>
        public decimal Price { get; private set; }
        public decimal PricePerYear { get; private set; }
        public string AdditionalInfosURL { get; private set; }
        public string Remarks { get; private set; }
        public bool TrialMonth { get; private set; }
        /// <summary>
        /// It is 0 when the value is missing or unparsable. Because the type is uint, a negative
        /// value in the reply fails to parse and also becomes 0.
        /// </summary>
        public uint MonthMinimumTerm { get; private set; }
        /// <summary>
        /// Raw text of the payment-methods element, stored here without parsing.
        /// </summary>
        public string PaymentMethods { get; private set; }
        public string SubscriptionTitle { get; private set; }
        public string SubscriptionMessage { get; private set; }
        public string InfoPhoneNumber { get; private set; }
        public string InfoEMail { get; private set; }
        public string ButtonAbo { get; private set; }
        
        /// <summary>
        /// Copies each argument unchanged. The caller parses the typed values and applies their
        /// defaults before this call.
        /// </summary>
        public static ProductInfo Get(string productShortName,
                                   string productName,
                                   string productDescription,
                                   string productDescriptionRTF,
                                   bool subscriptionNeedAdminRights,
                                   decimal price,
                                   decimal pricePerYear,
                                   string additionalInfosURL,
                                   string remarks,
                                   bool trialMonth,
                                   uint monthMinimumTerm,
                                   string paymentMethods,
                                   string subscriptionTitle,
                                   string subscriptionMessage,
                                   string infoPhoneNumber,
                                   string infoEMail,
                                   string buttonAbo)
        {
            return 
             new ProductInfo
                                  {
                                      ProductShortName = productShortName,
                                      ProductName = productName,
                                      ProductDescription = productDescription,
                                      ProductDescriptionRTF = productDescriptionRTF,
                                      SubscriptionNeedAdminRights = subscriptionNeedAdminRights,
                                      Price = price,
                                      PricePerYear = pricePerYear,
                                      AdditionalInfosURL = additionalInfosURL,
                                      Remarks = remarks,
                                      TrialMonth = trialMonth,
                                      MonthMinimumTerm = monthMinimumTerm,
                                      PaymentMethods = paymentMethods,
                                      SubscriptionTitle = subscriptionTitle,
                                      SubscriptionMessage = subscriptionMessage,
                                      InfoPhoneNumber = infoPhoneNumber,
                                      InfoEMail = infoEMail,
                                      ButtonAbo = buttonAbo
                                  };
        }
    }
}
