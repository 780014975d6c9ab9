/*
 * COM contract for an external application window. It exposes read-write sound length, position,
 * formatted position and a per-position value, and offers calls to show and close the window and
 * to turn off DPI awareness. Other actions go through SetSpecificFunction, which takes a
 * ValreRiaAppFunctions selector, exchanges a by-reference object and returns an object.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using DNSTools;
using HtmlAgilityPack;
using ValreRia.BgndTranscription;
using Forms = System.Windows.Forms;
using System.Xml.Serialization;
using System.Printing;
using System.Windows.Documents.Serialization;
using System.Windows.Xps.Packaging;
using System.Windows.Markup;
using System.Windows.Threading;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Xps.Serialization;

namespace RalviDor
{
	[Guid("914EC481-C120-4806-9A66-DE7E744A0851")]
	[ComVisible(true)]
	public interface IValreRiaAppExternWindow
	{
		double SoundLength { get; set; }
		double SoundPosition { get; set; }
		string FormattedSoundPosition { get; set; }
		int PerPositionValue { get; set; }
		bool TurnOffDpiAwareness();
		object SetSpecificFunction(ValreRiaAppExternWindow.ValreRiaAppFunctions thisFunction, ref object thisValue);
		void ValreRiaAppShow();
		void CloseValreRiaAppWindow();
	}
}
