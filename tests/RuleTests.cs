/*
 * Checks the edge cases of the game's rules through the same commands and screen dump as the
 * gameplay tests. The cases are pipe length and rock limits, capped deposit payouts, what counts
 * toward unlocks, the ground line for clicks, lass lifetime, group choice by fuel, weighted picks,
 * unknown spawn groups, damage rounding and the boss's box. Set writes private serialized fields
 * through reflection before a test plays, and the Play base gives each test a fresh scene with 100
 * fuel.
 */
using UnityEngine;
using Xunit;

/// <summary>The rules that the game rests on, where a fault would hide.</summary>
public class RuleTests : Play
{
    [Fact]
    public void PipeTooLongOrOverTheRockIsDisabledUnplaceableAndTurnsBackWhenFreed()
    {
        // A joint at (0, -1) with the mouse at (200, -1) gives a preview midpoint of (100, -1).
        // That pipe is too long, so it is disabled, and the click places nothing, leaving still
        // one pipe.
        Do("key S", "mouse 0 -1", "click", "mouse 200 -1", "wait 0.1", "click", "wait 0.1");
        Assert.Contains("Pipeline(Clone) (100.00, -1.00) pipe-disabled", Screen);
        Assert.Equal(1, Count("Pipeline(Clone)"));

        // Moving the mouse to (2, -1) shortens the pipe to length 2 with midpoint (1, -1), and it
        // turns back to enabled.
        Do("mouse 2 -1", "wait 0.1");
        Assert.Contains("Pipeline(Clone) (1.00, -1.00) pipe", Screen);

        // Toward (-4, -3) the midpoint is (-2, -2) and the pipe lies over the rock. It is disabled
        // again, and the click neither places it nor spends fuel.
        Do("mouse -4 -3", "wait 0.1", "click", "wait 0.1");
        Assert.Contains("Pipeline(Clone) (-2.00, -2.00) pipe-disabled", Screen);
        Assert.Equal(1, Count("Pipeline(Clone)"));
        Assert.Equal(100, Fuel);

        // Pointing at (0, -4) puts the midpoint at (0, -2.5), which clears the rock, so the pipe
        // is enabled again.
        Do("mouse 0 -4", "wait 0.1");
        Assert.Contains("Pipeline(Clone) (0.00, -2.50) pipe", Screen);
    }

    [Fact]
    public void DepositsLastPayoutIsCappedByWhatIsLeftThenItIsGone()
    {
        // Set drops the deposit's private hp to 25. Three waits alone paid 30 in
        // PlacedChainOnADepositCollectsFuel, yet four waits here add exactly 25, and the Oil
        // object is gone.
        Set(scene.deposit.GetComponent<Resource>(), "hp", 25);
        LayPipeToOil();
        var fuel = Fuel;
        Do("wait 4");

        Assert.Equal(fuel + 25, Fuel);
        Assert.Equal(0, Count("Oil"));
    }

    [Fact]
    public void SpendingFuelDoesNotCountTowardUnlocks()
    {
        // A pipe from (0, -1) to (60, -1) spends 60 and leaves 40. The multi-missile stays locked
        // because spent fuel is not counted toward it.
        Do("key S", "mouse 0 -1", "click", "mouse 60 -1", "wait 0.1", "click", "wait 0.1");

        Assert.Equal(40, Fuel, 3);
        Assert.False(scene.multiMissile.activeSelf);
    }

    [Fact]
    public void ClickAtOrBelowGroundFiresNothing()
    {
        // A click at y 0 is not above ground, so it launches nothing and spends no fuel.
        Do("mouse 5 0", "click");

        Assert.Equal(100, Fuel);
        Assert.Equal(0, Count("Lass(Clone)"));
    }

    [Fact]
    public void LassIsGoneOnATriggerContactOrTenSecondsAfterItsAirTime()
    {
        // A lass fired at (-10, 6) is gone within three waits, and the mob's velocity stays 0, so
        // the mob was not pushed.
        Do("mouse -10 6", "click", "wait 3");
        Assert.Equal(0, Count("Lass(Clone)"));
        Assert.Equal(0, scene.mob.GetComponent<Rigidbody2D>().velocity.magnitude);

        // A lass fired at (0, 50) meets nothing: it is still present after 10.2 and gone by 10.4.
        Do("mouse 0 50", "click", "wait 10.2");
        Assert.Equal(1, Count("Lass(Clone)"));
        Do("wait 0.2");
        Assert.Equal(0, Count("Lass(Clone)"));
    }

    [Fact]
    public void FuelSelectsTheClosestGroupAndTheWeightedPickSkipsWeightZero()
    {
        var groups = scene.randomSpawns.randomGroups;
        // With 100 fuel the first group is closest and with 200 the second. After removing 250, no
        // group is returned.
        Assert.Same(groups[0], scene.randomSpawns.GetRandomGroup());
        ResourceManager.Instance.AddResource(100);
        Assert.Same(groups[1], scene.randomSpawns.GetRandomGroup());
        ResourceManager.Instance.RemoveResource(250);
        Assert.Null(scene.randomSpawns.GetRandomGroup());

        var pick = new RandomTimeEvent.RandomGroup();
        pick.monsters.Add(new RandomTimeEvent.MonsterWeight { monster = scene.slimePrefab, weight = 0 });
        pick.monsters.Add(new RandomTimeEvent.MonsterWeight { monster = scene.wolfPrefab, weight = 2 });
        // With slime at weight 0 and wolf at weight 2, all five picks are wolves. Once the wolf's
        // weight is also 0, the sixth Create spawns nothing, leaving five wolves and no slime.
        for (int i = 0; i < 5; i++)
        {
            pick.Create(scene.creator.transform, new Vector3(), 1, 0);
        }
        pick.monsters[1].weight = 0;
        pick.Create(scene.creator.transform, new Vector3(), 1, 0);
        Assert.Equal(5, Count("Wolf(Clone)"));
        Assert.Equal(0, Count("Slime(Clone)"));
    }

    [Fact]
    public void UnknownGroupKeepsTheCurrentGroupAndBackSpawnsNothing()
    {
        // An unknown name keeps the current group. Back then spawns nothing, while Left spawns one
        // slime and no wolf.
        scene.creator.SwitchGroup("nope");
        scene.creator.CreateMonster(MonsterCreator.PositionType.Back);
        Assert.Equal(0, Count("Slime(Clone)"));

        scene.creator.CreateMonster(MonsterCreator.PositionType.Left);
        Assert.Equal(1, Count("Slime(Clone)"));
        Assert.Equal(0, Count("Wolf(Clone)"));
    }

    [Fact]
    public void MonsterDamageRoundsUpAndHpStopsAtZero()
    {
        scene.creator.CreateMonster(MonsterCreator.PositionType.Left);
        var slime = scene.creator.GetComponentsInChildren<Monster>()[0];
        Do("wait 0.1");

        // The slime has 3 hp, so 1.2 damage rounds up to 2, leaving 1 and showing 1/3. Another 5
        // would give -4, but hp stops at 0, the slime is removed and one Puff appears.
        slime.OnDamageTaken(1.2f, 0, new Vector2());
        Assert.Equal("1/3", slime.hpView.mesh.text);
        slime.OnDamageTaken(5, 0, new Vector2());
        Do("wait 0.1");
        Assert.Equal(0, slime.hp);
        Assert.Equal(0, Count("Slime(Clone)"));
        Assert.Equal(1, Count("Puff(Clone)"));
    }

    [Fact]
    public void BossMissesAPlayerWhoLeftTheBoxAndIsGoneAtZeroHp()
    {
        // The player stays at x 34 until 3.1 and then leaves for x 20 before the boss's hit lands,
        // so HP stays full.
        scene.player.transform.position = new Vector3(34, 0.5f);
        Do("wait 3.1");
        scene.player.transform.position = new Vector3(20, 0.5f);
        Do("wait 1");
        Assert.Equal("100/100", scene.hpBar.mesh.text);

        // Five lasses fired at the boss bring its hp to 0 and deactivate it.
        Do("mouse 30 3.5", "click", "click", "click", "click", "click", "wait 8");
        Assert.Equal(0, scene.boss.GetComponent<Boss>().hp);
        Assert.False(scene.boss.activeSelf);
    }
}
