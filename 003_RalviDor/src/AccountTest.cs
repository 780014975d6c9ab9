/*
 * Abstract account tester: subclasses implement Start and Cancel and call OnCompleted to raise
 * Completed; ToHtml wraps plain text in a minimal HTML page.
 */
using System.Text.RegularExpressions;
namespace RalviDor
{
    public abstract class AccountTest
	{
		public delegate void CompletedEventHandler(AccountTest tester);

		public event CompletedEventHandler Completed;

		public abstract void Start();

		public abstract void Cancel();

		protected void OnCompleted()
		{
			// Copies the delegate to a local first so that a handler removed between the null
			// check and the call cannot cause a null invocation.
			CompletedEventHandler completed = this.Completed;
			if (completed != null)
			{
				completed(this);
			}
		}

		public static string ToHtml(string text)
		{
			// Each line break is kept after its inserted tag, so "a\nb" becomes "a<br>\nb" inside
			// the paragraph.
			return "<html>\r\n<p>" + Regex.Replace(text, "\\r\\n|\\r|\\n", "<br>$&") + "</p>\r\n</html>\r\n";
		}
	}
}
