/*
 * Enum for chat control functions; it declares one member, NothingYet, whose value is zero.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using DNSTools;
using ValreRia.BgndTranscription;
using System.Windows.Forms;

namespace RalviDor
{
    public enum ChatControlFunctions
    {
        NothingYet,
    }
}
