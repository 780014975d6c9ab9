/*
 * Encryption choice for the mail connection: None is 0, SSL is 1 and TLS is 2. These match
 * SMTPEncryption by number.
 */
namespace RalviDor
{
    public enum IMAPEncryption
    {
        None = 0,
        SSL = 1,
        TLS = 2
    }
}
