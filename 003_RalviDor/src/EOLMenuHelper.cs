/*
 * Two enums with explicit integer values, naming menu buttons and processing keys; renumbering a
 * member changes what a stored or cast integer maps to.
 */
namespace RalviDor
{
	public class EOLMenuHelper
	{
		public enum EOLButtonList
		{
			SendToGo=0,
			SendAsEmail=1,
			AnswerEmail=2,
			ForwardEmail=3,
			EmailAttachmentButton=4,
		}

		public enum ProcessingWFEOLMenuKeys
		{
			SaveDictation = 0,
			SendDictationEncrypted=1,
			SendDictationUnencrypted=2,
			NewResizeOfEOLMenu=3,
			GetVB6Parameter=4,
			CreateNewClientFile=5,
			RepaintParentControl=6
		}
	}
}
