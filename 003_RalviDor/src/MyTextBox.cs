/*
 * A WPF text box that hides what is typed: the real text lives in a private field, while the
 * displayed text shows a fill character in its place. OnTextChanged applies each edit to the
 * hidden string and redisplays it with the last character briefly left readable. A one-second
 * timer then masks everything. ShowText switches between the plain and the masked display. A
 * reentrancy flag keeps the control's own writes to the displayed text from being treated as
 * edits.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace RalviDor
{
    public class MyTextBox : TextBox
    {
        public static readonly DependencyProperty FixCharacterProperty =
            DependencyProperty.Register("FixCharacter", typeof(char), typeof(MyTextBox), new UIPropertyMetadata('●'));

        public char FixCharacter
        {
            get { return (char)GetValue(FixCharacterProperty); }
            set { SetValue(FixCharacterProperty, value); }
        }

        DispatcherTimer dispatcherTimer = new DispatcherTimer();
        private string _InternalText = string.Empty;

        public new string Text
        {
            get { return _InternalText; }
            // Writing the displayed text raises OnTextChanged, which copies the value into the
            // hidden field.
            set { base.Text = value; }
        }

        private bool _ShowText;
        public bool ShowText
        {
            get
            {
                return _ShowText;
            }
            set
            {
                _ShowText = value;
                // Assigning base.Text resets caret and selection, so both are saved and restored.
                int caretIndex = this.CaretIndex;
                int selectionLength = this.SelectionLength;
                _InTextChangedEvent = true;
                if (ShowText)
                    base.Text = _InternalText;
                else
                    base.Text = new string(FixCharacter, _InternalText.Length);
                _InTextChangedEvent = false;
                this.CaretIndex = caretIndex;
                this.SelectionLength = selectionLength;
            }
        }

        private bool _InTextChangedEvent;
        protected override void OnTextChanged(System.Windows.Controls.TextChangedEventArgs e)
        {
            if (_InTextChangedEvent) return;

            _InTextChangedEvent = true;

            foreach (var change in e.Changes)
            {
                // A change whose added text is exactly one fill character leaves the hidden text
                // unchanged.
                string changeStr = base.Text.Substring(change.Offset, change.AddedLength);
                if (changeStr != FixCharacter.ToString())
                {
                    if (change.RemovedLength > 0)
                    {
                        // Example: hidden "abc", change at offset 1 removing 1 and adding "x"
                        // gives "ac", then "axc".
                        _InternalText = _InternalText.Substring(0, change.Offset)
                            + _InternalText.Substring(change.Offset + change.RemovedLength);
                    }
                    _InternalText = _InternalText.Insert(change.Offset, changeStr);
                }
            }

            int caretIndex = this.CaretIndex;
            if (ShowText)
                base.Text = _InternalText;
            else if (_InternalText.Length > 1)
                base.Text = new string(FixCharacter, _InternalText.Length - 1) +
                    _InternalText.Substring(_InternalText.Length - 1);
            else
                base.Text = _InternalText;
            this.CaretIndex = caretIndex;

            // Removing before adding keeps a single handler, and restarting resets the countdown.
            dispatcherTimer.Tick -= new EventHandler(dispatcherTimer_Tick);
            dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
            dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 1);
            dispatcherTimer.Start();

            base.OnTextChanged(e);
            _InTextChangedEvent = false;
        }

        void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            _InTextChangedEvent = true;

            // The timer is stopped so masking happens once per edit.
            dispatcherTimer.Stop();
            int caretIndex = this.CaretIndex;
            if (ShowText)
                base.Text = _InternalText;
            else
                base.Text = new string(FixCharacter, _InternalText.Length);
            this.CaretIndex = caretIndex;

            _InTextChangedEvent = false;
        }
    }
}
