// Stand-in for the Artefact.Animation package (not served here): a timer that calls back once unless
// stopped, and eases that set their end value after their time and then report completion. Nothing
// is drawn in between.
using System;
using System.Threading.Tasks;
using System.Windows;
using AbCommons.Helper;

namespace Artefact.Animation
{
    public class Timeout
    {
        private readonly int _milliseconds;
        private readonly bool _runOnGuiThread;
        private Action _onComplete;
        private int _run;

        public Timeout(int milliseconds, bool runOnGuiThread)
        {
            _milliseconds = milliseconds;
            _runOnGuiThread = runOnGuiThread;
        }

        public Timeout OnComplete(Action onComplete)
        {
            _onComplete = onComplete;
            return this;
        }

        public void Start()
        {
            // Only the latest start calls back; Stop and each new start leave earlier ones behind.
            var run = ++_run;
            Task.Delay(_milliseconds).ContinueWith(_ =>
            {
                if (_runOnGuiThread)
                    ViewHelper.ExecuteOnGuiThread(() => Complete(run));
                else
                    Complete(run);
            });
        }

        public void Stop()
        {
            _run++;
        }

        private void Complete(int run)
        {
            if (run == _run)
                _onComplete?.Invoke();
        }
    }

    public delegate double EaseFunction(double progress);

    public static class AnimationTransitions
    {
        public static readonly EaseFunction QuadEaseOut = progress => -progress * (progress - 2);
        public static readonly EaseFunction QuadEaseIn = progress => progress * progress;
    }

    public delegate void EaseCompleteHandler(EaseObject easeObject, double percent);

    public class EaseObject
    {
        public event EaseCompleteHandler Complete;

        internal void OnComplete()
        {
            Complete?.Invoke(this, 1);
        }
    }

    public static class ArtefactAnimator
    {
        public static EaseObject AddEase(DependencyObject target, DependencyProperty property, double to, double seconds, EaseFunction ease)
        {
            var easeObject = new EaseObject();
            Task.Delay(TimeSpan.FromSeconds(seconds)).ContinueWith(_ => ViewHelper.ExecuteOnGuiThread(() =>
            {
                target.SetValue(property, to);
                easeObject.OnComplete();
            }));
            return easeObject;
        }
    }
}
