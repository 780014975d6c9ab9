/*
 * Holds a message's HTML and plain-text bodies, with the account taken from the message at
 * construction; only the constructor sets the properties.
 */
namespace RalviDor.EmailClient
{
    public class MessageBody : IMessageBody
    {
        public string HtmlText { get; private set; }

        public string PlainText { get; private set; }

        public bool? IsPlainTextAvailable { get; private set; }

        public IAccount Account { get; private set; }

        public IMessage Message { get; private set; }

        /// <summary>
        /// Read from the message on each access rather than stored.
        /// </summary>
        public bool IsConnected => Message.IsConnected;

        public MessageBody(IMessage message, string htmlText, string plainText, bool? isPlainTextAvailable)
        {
            Message = message;
            Account = message.Account;
            HtmlText = htmlText;
            PlainText = plainText;
            IsPlainTextAvailable = isPlainTextAvailable;
        }
    }
}
