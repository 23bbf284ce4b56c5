/*
 * When run as an action, it switches the shared MonsterCreator to groupKey if one is given, then
 * spawns that creator's current group on the positionType side.
 */
using UnityEngine;

public class CreateMonster : MonoBehaviour, IAction
{
    public string groupKey;
    public MonsterCreator.PositionType positionType;

    void IAction.Do()
    {
        if (!string.IsNullOrEmpty(groupKey))
        {
            MonsterCreator.Instance.SwitchGroup(groupKey);
        }

        MonsterCreator.Instance.CreateMonster(positionType);
    }
}
