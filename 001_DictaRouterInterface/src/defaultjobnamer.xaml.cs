/*
 * Shows a small always-on-top dialog that asks for a rule file name, prefilled with a suggested
 * name, and keeps the text box free of characters that Path.GetInvalidFileNameChars rejects.
 * TextChanged strips invalid characters as they are typed. OK checks the text again and sets
 * DialogResult, while Cancel and the close command mark the dialog as cancelled. Afterwards the
 * caller reads RuleFilename or GetFilename and may call CreateRtFile, which writes only when
 * SaveCancelled is false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace DictaRouterInterface
{
    /// <summary>
    /// Interaktionslogik für defaultjobnamer.xaml
    /// </summary>
    public partial class DefaultJobNamer : Window
    {

        /// <summary>
        /// Set only on OK; it stays null after Cancel or close.
        /// </summary>
        public string RuleFilename { get; set; }        

        /// <summary>
        /// False by default, so it reads false until Cancel, the close command or an OK with an
        /// invalid character sets it.
        /// </summary>
        public bool SaveCancelled { get; set; }

        private Utils util = new Utils();

        public DefaultJobNamer(string rulename, bool renamerule = false)
        {
            util.setCurrentLang(this);
            InitializeComponent();
            this.Topmost = true;
            txtFilename.Text = rulename;
            // Runs once the window has rendered. For a new rule the whole suggested name is
            // selected so that typing replaces it; when renaming, the caret sits at the end with
            // no selection so the name can be extended.
            this.ContentRendered += delegate(object sender,EventArgs args)
                {
                    //Cursor anbringen am Ende des Textes (evtl. schon vorhandener)
                    txtFilename.CaretBrush = Brushes.Gray;

                    txtFilename.CaretIndex = txtFilename.Text.Length;
                    if (!renamerule)
                    {
                        txtFilename.SelectAll();
                    }
                    txtFilename.ScrollToEnd();
                    txtFilename.Focus();
                };
        }

        private void CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void CommandBinding_Executed_Close(object sender, ExecutedRoutedEventArgs e)
        {
            SaveCancelled = true;
            SystemCommands.CloseWindow(this);
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            SaveCancelled = true;
            Close();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            SetDialogResult();
            // Replaces the value set in SetDialogResult with the box's text, so a typed "/" stays
            // "/" here instead of the "²2" form.
            RuleFilename = txtFilename.Text;
        }

        /// <summary>
        /// Removes one invalid character per pass: for "a/b:" the working copy is "a²2b:", ':' is
        /// found at 4, and the box becomes "a²2b" with the caret at 4. Replace drops every
        /// occurrence of that character, and setting Text raises this handler again until no
        /// invalid character remains. A lone "/" stays in the box, because it is swapped before the
        /// check and the box is then left unchanged.
        /// </summary>
        private void txtFilename_TextChanged(object sender, TextChangedEventArgs e)
        {
            string cleanedup = txtFilename.Text;
            int pos = -1;
            cleanedup = cleanedup.Replace("/", "²2");
            pos = cleanedup.IndexOfAny(Path.GetInvalidFileNameChars());
            if (pos != -1)
            {
                txtFilename.Text = cleanedup.Replace(cleanedup[pos].ToString(), "");
                txtFilename.CaretIndex = pos;
            }
        }

        /// <summary>
        /// "/" is swapped for "²2" before the check. SaveCancelled ends up true, and the dialog
        /// result false, exactly when an invalid character remains.
        /// </summary>
        private void SetDialogResult()
        {
            string name = txtFilename.Text;
            if (txtFilename.Text.Contains("/"))
                name = txtFilename.Text.Replace("/", "²2");
            if (name.IndexOfAny(Path.GetInvalidFileNameChars()) != -1)
            {
                SaveCancelled = true;
                this.DialogResult = false;
            }
            else
            {
                SaveCancelled = false;
                this.DialogResult = true;
            }
            RuleFilename = name;
        }
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (Mouse.LeftButton == MouseButtonState.Pressed)
                DragMove();
        }

        /// <summary>
        /// Reads the text box live, unlike RuleFilename, which is captured only on OK.
        /// </summary>
        public string GetFilename
        {
            get
            {
                return txtFilename.Text;
            }
        }

        /// <summary>
        /// Passes the path and lines to Utils.CreateRuleFile only when the dialog was not
        /// cancelled; otherwise it returns false without writing.
        /// </summary>
        public bool CreateRtFile(string fpath, List<string> data)
        {
            bool isok = false;
            if (this.SaveCancelled == false)
            {
                return util.CreateRuleFile(fpath, data);
            }
            return isok;

        }

    }
}
