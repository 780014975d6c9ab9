/*
 * Provides cached regular expressions for checking text: letters only, digits only, customer
 * numbers, and characters not allowed in file names or user names. It also turns a WPF key into
 * the character the current keyboard layout would type, and adds an extension that keeps an
 * exception's stack trace. Each regex is built on first access to its property and then reused
 * from its backing field.
 */
using System;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Input;

namespace RalviDor {
	internal static class Common {
		private static Regex _alphabeticPattern;
		private static Regex _numericPattern;
		private static Regex _customerNumberPattern;
		private static Regex _filenameIncompatibleCharSet;
		private static Regex _illegalUsernameCharSet;
		private static Regex _illegalEnteredUsernameStartPattern;
		private static Regex _illegalUsernameStartPattern;
		private static Regex _illegalUsernameEndPattern;
		private static Regex _poolPattern;


		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		internal static extern int MapVirtualKey(int uCode, int uMapType);

		[DllImport("user32.dll", CharSet = CharSet.Auto, ExactSpelling = true)]
		public static extern int GetKeyboardState(byte[] keystate);

		[DllImport("user32.dll")]
		private static extern int ToUnicode(
		uint wVirtKey,
		uint wScanCode,
		byte[] lpKeyState,
		[Out][MarshalAs(UnmanagedType.LPWStr)] StringBuilder pwszBuff,
		int cchBuff,
		uint wFlags);

		internal static Regex AlphabeticPattern {
			get { return (_alphabeticPattern) ?? (_alphabeticPattern = new Regex(@"^[a-zA-Z]+$")); }
		}

		internal static Regex NumericPattern {
			get { return (_numericPattern) ?? (_numericPattern = new Regex(@"^[0-9]+$")); }
		}

		internal static Regex CustomerNumberPattern {
			// Digits, then a slash or hyphen, then exactly two digits, so "1234/56" and "7-01"
			// match but "12/345" and "12/5" do not.
			get { return (_customerNumberPattern) ?? (_customerNumberPattern = new Regex(@"^[0-9]+[/-][0-9]{2}$")); }
		}

		internal static Regex FilenameIncompatibleCharSet {
			get { return (_filenameIncompatibleCharSet) ?? (_filenameIncompatibleCharSet = new Regex(@"[?:\\/*""<>|]")); }
		}
		internal static Regex IllegalUsernameCharSet {
			get { return (_illegalUsernameCharSet) ?? (_illegalUsernameCharSet = new Regex(@"[?:\\/*""<>|^#$]")); }
		}
		internal static Regex IllegalEnteredUsernameStartPattern {
			// Unlike the stored-name start pattern, this one also rejects a leading digit, so
			// "1abc" fails here but passes there.
			get { return (_illegalEnteredUsernameStartPattern) ?? (_illegalEnteredUsernameStartPattern = new Regex(@"^[ .0-9]+")); }
		}
		internal static Regex IllegalUsernameStartPattern {
			get { return (_illegalUsernameStartPattern) ?? (_illegalUsernameStartPattern = new Regex(@"^[ .]+")); }
		}
		internal static Regex IllegalUsernameEndPattern {
			get { return (_illegalUsernameEndPattern) ?? (_illegalUsernameEndPattern = new Regex(@"[ .]+$")); }
		}

		internal static Regex PoolPattern {
			get { return (_poolPattern) ?? (_poolPattern = new Regex(@"pool", RegexOptions.IgnoreCase)); }
		}

		#region Text Processing Methods

		internal static bool IsAlphabetic(string s) {
			return AlphabeticPattern.IsMatch(s);
		}

		internal static bool IsNumeric(string s) {
			return NumericPattern.IsMatch(s);
		}

		internal static bool IsCustomerNumber(string s) {
			return CustomerNumberPattern.IsMatch(s);
		}

		internal static bool IsFileNameCompatible(string s) {
			// Returns true only when the name is non-empty and contains none of the illegal
			// characters, so "a?b" counts as incompatible.
			return s != "" && !FilenameIncompatibleCharSet.IsMatch(s);
		}

		#endregion

		#region Other Methods
		/// <summary>
		/// Gets a character from a Key enum. Handles most languages and takes keyboard-dependent shifts into account.
		/// </summary>
		/// <param name="key"></param>
		/// <returns>Returns corresponding character, or an empty space in case the key has no character to represents such as the arrow keys or the Esc button.</returns>
		internal static char GetCharFromKey(Key key) {
			// A space is returned when the key produces no character.
			char ch = ' ';

			int virtualKey = KeyInterop.VirtualKeyFromKey(key);
			// The full 256-byte state of every key is read so that held modifiers such as Shift or
			// AltGr change the character.
			byte[] keyboardState = new byte[256];
			GetKeyboardState(keyboardState);

			// ToUnicode needs the hardware scan code as well as the virtual key.
			uint scanCode = (uint)MapVirtualKey((virtualKey), (int)MapType.MAPVK_VK_TO_VSC);
			StringBuilder stringBuilder = new StringBuilder(2);

			// The two-character buffer holds the output, and its capacity is passed as the buffer
			// size.
			int result = ToUnicode((uint)virtualKey, scanCode, keyboardState, stringBuilder, stringBuilder.Capacity, 0);
			// Per ToUnicode, -1 means a dead key such as an accent and 0 means no translation;
			// both keep the space. One or more characters return only the first.
			switch (result) {
				case -1:
					break;
				case 0:
					break;
				case 1:
				default: {
					ch = stringBuilder[0];
					break;
				}
			}
			return ch;
		}

		private static Action<Exception> _InternalPreserveStackTrace;

		private static Action<Exception> InternalPreserveStackTrace {
			get {
				// This binds an open-instance delegate to the non-public
				// Exception.InternalPreserveStackTrace method, so the exception passed in becomes
				// the instance it runs on.
				return (_InternalPreserveStackTrace) ??
					(_InternalPreserveStackTrace = (Action<Exception>)Delegate.CreateDelegate(
						typeof(Action<Exception>),
						typeof(Exception).GetMethod("InternalPreserveStackTrace",
							BindingFlags.Instance | BindingFlags.NonPublic)));
			}
		}

		/// <summary>
		/// This returns the same exception so the call can be used inline, as in throw
		/// ex.PreserveStackTrace().
		/// </summary>
		public static Ex PreserveStackTrace<Ex>(this Ex ex) where Ex : Exception {
			InternalPreserveStackTrace(ex);
			return ex;
		}


		#endregion
		public enum MapType : int {
			MAPVK_VK_TO_VSC = 0x0,
			MAPVK_VSC_TO_VK = 0x1,
			MAPVK_VK_TO_CHAR = 0x2,
			MAPVK_VSC_TO_VK_EX = 0x3,
		}

	}
}
