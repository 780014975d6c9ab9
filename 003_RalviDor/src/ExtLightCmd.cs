/*
 * Light commands; NoCmd is zero, the value a default-initialized field holds.
 */
using Microsoft.Win32;
using System.Management;
using System.Windows;
using System.Windows.Threading;
using ValreRia;

namespace RalviDor
{
    enum ExtLightCmd
    {
        NoCmd,
        StopLight,
        PlayLight
    }
}
