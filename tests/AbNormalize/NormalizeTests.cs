/*
 * Runs the AbNormalize normalizer on a quiet tone made on the fly and on a missing file, and reads
 * each outcome through the StatusVo it reports into. It also checks that StatusVo folds a burst of
 * Progress changes into one notification. Each file goes in a fresh temporary folder, so no test
 * sees another's files.
 */
using System.ComponentModel;
using System.IO;
using System.Threading;
using AbNormalize.ViewModel.Vo;
using Tests.Support;
using Xunit;

namespace Tests.AbNormalize
{
    public class NormalizeTests
    {
        [Fact]
        public async System.Threading.Tasks.Task NormalizingAQuietToneRaisesItsLoudnessInPlace()
        {
            string file = Media.Tone(Path.Combine(Media.NewTempFolder(), "quiet.mp3"), 3, 0.02);
            double before = Media.MeanVolume(file);
            var status = new StatusVo();

            await global::AbNormalize.Api.NormalizeFile(status, file);

            Assert.Equal(file, status.FilePath);
            Assert.True(status.Completed);
            Assert.False(status.Error);
            Assert.Equal(100, status.Progress);
            // The mean volume of the same path, as Media.MeanVolume measures it, must rise by more
            // than 10.
            Assert.True(Media.MeanVolume(file) > before + 10);
            // The folder holds just one file, so normalizing rewrote the input in place and left
            // no temporary or second copy beside it.
            Assert.Single(Directory.GetFiles(Path.GetDirectoryName(file)));
        }

        [Fact]
        public async System.Threading.Tasks.Task AMissingFileEndsInErrorWithoutThrowing()
        {
            var status = new StatusVo();

            // The awaited call must not throw; the failure shows only as Error set and Completed
            // left false.
            await global::AbNormalize.Api.NormalizeFile(status, Path.Combine(Media.NewTempFolder(), "missing.mp3"));

            Assert.True(status.Error);
            Assert.False(status.Completed);
        }

        [Fact]
        public void ABurstOfProgressChangesRaisesOnceWithTheLastValue()
        {
            var status = new StatusVo();
            int raised = 0;
            double seen = -1;
            status.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(StatusVo.Progress))
                {
                    Interlocked.Increment(ref raised);
                    seen = status.Progress;
                }
            };

            for (int i = 1; i <= 10; i++)
            {
                status.Progress = i;
            }
            // The wait is longer than StatusVo's delay before it raises Progress: ten quick sets
            // must give one notification carrying the last value, 10.
            Thread.Sleep(600);
            Assert.Equal(1, raised);
            Assert.Equal(10, seen);

            // A single later change raises its own notification, so the batching starts over after
            // each one it raises.
            status.Progress = 11;
            Thread.Sleep(600);
            Assert.Equal(2, raised);
            Assert.Equal(11, seen);
        }
    }
}
