/*
 * Relays a blocked or unblocked flag to updateEvent subscribers, with itself as sender.
 */
namespace GalteDex2.Helper {
    public class SmoothSliderHelper {
        public delegate void SliderUpdateEvent(object sender, bool isBlocked);
        public event SliderUpdateEvent updateEvent;

        public void OnRaiseUpdateEvent(bool isBlocked) {
            if (updateEvent != null) {
                updateEvent(this, isBlocked);
            }
        }
    }
}
