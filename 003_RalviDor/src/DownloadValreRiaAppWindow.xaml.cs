/*
 * Defines a window whose second constructor makes it owned by an outside window given only as a
 * native handle.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace RalviDor
{
    public partial class DownloadValreRiaAppWindow : Window
    {
        public DownloadValreRiaAppWindow()
        {
            InitializeComponent();
        }
        public DownloadValreRiaAppWindow(int ownerHwnd)
        {
            InitializeComponent();
            // The int is cast to IntPtr and set as the native owner right after
            // InitializeComponent.
            var wndHelper = new WindowInteropHelper(this);
            wndHelper.Owner = (IntPtr)ownerHwnd;
        }
    }
}
