/*
 * COM-visible contact record, made only of read-write properties: customer, user and subscription
 * numbers, an image URL and a local image path with a temporary flag, mail addresses, a folder, a
 * password, an integer channel and an automatic-send switch.
 */
using System.Runtime.InteropServices;

namespace RalviDor
{
    [ComVisible(true)]
    public interface IContact
    {
        string ShortName { get; set; }
        string FENBETECCustomerNumber { get; set; }
        int FENBETECUserNumber { get; set; }
        int FENBETECAboSubscription { get; set; }
        int Subscriptions { get; set; }
        string FENBETECImageURL { get; set; }
        string CommPassword { get; set; }
        string EMailAddress { get; set; }
        string RMOEMailAddress { get; set; }
        string FolderPath { get; set; }
        string ImageFilePath { get; set; }
        bool ImageFileIsTemporary { get; set; }
        int CommChannel { get; set; }
        bool SendAutomatically { get; set; }
    }
}
