/*
 * Converts a playback time to a frame number using the frame rate given at construction.
 */
using System;

namespace GalteDex2.Helper {
    public class FrameHelper {
        private double fps;
        private TimeSpan duration;
        private double totalFrames;

        public FrameHelper(float FPS, TimeSpan Duration) {
            this.fps = FPS;
            this.duration = Duration;
            totalFrames = duration.TotalSeconds * fps;
        }

        public double GetCurrentFrame(TimeSpan currentTime) {
            // Math.Round rounds halves to even, so 2.5 s at 25 fps is 62.5 and gives frame 62.
            return Math.Round(currentTime.TotalSeconds * fps);
        }
    }
}
