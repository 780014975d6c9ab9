/*
 * States an external LED can take: off, on or standby.
 */
using Microsoft.Win32;
using System.Management;
using System.Windows;
using System.Windows.Threading;
using ValreRia;


namespace RalviDor
{
	enum ExtLed
	{
		Off,
		On,
		Standby
	}
}
