/*
 * Drives a two-player local game through tapped UI actions and checks that the log list, roll
 * button and logo scale reach expected values over time.
 */
using UnityEngine;
using Xunit;

namespace Tests
{
    public class UIPartsTests : GameTest
    {
        [Fact]
        public void TheLogListButtonsAndTitleTextAnimate()
        {
            StartLocalGame(2);
            Transform logList = Game.mLogParent;
            // Each tap gets half a second to finish before the next, so the list should settle at
            // x 300.
            Run("tap BoardTweenController BoardTweenController.OnLogListTween");
            Wait(0.5f);
            Run("tap BoardTweenController BoardTweenController.OnLogListTween");
            Wait(0.5f);
            Assert.Equal(300f, logList.localPosition.x, 3);

            Transform roll = UI.mRollButton.transform;
            Run("tap UIAnimator UIAnimator.AnimateButton mRollButton");
            // The scale right after the tap must exceed 1, then be back at 1 after 0.3 seconds.
            Assert.True(roll.localScale.y > 1f);
            Wait(0.3f);
            Assert.Equal(1f, roll.localScale.y, 3);

            Transform title = Find<TestScript>("Logo").transform;
            float[] scales = new float[4];
            // Takes four samples half a second apart. At least one must be below 1.6 and one above
            // 1.4.
            for (int i = 0; i < 4; i++) { Wait(0.5f); scales[i] = title.localScale.x; }
            Assert.Contains(scales, s => s < 1.6f);
            Assert.Contains(scales, s => s > 1.4f);
            NoErrors();
        }
    }
}
