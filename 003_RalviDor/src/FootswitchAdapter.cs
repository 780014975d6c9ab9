/*
 * Lets each of four footswitch pedals act as a configurable function before its messages are
 * forwarded. The constructor reads one setting per pedal from ValreRiaIni, turns it into a
 * Function with FunctionOf, and uses MappingOf to fill Mapping with the message that each pedal's
 * on and off events should become. ProcessMessageEvent then looks each incoming message up in
 * Mapping and passes the result to SendFilteredMessageEvent with the flag true.
 */
using ValreRia.Core.Device;
using System;
using System.Collections.Generic;

namespace RalviDor
{
    internal class FootswitchAdapter : ValreRiaDeviceAdapter
    {
        private enum Function
        {
            Rew,
            FF,
            Play,
            Rec,
            EOL,
            None
        }

        /// <summary>
        /// Keys are the eight pedal on/off messages; a null value means the message is swallowed.
        /// </summary>
        private readonly Dictionary<DNDeviceMessageID, DNDeviceMessageID?> Mapping;

        public FootswitchAdapter(DNFrameworkDevice frameworkDevice, IntPtr messageHwnd) : base(frameworkDevice, messageHwnd)
        {
            Mapping = new Dictionary<DNDeviceMessageID, DNDeviceMessageID?>(8);
            Function rew = FunctionOf(ValreRiaIni.FSREW, Function.Rew);
            Function ff = FunctionOf(ValreRiaIni.FSFF, Function.FF);
            Function play = FunctionOf(ValreRiaIni.FSPLAY, Function.Play);
            // The fourth pedal's setting defaults to EOL and drives the FS_EOL messages; Rec has
            // no pedal of its own and appears only when a pedal is configured for it.
            Function eol = FunctionOf(ValreRiaIni.FSPedal4, Function.EOL);
            Mapping[DNDeviceMessageID.FS_REW_on] = MappingOf(rew, on: true);
            // For a pedal set to FSNONE the off message maps to null and is dropped. Example:
            // FSREW = "FSREC" makes FS_REW_on become FS_REC_on and FS_REW_off become FS_REC_off.
            Mapping[DNDeviceMessageID.FS_REW_off] = ((rew == Function.None) ? null : (DNDeviceMessageID?)MappingOf(rew, on: false));
            Mapping[DNDeviceMessageID.FS_FF_on] = MappingOf(ff, on: true);
            Mapping[DNDeviceMessageID.FS_FF_off] = ((ff == Function.None) ? null : (DNDeviceMessageID?)MappingOf(ff, on: false));
            Mapping[DNDeviceMessageID.FS_PLAY_on] = MappingOf(play, on: true);
            Mapping[DNDeviceMessageID.FS_PLAY_off] = ((play == Function.None) ? null : (DNDeviceMessageID?)MappingOf(play, on: false));
            Mapping[DNDeviceMessageID.FS_EOL_on] = MappingOf(eol, on: true);
            Mapping[DNDeviceMessageID.FS_EOL_off] = ((eol == Function.None) ? null : (DNDeviceMessageID?)MappingOf(eol, on: false));
        }

        public override void ProcessMessageEvent(DNDeviceMessageID messageId)
        {
            // Messages without an entry, such as the FS_STOP ones, pass through unchanged.
            if (!Mapping.TryGetValue(messageId, out var mappedMessageId))
            {
                mappedMessageId = messageId;
            }
            if (mappedMessageId.HasValue)
            {
                SendFilteredMessageEvent(mappedMessageId.Value, true);
            }
        }

        private static Function FunctionOf(string valreRiaIniMapping, Function @default)
        {
            // Matching ignores case; any unrecognised value falls back to the pedal's own default
            // function.
            return valreRiaIniMapping.ToUpperInvariant() switch
            {
                "FSREW" => Function.Rew,
                "FSFF" => Function.FF,
                "FSPLAY" => Function.Play,
                "FSREC" => Function.Rec,
                "FSEOL" => Function.EOL,
                "FSNONE" => Function.None,
                _ => @default,
            };
        }

        private static DNDeviceMessageID MappingOf(Function function, bool on)
        {
            // Any other function, None included, yields the default DNDeviceMessageID value.
            return function switch
            {
                Function.Rew => on ? DNDeviceMessageID.FS_REW_on : DNDeviceMessageID.FS_REW_off,
                Function.FF => on ? DNDeviceMessageID.FS_FF_on : DNDeviceMessageID.FS_FF_off,
                Function.Play => on ? DNDeviceMessageID.FS_PLAY_on : DNDeviceMessageID.FS_PLAY_off,
                Function.Rec => on ? DNDeviceMessageID.FS_REC_on : DNDeviceMessageID.FS_REC_off,
                Function.EOL => on ? DNDeviceMessageID.FS_EOL_on : DNDeviceMessageID.FS_EOL_off,
                _ => default(DNDeviceMessageID),
            };
        }

    }
}
