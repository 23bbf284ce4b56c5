/*
 * Holds the player's Hp and movement flag. TakeDamage subtracts the damage, clamps Hp at 0 and
 * passes the damage to OnHpChanged, which starts out logging it.
 */
using UnityEngine;

public class Player : Singlton<Player>
{
    public bool canMove = true;
    public float Hp = 100f;
    public System.Action<float> OnHpChanged = ShowDamage;

    public void TakeDamage(float damage)
    {
        Hp -= damage;
        if (Hp < 0)
        {
            Hp = 0;
        }

        OnHpChanged?.Invoke(damage);
    }

    static private void ShowDamage(float damage)
    {
        Debug.Log("受到了伤害: " + damage);
    }

    public void Dead()
    {
        PlayerController.Instance.gameObject.SetActive(false);
    }
}
