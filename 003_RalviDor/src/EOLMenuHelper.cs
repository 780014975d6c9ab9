using System;

namespace RalviDor
{
	public class EOLMenuHelper
	{
		/// <summary>
		/// The explicit values fix each button's number, so renumbering changes what any stored or
		/// passed code means.
		/// </summary>
		public enum EOLButtonList
		{
			SendToGo=0,
			SendAsEmail=1,
			AnswerEmail=2,
			ForwardEmail=3,
			EmailAttachmentButton=4,
		}

		/// <summary>
		/// Explicit codes 0 to 6; an existing value must keep its number for callers that pass
		/// these keys as integers.
		/// </summary>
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

		/// <summary>
		/// The host's "name@!@value@#@name@!@value@#@..." parameters, names in lower case. Text
		/// without "@#@" gives none; a part without "@!@" is skipped; a later name wins.
		/// </summary>
		public static System.Collections.Generic.Dictionary<string, string> SplitParameters(string text)
		{
			var parameters = new System.Collections.Generic.Dictionary<string, string>();
			if (text.IndexOf("@#@") > -1)
			{
				foreach (string strParaList in System.Text.RegularExpressions.Regex.Split(text, "@#@"))
				{
					if (strParaList.IndexOf("@!@") > -1)
					{
						string[] arrPara = System.Text.RegularExpressions.Regex.Split(strParaList, "@!@");
						parameters[arrPara[0].ToLower()] = arrPara[1];
					}
				}
			}
			return parameters;
		}

		/// <summary>
		/// The SaveDictation command for the host: print-group flag, "#!#", the tagged fields
		/// ("tag$value@@"), ".wav".
		/// </summary>
		public static string DictationInfoString(GridViewHelper.DictationInfos dictInfo, bool printGroupList)
		{
			string strInfo = "";
			if ((dictInfo.DictationStatus != null) && (dictInfo.DictationStatus != ""))
			{
				strInfo = "2$" + dictInfo.DictationStatus + "@@";
			}

			// With no status the format falls back to "wav", so every record starts with
			// tag 2.
			if (strInfo == "") strInfo = "2$wav@@";
			if ((dictInfo.AuthorName != null) && (dictInfo.AuthorName != ""))
				strInfo += "3$" + dictInfo.AuthorName + "@@";
			strInfo += "4$" + dictInfo.ScheduleTime.ToString("dd-MM-yyyy") + "@@";
			if ((dictInfo.Priority != null))
				strInfo += "5$" + dictInfo.Priority + "@@";

			// Length and Priority are checked only for null, so an empty value still
			// writes its tag, as in "6$@@". Colons become "$", so "01:30" is sent as
			// "6$01$30@@".
			if ((dictInfo.Length != null))
				strInfo += "6$" + dictInfo.Length.Replace(":", "$") + "@@";

			// A create date before 2015, the DateTime default included, is replaced by the
			// current time, so tag 7 is always written.
			if (dictInfo.CreateDate.Year < 2015) strInfo += "7$" + DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss") + "@@";
			else strInfo += "7$" + dictInfo.CreateDate.ToString("dd-MM-yyyy HH:mm:ss") + "@@";
			if ((dictInfo.File != null) && (dictInfo.File != ""))
				strInfo += "8$" + dictInfo.File + "@@";
			if ((dictInfo.Column1 != null) && (dictInfo.Column1 != ""))
				strInfo += "9$" + dictInfo.Column1 + "@@";
			if ((dictInfo.Column2 != null) && (dictInfo.Column2 != ""))
				strInfo += "10$" + dictInfo.Column2 + "@@";
			if ((dictInfo.Notes != null) && (dictInfo.Notes != ""))
				strInfo += "11$" + dictInfo.Notes + "@@";
			if ((dictInfo.Number != null) && (dictInfo.Number != ""))
				strInfo += "12$" + dictInfo.Number + "@@";
			if ((dictInfo.Title != null) && (dictInfo.Title != ""))
				strInfo += "14$" + dictInfo.Title + "@@";
			if ((dictInfo.Typist != null) && (dictInfo.Typist != ""))
				strInfo += "16$" + dictInfo.Typist + "@@";

			if ((dictInfo.DictationID != null) && (dictInfo.DictationID != ""))
				strInfo += "91$" + dictInfo.DictationID + "@@";
			if ((dictInfo.BGSRID != null) && (dictInfo.BGSRID != ""))
				strInfo += "92$" + dictInfo.BGSRID + "@@";
			if ((dictInfo.DictationStateDocument != null) && (dictInfo.DictationStateDocument != ""))
				strInfo += "98$" + dictInfo.DictationStateDocument + "@@";

			// The print-group flag goes first, then "#!#", then the tagged fields, and
			// ".wav" goes after the last "@@". An example is "0#!#2$wav@@4$<date>@@7$<date
			// time>@@.wav".
			strInfo = (printGroupList ? "1" : "0") + "#!#" + strInfo;
			return strInfo + ".wav";
		}
	}
}
