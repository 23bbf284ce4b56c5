/*
 * Holds named groups of monster prefabs and spawns the whole current group beside the player.
 * Start publishes Instance, builds a key lookup and selects the first group. SwitchGroup changes
 * the selection, and CreateMonster spawns the selected group left or right of the player, each
 * monster heading toward the player. RandomTimeEvent reuses its offsets and transform.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using Random = UnityEngine.Random;

public class MonsterCreator : MonoBehaviour
{
    [Serializable]
    public class MonsterGroup
    {
        public string groupKey;
        public List<GameObject> monsters = new List<GameObject>();

        public void Create(Transform parent, Vector3 position, float moveDirection, float randomOffset)
        {
            foreach (var monster in monsters)
            {
                var instance = Instantiate(monster, position, Quaternion.identity, parent);
                var localPos = instance.transform.localPosition;
                // Zeroing local y and z keeps only the x offset, which puts each monster on the
                // parent's line.
                localPos.y = localPos.z = 0;
                instance.transform.localPosition = localPos;
                // With randomOffset 0.3, each monster gets an extra speed factor between -0.3 and
                // 0.3.
                float speedAdditive = UnityEngine.Random.Range(-randomOffset, randomOffset);
                instance.GetComponent<Monster>().SetMoveDirection(moveDirection, speedAdditive);
            }
        }
    }

    public float rightOffset;
    public float leftOffset;
    public float randomOffset;

    public List<MonsterGroup> groups = new List<MonsterGroup>();

    private Dictionary<string, MonsterGroup> groupTable;
    private MonsterGroup currentGroup;

    public static MonsterCreator Instance { get; private set; }
    // Start is called before the first frame update
    public void Start()
    {
        Instance = this;

        groupTable = new Dictionary<string, MonsterGroup>(groups.Count);
        foreach (var monsterGroup in groups)
        {
            // A repeated key keeps the later group, and a null key would make the dictionary
            // throw.
            groupTable[monsterGroup.groupKey] = monsterGroup;
        }

        // An empty groups list throws here.
        currentGroup = groups[0];
    }

    public void SwitchGroup(string groupKey)
    {
        // Unknown keys leave the current group unchanged.
        if (!groupTable.TryGetValue(groupKey, out var result))
        {
            return;
        }

        currentGroup = result;
    }

    public void CreateMonster(PositionType positionType)
    {
        switch (positionType)
        {
            case PositionType.Left:
                // Left spawns sit leftOffset to the left of the player with direction 1, so they
                // move right, and Right spawns mirror this; PositionType.Back matches no case and
                // spawns nothing.
                currentGroup.Create(transform, PlayerController.Instance.transform.position - new Vector3(leftOffset, 0, 0), 1, randomOffset);
                break;
            case PositionType.Right:
                currentGroup.Create(transform, PlayerController.Instance.transform.position + new Vector3(rightOffset, 0, 0), -1, randomOffset);
                break;
        }
    }
    public enum PositionType { Left, Right, Back}
}
