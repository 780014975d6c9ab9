/*
 * COM interface with one call that checks a source path for WLAN files and takes a timeout in
 * seconds.
 */
using RalviDor;
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Runtime.InteropServices.ComTypes;



namespace RalviDor
{
    [ComVisible(true)]
    public interface IEMailWLanFunctions
    {
        void CheckForWLANFiles(String sourcePath, int timeOutSeconds);
    }
}
