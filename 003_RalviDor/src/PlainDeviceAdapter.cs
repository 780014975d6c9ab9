/*
 * Forwards every message unchanged through SendFilteredMessageEvent with the flag false, where
 * FootswitchAdapter passes true.
 */
using System;
using ValreRia.Core.Device;

namespace RalviDor
{
    internal class PlainDeviceAdapter : ValreRiaDeviceAdapter
    {
        public PlainDeviceAdapter(DNFrameworkDevice frameworkDevice, IntPtr messageHwnd) : base(frameworkDevice, messageHwnd)
        {
        }

        public override void ProcessMessageEvent(DNDeviceMessageID messageId)
        {
            SendFilteredMessageEvent(messageId, false);
        }
    }
}
