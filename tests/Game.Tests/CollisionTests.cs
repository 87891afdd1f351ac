/*
 * Checks what the tower arms and a cannon do on contact. Each case starts a match, puts a scene
 * object onto a hand or beside the cannon, runs one frame through EngineHost.Frame and reads the
 * towers' states or the printed animator and audio lines.
 */
using UnityEngine;
using Xunit;

[Collection("engine")]
public class CollisionTests
{
    static Tower Green { get { return Run.Tower("tower_green"); } }
    static Transform Hand(string tower) { return GameObject.Find(tower + "/arm/derby_braccio").transform; }

    /// <summary>
    /// Brings green's arm out: once the tower rotates, a press and a 0.2 wait leave it in STATE_GO,
    /// the state both arm cases start from.
    /// </summary>
    static void Shoot()
    {
        Run.Match();
        Run.Until(() => Equals(Green.getState(), mk_parameter.STATE_ROTATE), 5);
        Run.Do("down 50 50", "wait 0.2");
        Assert.Equal(mk_parameter.STATE_GO, Green.getState());
    }

    [Fact]
    public void AnArmGoingOutTurnsBackAtAWall()
    {
        Shoot();
        GameObject.Find("enviroment/wall_north").transform.position = Hand("tower_green").position;
        EngineHost.Frame();
        Assert.Equal(mk_parameter.STATE_RETURN, Green.getState());
    }

    [Fact]
    public void AnArmMeetingASwingingArmTurnsBack()
    {
        Shoot();
        Tower violet = Run.Tower("tower_violet");
        Run.Until(() => Equals(violet.getState(), mk_parameter.STATE_ROTATE), 5);
        violet.timer_wait = 100;
        Hand("tower_violet").position = Hand("tower_green").position + new Vector3(0, 0, 0.5f);
        EngineHost.Frame();
        Assert.Equal(mk_parameter.STATE_RETURN, Green.getState());
        Assert.Equal(mk_parameter.STATE_ROTATE, violet.getState());
    }

    [Fact]
    public void ACannonPushesASurpriseAwayAndPlaysOnlyFromTheIdleSpawner()
    {
        Run.Match();
        Run.Until(() => mk_parameter.ar_surprises_in_game.length > 0, 10);
        GameObject surprise = (GameObject)mk_parameter.ar_surprises_in_game[0];
        Run.Do("wait 0.2");
        Transform cannon = GameObject.Find("enviroment/cannon_1").transform;
        surprise.transform.position = cannon.position + new Vector3(0.5f, 0, 0);
        EngineHost.Frame();
        // Placed 0.5 along x from the cannon, the surprise must leave along +x at a speed of 1, to
        // three decimals.
        Assert.Equal(1, surprise.GetComponent<Rigidbody>().velocity.x, 3);
        Assert.True(Run.Printed("Animator spawn: anim_cannon_1"));
        Assert.True(Run.Printed("PlayOneShot BOING_2 volume 0.5"));

        // With the spawner animator set to another state, touching the cannon again must print no
        // cannon animation; only output printed after the mark in before is searched.
        Run.Main.animSpawn.state = "egg_spawn";
        int before = Run.Output.Count;
        surprise.transform.position = Vector3.zero;
        EngineHost.Frame();
        surprise.transform.position = cannon.position + new Vector3(0.5f, 0, 0);
        EngineHost.Frame();
        Assert.DoesNotContain("Animator spawn: anim_cannon_1", Run.Output.GetRange(before, Run.Output.Count - before));
    }
}
