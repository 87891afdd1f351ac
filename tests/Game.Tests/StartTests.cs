/*
 * Starts the scene with no input and checks the menu demo and the camera placement. The demo test
 * samples every tower's surprise count once a second for a minute and counts how often the demo
 * restarts. The arena test starts at 2048x1440 and checks the four corner touch areas and the
 * towers they lead to.
 */
using UnityEngine;
using Xunit;

[Collection("engine")]
public class StartTests
{
    [Fact]
    public void TheMenuDemoCollectsSurprisesWithNoInput()
    {
        Run.Start();
        Assert.Equal(mk_derby_main.STATE_MENU, Run.Main.getState());
        Assert.True(Run.Printed("Animator Canvas: go_menu"));
        Assert.True(Run.Printed("Play MAIN_MENU"));
        // A tower's fifth surprise restarts the demo: every count goes back to 0.
        int most = 0, restarts = 0;
        for (int second = 0; second < 60; second++)
        {
            Run.Do("wait 1");
            // high is the largest count this second and total their sum; a zero total after most
            // reached 4 counts as a restart, so counts climbing to 4 and then all 0 give one
            // restart.
            int high = 0, total = 0;
            foreach (string name in Scene.TowerNames) { high = System.Math.Max(high, Run.Tower(name).getSurpriseWin()); total += Run.Tower(name).getSurpriseWin(); }
            if (total == 0 && most >= 4) restarts++;
            most = total == 0 ? 0 : System.Math.Max(most, high);
        }
        Assert.True(restarts > 0);
        Assert.True(Run.Printed("Animator spawn: play_anim"));
        Assert.True(Run.Printed("PlayOneShot POP"));
        Assert.Empty(EngineHost.exceptions);
    }

    [Fact]
    public void TheArenaFollowsTheScreenEdgeAndEachCornerReachesItsTower()
    {
        Run.Start("--size", "2048x1440");
        setCamera placer = Run.Find<setCamera>("global/Main Camera");
        Assert.True(placer.validRepositioning);
        Assert.True(Run.Tower("tower_green").transform.position.x < -6.5f);
        Assert.True(Run.Tower("tower_blue").transform.position.x > 6.5f);
        // Each corner is 448 by 320 pixels at x 0 or 1600 and y 0 or 1120, since 2048 − 448 = 1600
        // and 1440 − 320 = 1120; order follows Scene.TowerNames.
        Rect[] expected = { new Rect(0, 0, 448, 320), new Rect(1600, 0, 448, 320), new Rect(0, 1120, 448, 320), new Rect(1600, 1120, 448, 320) };
        for (int i = 0; i < 4; i++)
        {
            Assert.Equal(expected[i], placer.arr_TouchThing[i]._rect);
            Assert.Same(Run.Tower(Scene.TowerNames[i]), placer.arr_TouchThing[i]._tower);
        }

        // A click at 2000,1400 falls in the rectangle at 1600,1120 and selects tower_orange,
        // leaving green unselected.
        Run.Do("send Canvas deactivateTowers", "send Canvas view3DLogo", "down 2000 1400", "up 2000 1400");
        Assert.Equal(mk_parameter.STATE_SELECTED, Run.Tower("tower_orange").getState());
        Assert.Equal(mk_parameter.STATE_WAIT_TO_SELECT, Run.Tower("tower_green").getState());
    }
}
