/*
 * Broadcasts an attack position to every subscribed weapon, with a logging handler installed as
 * the first subscriber.
 */
using System;
using UnityEngine;

public class WeaponManager : Singlton<WeaponManager>
{
    public Action<Vector2> OnAttackCommand = ShowAttackPosition;

    public void AttackCommand(Vector2 pos) => OnAttackCommand?.Invoke(pos);

    private static void ShowAttackPosition(Vector2 pos) => Debug.Log("开火位置: " + pos);
}
