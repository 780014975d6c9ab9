/*
 * Identifies which external lamp is meant, RecordLamp at 0 or InsOvwrLamp at 1.
 */
using Microsoft.Win32;
using System.Management;
using System.Windows;
using System.Windows.Threading;
using ValreRia;

namespace RalviDor
{
	enum ExtLedType
	{
		RecordLamp,
		InsOvwrLamp
	}
}
