/*
 * A TextBox that keeps the typed text in _InternalText while the screen normally shows mask
 * characters. OnTextChanged replays each edit onto _InternalText. It then redraws the box with all
 * but the last character masked and starts a one-second timer, whose tick masks the rest. While
 * _InTextChangedEvent is set, the control's own writes to base.Text are not read back as edits.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace RalviDor.Subscribe2FENBETEC
{
	/// <summary>
	/// TextBox Extension
	/// Extends the standard textbox so that content is masked.
	/// </summary>
	public class MyTextBox : TextBox
	{
		/// <summary>
		/// Defaults to '●' and sets the character drawn in place of each hidden character.
		/// </summary>
		public static readonly DependencyProperty FixCharacterProperty = 
		   DependencyProperty.Register("FixCharacter", 
		   typeof(char),
		   typeof(MyTextBox),
		   new UIPropertyMetadata('●'));
		DispatcherTimer dispatcherTimer = new DispatcherTimer();
		private string _InternalText = string.Empty;

		/// <summary>
		/// Use FixCharacter to add a FixCharacter character to your textbox.
		/// </summary>
		public char FixCharacter
		{
			get { return (char)GetValue(FixCharacterProperty); }
			set { SetValue(FixCharacterProperty, value); }
		}

		/// <summary>
		/// Reading gives the real, unmasked content. Writing goes to base.Text, so the value
		/// reaches _InternalText through OnTextChanged as a replacement of the whole text.
		/// </summary>
		public new string Text
		{
			get
			{
				return _InternalText;
			}
			set
			{
				base.Text = value;
			}
		}

		private bool _ShowText = false;
		/// <summary>
		/// Allows you to display or hide text from the user.
		/// </summary>
		public bool ShowText
		{
			get { return _ShowText; }
			set
			{
				_ShowText = value;

				// Caret and selection are saved because replacing base.Text resets them; they are
				// put back once the display is rebuilt.
				int selectionPoint = this.CaretIndex;
				int selectionLength = this.SelectionLength;
				_InTextChangedEvent = true;
				if (ShowText)
				{
					base.Text = this._InternalText;
				}
				else
				{
					base.Text = new string(FixCharacter, this._InternalText.Length);
				}
				_InTextChangedEvent = false;
				this.CaretIndex = selectionPoint;
				this.SelectionLength = selectionLength;
			}
		}

		bool _InTextChangedEvent = false;
		protected override void OnTextChanged(TextChangedEventArgs e)
		{
			if (_InTextChangedEvent)
				return;

			_InTextChangedEvent = true;

			foreach (TextChange change in e.Changes)
			{
				// An edit whose added text is exactly one mask character is not copied. Any other
				// change first cuts the removed span out of _InternalText and then inserts the
				// added text at the same offset. Example: internal "ab", shown "●b", typing c at
				// offset 2 gives internal "abc", shown "●●c".
				if (base.Text.Substring(change.Offset, change.AddedLength) != FixCharacter.ToString())
				{
					if (change.RemovedLength > 0)
						this._InternalText = this._InternalText.Substring(0, change.Offset) + this._InternalText.Substring(change.Offset + change.RemovedLength);
					this._InternalText = this._InternalText.Insert(change.Offset, base.Text.Substring(change.Offset, change.AddedLength));
				}
			}
			int caretIndex = this.CaretIndex;

			if (ShowText)
				base.Text = this._InternalText;
			else
			{
				if (this._InternalText.Length > 1)
					this.Text = new string(FixCharacter, this._InternalText.Length - 1) + this._InternalText.Substring(this._InternalText.Length - 1);
				else
					this.Text = this._InternalText;
			}
			this.CaretIndex = caretIndex;
			dispatcherTimer.Tick += new System.EventHandler(dispatcherTimer_Tick);
			dispatcherTimer.Interval = new System.TimeSpan(0, 0, 0, 1);
			dispatcherTimer.Start();

			base.OnTextChanged(e);
			_InTextChangedEvent = false;
		}

		/// <summary>
		/// One second after an edit, masks the whole display so the last typed character no longer
		/// shows. The timer stops itself, so it fires once per start.
		/// </summary>
		void dispatcherTimer_Tick(object sender, System.EventArgs e)
		{
			_InTextChangedEvent = true;
			dispatcherTimer.Stop();
			int caretIndex = this.CaretIndex;
			if (ShowText)
			{
				base.Text = this._InternalText;
			}
			else
			{
				base.Text = new string(FixCharacter, this._InternalText.Length);
			}
			this.CaretIndex = caretIndex;

			_InTextChangedEvent = false;
		}

	}
}
