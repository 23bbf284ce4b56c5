/*
 * At random intervals it spawns one monster, chosen by weight from the group that suits the
 * current resource amount. Start schedules the first spawn. Update fires once that time passes,
 * reschedules, and calls RandomMonster, which picks a group and a side of the player and hands
 * both to RandomGroup.Create. Positions, parent and speed spread come from
 * MonsterCreator.Instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class RandomTimeEvent : MonoBehaviour
{
    public bool playerSitDown = true;
    public Vector2 randomTimeRange;

    [Serializable]
    public class MonsterWeight
    {
        public GameObject monster;
        public int weight;
    }

    [Serializable]
    public class RandomGroup
    {
        public int minEnergy;
        public List<MonsterWeight> monsters = new List<MonsterWeight>();

        public void Create(Transform parent, Vector3 position, float moveDirection, float randomOffset)
        {
            // 先获取总weight
            int totalWeight = 0;
            foreach (var weightM in monsters)
            {
                totalWeight += weightM.weight;
            }

            // 使用weight进行取值
            int randomValue = Random.Range(0, totalWeight);

            GameObject gameObject = null;
            // 使用随机值进行选择
            for (int i = 0; i < monsters.Count; i++)
            {
                MonsterWeight item = monsters[i];
                // The random value runs from 0 to totalWeight - 1, and each item claims a band of
                // values: with weights 3 and 1, values 0 to 2 pick the first, while 3 becomes 0
                // after subtracting 3 and picks the second, giving odds of 3 to 1.
                if (randomValue < item.weight)
                {
                    gameObject = item.monster;
                    break;
                }
                randomValue -= item.weight;
            }

            // An empty list, or weights that sum to zero, selects nothing and spawns nothing.
            if (gameObject == null)
            {
                return;
            }

            // Placement matches MonsterCreator's groups: local y and z are zeroed and a random
            // speed factor is applied.
            var instance = Instantiate(gameObject, position, Quaternion.identity, parent);
            var localPos = instance.transform.localPosition;
            localPos.y = localPos.z = 0;
            instance.transform.localPosition = localPos;
            float speedAdditive = UnityEngine.Random.Range(-randomOffset, randomOffset);
            instance.GetComponent<Monster>().SetMoveDirection(moveDirection, speedAdditive);
        }
    }

    public List<RandomGroup> randomGroups = new List<RandomGroup>();
    private float randomTime;
    public void Start()
    {
        // The first spawn time is a random delay drawn from randomTimeRange, counted from Start.
        randomTime = Time.time + Random.Range(randomTimeRange.x, randomTimeRange.y);
    }

    /// <summary>
    /// Returns the group whose minEnergy the resource meets most closely: the eligible group with the
    /// highest minEnergy, the first of equals in list order.
    /// </summary>
    public RandomGroup GetRandomGroup()
    {
        var res = Singlton<ResourceManager>.Instance.GetResource();
        float resultValue = float.MaxValue;
        RandomGroup result = null;
        foreach (var randomGroup in randomGroups)
        {
            // With resource 120 and groups at minEnergy 0, 100 and 200, the 200 group is skipped
            // and the 100 group wins with a gap of 20.
            if (res < randomGroup.minEnergy)
            {
                continue;
            }

            if (res - randomGroup.minEnergy < resultValue)
            {
                result = randomGroup;
                resultValue = res - randomGroup.minEnergy;
            }
        }

        // This is null when every group needs more resource than is held, or when the list is
        // empty.
        return result;
    }

    // Update is called once per frame
    public void Update()
    {
        if (Time.time > randomTime)
        {
            // The next time is set before spawning, so a slot that spawns nothing still waits a
            // full interval.
            randomTime = Time.time + Random.Range(randomTimeRange.x, randomTimeRange.y);
            RandomMonster();
        }
    }

    private void RandomMonster()
    {
        var group = GetRandomGroup();
        if (group == null)
        {
            return;
        }

        Vector3 position;
        float monsterMoveDir;
        // Range(0, 2) returns 0 or 1, so each side has an even chance.
        if (Random.Range(0, 2) == 0)
        {
            position = PlayerController.Instance.transform.position - new Vector3(MonsterCreator.Instance.leftOffset, 0, 0);
            monsterMoveDir = 1;
        }
        else
        {
            position = PlayerController.Instance.transform.position + new Vector3(MonsterCreator.Instance.rightOffset, 0, 0);
            monsterMoveDir = -1;
        }

        group.Create(MonsterCreator.Instance.transform, position, monsterMoveDir, MonsterCreator.Instance.randomOffset);
    }
}
