/*
 * Runs one capture session of MotionSkeleton through start, a hot-spot reading from fed hand
 * positions, a preview update and stop, and checks that every reading falls back once capture has
 * ended.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class MotionSkeletonTests : EngineTest
    {
        [Fact]
        public void CaptureRunsFromStartToStop()
        {
            Assert.True(MotionSkeleton.Start());
            // A second Start while capture is already running returns false.
            Assert.False(MotionSkeleton.Start());

            int spot = MotionSkeleton.addHotSpot(0.6f, 0.6f, 0.9f, 0.9f);
            Assert.True(spot > 0);
            Device.Feed(0.2f, 0.2f, 0.8f, 0.8f);
            // The right hand is fed at (0.8, 0.8), inside the spot's 0.6 to 0.9 box, and the test
            // expects 0.5 for that spot.
            Assert.Equal(0.5f, MotionSkeleton.testHotSpot(spot));
            Assert.Equal(0.8f, MotionSkeleton.getRHandX());

            int changes = 0;
            MotionSkeleton.OnPreviewChanged = () => changes++;
            MotionSkeleton.Update();
            Texture2D preview = MotionSkeleton.GetPreviewTexture();
            Assert.NotNull(preview);
            Assert.True(preview.width > 0 && preview.height > 0);
            Assert.Equal(1, changes);

            // After Stop the right hand reads 0.5 rather than the fed 0.8, the spot reads 0, and
            // no preview texture is left.
            Assert.True(MotionSkeleton.Stop());
            Assert.False(MotionSkeleton.isActive());
            Assert.Equal(0.5f, MotionSkeleton.getRHandX());
            Assert.Equal(0f, MotionSkeleton.testHotSpot(spot));
            Assert.Null(MotionSkeleton.GetPreviewTexture());
        }
    }
}
