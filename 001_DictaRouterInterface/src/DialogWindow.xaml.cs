/*
 * A topmost dialog window that the user can drag, shown in one of two layouts picked by the
 * constructor flag: an info text with one OK button, or a message with confirm and cancel buttons.
 * The close button, cancel, hyperlink and close-command paths all first switch the layout back,
 * hiding the info text and showing the message, and then close the window.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;

namespace DictaRouterInterface
{
    /// <summary>
    /// Interaction logic for DialogWindow.xaml
    /// </summary>
    public partial class DialogWindow : Window
    {
        Utils util = new Utils();
        public DialogWindow(bool show_tb_aboinfo = false)
        {
            util.setCurrentLang(this);
            InitializeComponent();
            Topmost = true;
            // True gives the info layout with its OK button; false gives the message with confirm
            // and cancel buttons.
            if (show_tb_aboinfo)
            {
                tb_aboinfo.Visibility = Visibility.Visible;
                btnInfoOK.Visibility = Visibility.Visible;
                tb_message.Visibility = Visibility.Hidden;
                btnConfirmOK.Visibility = Visibility.Hidden;
                btnCancel.Visibility = Visibility.Hidden;
            }
            else
            {
                tb_aboinfo.Visibility = Visibility.Hidden;
                tb_message.Visibility = Visibility.Visible;
                btnConfirmOK.Visibility = Visibility.Visible;
                btnCancel.Visibility = Visibility.Visible;

            }
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            HideAboInfoTextBlock();
            Close();
        }

        // Cancle
        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            HideAboInfoTextBlock();
            Close();
        }


        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws when the left button is not down, so other buttons are ignored.
            if (Mouse.LeftButton == MouseButtonState.Pressed)
                DragMove();
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Starts a process for the link's absolute URI, then marks the event handled so the
            // hyperlink does not navigate itself.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
            HideAboInfoTextBlock();
            Close();
        }
        void HideAboInfoTextBlock()
        {
            // Invoke runs the body synchronously on the window's UI thread, so the visibility
            // changes happen there even when called from another thread.
            this.Dispatcher.Invoke(() => {
                if (this.tb_aboinfo.IsVisible == true)
                {
                    this.tb_aboinfo.Visibility = Visibility.Hidden;
                }
                this.tb_message.Visibility = Visibility.Visible;
            });
        }

        private void CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Always allows the bound command, so closing is never disabled.
            e.CanExecute = true;
        }
        private void CommandBinding_Executed_Close(object sender, ExecutedRoutedEventArgs e)
        {
            HideAboInfoTextBlock();
            SystemCommands.CloseWindow(this);
        }
    }
}
