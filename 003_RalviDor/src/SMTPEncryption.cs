/*
 * Same numbers as IMAPEncryption: None is 0, SSL is 1 and TLS is 2.
 */
namespace RalviDor
{
    public enum SMTPEncryption
    {
        None = 0,
        SSL = 1,
        TLS = 2
    }
}
