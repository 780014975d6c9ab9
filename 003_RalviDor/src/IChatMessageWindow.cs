/*
 * COM contract for a chat message window. Callers open it modeless or modal for a user name,
 * optionally with a file path, and route other actions through SetSpecificFunction. That method
 * takes a ChatMessageFunctions selector, exchanges data through a by-reference object and returns
 * an object.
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

namespace RalviDor
{
    [Guid("E1D1FC35-00C7-4EBC-A87A-643284C967A0")]
    [ComVisible(true)]
    public interface IChatMessageWindow
    {
        void Show(string userName, string pathOfFile = "");
        void ShowModal(string userName, string pathOfFile = "");
        string ChatFilename { get; set; }
        string Typist { get; set; }
        bool TurnOffDpiAwareness();
        object SetSpecificFunction(ChatMessageWindow.ChatMessageFunctions thisFunction, ref object thisValue);
        void CloseValreRiaAppWindow();
    }
}
