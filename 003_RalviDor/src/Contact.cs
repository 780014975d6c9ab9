/*
 * Holds one contact's data for COM clients: FENBETEC account numbers, subscriptions, mail
 * addresses, image file and communication settings. The enum properties have int twins
 * (Subscriptions, CommChannel) that cast both ways. The constructor starts every string at empty
 * and the user number at -1, Copy makes a shallow clone, and HasFENBETECData checks the customer
 * and user numbers.
 */
using System.Runtime.InteropServices;

namespace RalviDor
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class Contact : IContact
    {
        public FENBETECSubscriptions FENBETECSubscriptions { get; set; }
        public CommunicationChannel CommunicationChannel { get; set; }
        internal int FavCount { get; set; }

        public string ShortName { get; set; }

        public string FolderPath { get; set; }

        public string FENBETECCustomerNumber { get; set; }

        public int FENBETECUserNumber { get; set; }

        public int FENBETECAboSubscription { get; set; }

        /// <summary>
        /// Integer view of FENBETECSubscriptions for COM clients; any int casts through without range
        /// checking.
        /// </summary>
        public int Subscriptions
        {
            get { return (int)FENBETECSubscriptions; }
            set { FENBETECSubscriptions = (FENBETECSubscriptions)value; }
        }
       
        public string FENBETECImageURL { get; set; }

        public string CommPassword { get; set; }

        public string EMailAddress { get; set; }

        public string RMOEMailAddress { get; set; }

        public string ImageFilePath { get; set; }

        public bool ImageFileIsTemporary { get; set; }

        /// <summary>
        /// Same unchecked int-to-enum cast as Subscriptions, applied to CommunicationChannel.
        /// </summary>
        public int CommChannel
        {
            get { return (int)CommunicationChannel; }
            set { CommunicationChannel = (CommunicationChannel)value; }
        }
        public bool SendAutomatically { get; set; }
        public Contact()
        {
            // -1 marks "no user number", which HasFENBETECData treats as missing FENBETEC data.
            FENBETECUserNumber = -1;
            ShortName = FENBETECCustomerNumber = FENBETECImageURL = CommPassword = EMailAddress = RMOEMailAddress = ImageFilePath = "";
           
        }

        public Contact Copy()
        {
            // Shallow copy; since every property is a value type or an immutable string, the clone
            // shares no mutable state with the original.
            return (Contact)MemberwiseClone();
        }

        public bool HasFENBETECData()
        {
            // Null is checked as well because the setters accept null; a freshly constructed
            // Contact returns false here, with an empty customer number and user number -1.
            return FENBETECCustomerNumber != null && FENBETECCustomerNumber != "" && FENBETECUserNumber >= 0; 
        }


    }
}
