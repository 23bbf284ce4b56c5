/*
 * Drives the game through text commands, as a player would, and checks what the scene shows
 * afterwards: the HP and fuel bar texts, lines of the screen dump, timeline track mutes and
 * positions. Each test inherits from Play, whose constructor rebuilds the scene, nulls the three
 * singletons, seeds the random generator and steps one frame, so every test starts at 100 HP and
 * 100 fuel. Do passes each command in order to Program.Run, and Count reads the dump line by line.
 * Tests run one at a time because the engine state they share is static.
 */
using UnityEngine;
using UnityEngine.Playables;
using Xunit;

/// <summary>One test for each thing the game does, played as a player would.</summary>
public class GameplayTests : Play
{
    [Fact]
    public void StartShowsFullHpAndStartingFuel()
    {
        // Right after the constructor's single frame, both bars already show their starting texts,
        // and later tests measure fuel from that 100.
        Assert.Equal("100/100", scene.hpBar.mesh.text);
        Assert.Equal("100/500", scene.fuelBar.mesh.text);
    }

    [Fact]
    public void WalkMovesAtMoveSpeedAndLoopsTheWalkTrack()
    {
        Do("axis 1", "wait 1");

        // Precision 1 compares to one decimal place, so after axis 1 and wait 1 the player's x
        // must round to 3.0.
        Assert.Equal(3, scene.player.transform.position.x, 1);
        // Muted reads the director's timeline track by index. Walking leaves track 1 playing and
        // tracks 2 and 3 muted, and the Loop wrap mode with a nonzero time shows the timeline is
        // running and will repeat.
        Assert.False(Muted(1));
        Assert.True(Muted(2) && Muted(3));
        Assert.Equal(DirectorWrapMode.Loop, scene.playerDirector.extrapolationMode);
        Assert.True(scene.playerDirector.time > 0);
    }

    [Fact]
    public void ClickAboveGroundSpendsFuelAndLaunchesALass()
    {
        Do("mouse 5 5", "click");

        // One click above ground costs one fuel, 100 to 99, and the bar text follows with no wait
        // in between.
        Assert.Equal(99, Fuel);
        Assert.Equal("99/500", scene.fuelBar.mesh.text);
        Assert.Equal(1, Count("Lass(Clone)"));

        // Destroy only queues the gun until the frame ends, so the wait before the second click
        // lets it go. With no gun the click spends nothing and fuel stays 99.
        Object.Destroy(scene.lassGun);
        Do("wait 0.1", "click");
        Assert.Equal(99, Fuel);
    }

    [Fact]
    public void LassFliesStraightThenTurnsToItsTargetAndHitsIt()
    {
        Do("mouse 30 3.5", "click", "wait 0.2");
        // The dump prints x with two decimals, so this prefix shows the lass is still at x 0.00
        // after 0.2, flying straight before it turns toward the target near x 30.
        Assert.Contains("Lass(Clone) (0.00, ", Screen);

        Do("wait 8");
        // By the end of wait 8 the hit has landed: the boss's hp reads 8 and no lass is left on
        // screen.
        Assert.Equal(8, scene.boss.GetComponent<Boss>().hp);
        Assert.Equal(0, Count("Lass(Clone)"));
    }

    [Fact]
    public void GatheredFuelUnlocksTheMultiMissile()
    {
        LayPipeToOil();
        // The chain's payouts during wait 5.2 raise gathered fuel far enough to activate the
        // multi-missile.
        Do("wait 5.2");
        Assert.True(scene.multiMissile.activeSelf);

        var fuel = Fuel;
        Do("mouse 5 5", "click");
        // With the multi-missile active, one click launches three missiles and spends one fuel for
        // each, three in all.
        Assert.Equal(3, Count("Missile(Clone)"));
        Assert.Equal(fuel - 3, Fuel);
    }

    [Fact]
    public void MonsterWalksToThePlayerHitsAndDies()
    {
        scene.creator.CreateMonster(MonsterCreator.PositionType.Left);
        var slime = scene.creator.GetComponentsInChildren<Monster>()[0].transform;
        // A Left spawn starts at x -8 and, within three waits, has moved past -6 toward the player
        // at x 0.
        Assert.Equal(-8, slime.position.x);
        Do("wait 3");
        Assert.True(slime.position.x > -6);

        Do("wait 7");
        // By the end of wait 10 the slime has hit once for 10 of the 100 HP and is gone, with one
        // Puff left in its place.
        Assert.Equal("90/100", scene.hpBar.mesh.text);
        Assert.Equal(0, Count("Slime(Clone)"));
        Assert.Equal(1, Count("Puff(Clone)"));
    }

    [Fact]
    public void EnteringTheSpawnZoneSpawnsTheNamedGroupOnce()
    {
        // Walking right for 2.7 and then stopping takes the player into the spawn zone. The group
        // named there gives one wolf and one slime, both placed to the player's right.
        Do("axis 1", "wait 2.7", "axis 0", "wait 1");

        Assert.Equal(1, Count("Wolf(Clone)"));
        Assert.Equal(1, Count("Slime(Clone)"));
        foreach (var monster in scene.creator.GetComponentsInChildren<Monster>())
        {
            Assert.True(monster.transform.position.x > scene.player.transform.position.x);
        }
    }

    [Fact]
    public void RandomSpawnsComeFromTheGroupThatTheFuelSelects()
    {
        // Adding 100 raises fuel from 100 to 200, which selects the second random group, as
        // RuleTests checks. The 12.1 wait then yields one wolf and no slime.
        ResourceManager.Instance.AddResource(100);
        scene.randomSpawns.enabled = true;
        Do("wait 12.1");

        Assert.Equal(1, Count("Wolf(Clone)"));
        Assert.Equal(0, Count("Slime(Clone)"));
    }

    [Fact]
    public void EnemyMobIsPushedAwayFromTheHit()
    {
        Do("mouse -6 1", "click", "wait 3");

        // The hit at x -6 pushes the mob left: its x velocity is negative with magnitude 3 to
        // three decimals, and the mob stays active.
        var velocity = scene.mob.GetComponent<Rigidbody2D>().velocity;
        Assert.True(velocity.x < 0);
        Assert.Equal(3, velocity.magnitude, 3);
        Assert.True(scene.mob.activeSelf);
    }

    [Fact]
    public void BossHitsThePlayerInItsBox()
    {
        // At x 26 the player stands in the boss's box. HP is still full at 3.4 and 20 lower at
        // 3.6, so the boss's hit lands between those two times.
        scene.player.transform.position = new Vector3(26, 0.5f);
        Do("wait 3.4");
        Assert.Equal("100/100", scene.hpBar.mesh.text);

        Do("wait 0.2");
        Assert.Equal("80/100", scene.hpBar.mesh.text);
    }

    [Fact]
    public void DeathEndsThePlayersPlay()
    {
        scene.player.transform.position = new Vector3(26, 0.5f);
        // At 20 per hit, five hits take 100 HP to 0 by 15.6. After that, axis -1 moves nothing:
        // the player is inactive and stays at x 26.
        Do("wait 15.6", "axis -1", "wait 1");

        Assert.Equal("0/100", scene.hpBar.mesh.text);
        Assert.False(scene.player.activeInHierarchy);
        Assert.Equal(26, scene.player.transform.position.x);
    }

    [Fact]
    public void SittingDownLaysAPipeChain()
    {
        // Key S sits the player down. The walk axis then leaves x at 0, track 2 plays, the sprite
        // is collect and a joint appears at (0, -1).
        Do("key S", "axis 1", "wait 0.2");
        Assert.Equal(0, scene.player.transform.position.x);
        Assert.False(Muted(2));
        Assert.Equal("collect", PlayerSprite);
        Assert.Contains("Joint(Clone) (0.00, -1.00) joint", Screen);

        Do("mouse 0 -1", "click", "mouse 4 -3.8", "wait 0.2");
        // The preview pipe sits at the midpoint of its joints, ((0+4)/2, (-1-3.8)/2) = (2, -2.4),
        // with a new joint at the mouse.
        Assert.Contains("Pipeline(Clone) (2.00, -2.40) pipe", Screen);
        Assert.Contains("Joint(Clone) (4.00, -3.80) joint", Screen);

        Do("click", "wait 0.1");
        // Placing a pipe costs its length, √(4² + 2.8²) = √23.84 ≈ 4.883, which leaves about
        // 95.117 fuel. The next preview pipe makes two pipes, and a right click removes one of
        // them.
        Assert.Equal(100 - Vector2.Distance(new Vector2(0, -1), new Vector2(4, -3.8f)), Fuel, 3);
        Assert.Equal(2, Count("Pipeline(Clone)"));

        Do("rclick", "wait 0.1");
        Assert.Equal(1, Count("Pipeline(Clone)"));
    }

    [Fact]
    public void PlacedChainOnADepositCollectsFuel()
    {
        LayPipeToOil();
        var fuel = Fuel;
        Do("wait 3");

        // Three waits on the deposit add 30 fuel and switch the pipe to its collecting sprite. The
        // bar shows the fuel cut to an integer, so 95.117 + 30 = 125.117 reads 125/500.
        Assert.Contains("Pipeline(Clone) (2.00, -2.40) pipe-collect", Screen);
        Assert.Equal(fuel + 30, Fuel);
        Assert.Equal(((int)Fuel).ToString() + "/500", scene.fuelBar.mesh.text);
    }

    [Fact]
    public void StandingUpDiscardsAllPipes()
    {
        LayPipeToOil();
        // Key W stands the player up: track 3 plays and the sprite is fight.
        Do("key W");
        Assert.False(Muted(3));
        Assert.Equal("fight", PlayerSprite);

        var fuel = Fuel;
        // After that, walking moves the player again. One pipe is left, shown disabled, and fuel
        // is unchanged, so no payout comes in and no cost is refunded.
        Do("axis 1", "wait 2");
        Assert.True(scene.player.transform.position.x > 0);
        Assert.Equal(1, Count("Pipeline(Clone)"));
        Assert.Contains("Pipeline(Clone) (2.00, -2.40) pipe-disabled", Screen);
        Assert.Equal(fuel, Fuel);
    }

    [Fact]
    public void ClickCheckLogsItsNameAsAnError()
    {
        // Said captures console output, which lets the Debug error from the click check at (-10,
        // 6) be matched.
        Assert.Contains("Error: ClickButton", Said("mouse -10 6", "click"));
    }

    [Fact]
    public void CableTuningStepsFieldsWithinTheirLimits()
    {
        // Each printed value stays within the last two numbers given: slack is 1 within 0 and 1,
        // segments is 9 within 0 and 20, and pixelSnap, a bool, prints False.
        Assert.Contains("slack = 1", Said("tune slack 0.7 0 1"));
        Assert.Contains("segments = 9", Said("tune segments 0.1 0 20"));
        Assert.Contains("pixelSnap = False", Said("tune pixelSnap 1 0 1"));
    }
}
