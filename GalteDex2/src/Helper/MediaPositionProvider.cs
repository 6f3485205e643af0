/*
 * Relays a playback position to subscribers of positionEvent, with itself as sender. Raising it
 * with no subscribers does nothing.
 */
using System;

namespace GalteDex2.Helper {
    public class MediaPositionProvider {
        public delegate void ReportPositionUpdateEvent(object sender, TimeSpan currentPosition);
        public event ReportPositionUpdateEvent positionEvent;

        public void OnRaiseUpdateEvent(TimeSpan currentPosition) {
            if (positionEvent != null) {
                positionEvent(this, currentPosition);
            }
        }
    }
}
