/*
 * Buffers device message events and LED commands in arrival order instead of acting on them, then
 * replays them onto another DeviceAdapter when ApplyTo is called. Both overrides only enqueue, so
 * nothing reaches a device until ApplyTo runs, and messages and LED commands keep their relative
 * order. The Queue property creates the queue on first enqueue. ApplyTo reads the backing field
 * directly, so it can return at once when nothing was ever buffered.
 */
using System.Collections.Generic;
using ValreRia.Core.Device;

namespace RalviDor
{
    internal class EventsQueuingAdapter : DeviceAdapter
    {
        /// <summary>
        /// Common base so messages and LED commands can share one queue; ApplyTo tells them apart
        /// by their runtime type.
        /// </summary>
        private abstract class DeviceEvent
        {
            protected DeviceEvent()
            {
            }
        }

        private class MessageEvent : DeviceEvent
        {
            public DNDeviceMessageID Id;

            public MessageEvent(DNDeviceMessageID id)
            {
                Id = id;
            }
        }

        private class LEDLight : DeviceEvent
        {
            public ExtLedType LampNr;

            public ExtLed State;

            public ExtLightCmd Cmd;

            /// <summary>
            /// Cmd defaults to NoCmd, the same default as the SetLEDLight override, so an event
            /// recorded without a command replays without one.
            /// </summary>
            public LEDLight(ExtLedType lampNr, ExtLed state, ExtLightCmd cmd = ExtLightCmd.NoCmd)
            {
                LampNr = lampNr;
                State = state;
                Cmd = cmd;
            }
        }

        private Queue<DeviceEvent> queue;

        private Queue<DeviceEvent> Queue
        {
            get
            {
                // Capacity 2 is only the starting size; the queue grows as more events arrive.
                return queue ?? (queue = new Queue<DeviceEvent>(2));
            }
            set
            {
                queue = value;
            }
        }

        public EventsQueuingAdapter(EnumDevices deviceId)
        {
            DeviceId = deviceId;
        }

        public override void ProcessMessageEvent(DNDeviceMessageID messageId)
        {
            Queue.Enqueue(new MessageEvent(messageId));
        }

        internal override void SetLEDLight(ExtLedType lampNr, ExtLed state, ExtLightCmd cmd = ExtLightCmd.NoCmd)
        {
            Queue.Enqueue(new LEDLight(lampNr, state, cmd));
        }

        /// <summary>
        /// Replays every buffered event on the target in order and drains the queue, so calling this
        /// twice replays each event once.
        /// </summary>
        public void ApplyTo(DeviceAdapter adapter)
        {
            if (adapter == null || queue == null)
            {
                return;
            }
            // Null means the target's LED capability has not been checked yet; it is worked out on
            // the first LED event and reused for the rest of this call, so the error is logged at
            // most once per call.
            bool? deviceMayControlLED = null;
            // Each event is taken off the queue as it is applied, so a second ApplyTo replays
            // only what arrived after the first.
            while (queue.Count > 0)
            {
                DeviceEvent removed = queue.Dequeue();
                if (removed is MessageEvent messageEvent)
                {
                    adapter.ProcessMessageEvent(messageEvent.Id);
                }
                else if (removed is LEDLight ledLightMsg)
                {
                    if (!deviceMayControlLED.HasValue)
                    {
                        // Any adapter that is not a ValreRiaDeviceAdapter is assumed to handle
                        // LEDs; a ValreRia adapter needs a non-null LEDController.
                        deviceMayControlLED = !(adapter is ValreRiaDeviceAdapter) || ((ValreRiaDeviceAdapter)adapter).LEDController != null;
                        if (deviceMayControlLED == false && Logging.Log(Logging.Level.Error, Logging.Topic.LED))
                        {
                            Logging.Log($"{nameof(EventsQueuingAdapter)}.{nameof(ApplyTo)}({ledLightMsg.LampNr}, {ledLightMsg.State}, {ledLightMsg.Cmd}): Target device {adapter.DeviceId} does not support LED control.");
                        }
                    }
                    // When the target cannot control LEDs, LED events are still dequeued and thus
                    // discarded, while message events go on being forwarded.
                    if (deviceMayControlLED == true)
                    {
                        adapter.SetLEDLight(ledLightMsg.LampNr, ledLightMsg.State, ledLightMsg.Cmd);
                    }
                }
            }
        }
    }
}
