/*
 * Base for weapons: each instance subscribes Fire to WeaponManager's attack command, and the base
 * Fire deducts fuelCost from the balance.
 */
using UnityEngine;

// 武器基类
public class WeaponBase : MonoBehaviour
{
    [SerializeField] private float fuelCost = 1;

    private void Awake()
    {
        // The delegate binds to the virtual method, so a subclass override runs and must call
        // base.Fire to pay fuel.
        Singlton<WeaponManager>.Instance.OnAttackCommand += Fire;
    }

    private void OnDestroy()
    {
        Singlton<WeaponManager>.Instance.OnAttackCommand -= Fire;
    }

    protected virtual void Fire(Vector2 pos)
    {
        Singlton<ResourceManager>.Instance.RemoveResource(fuelCost);
    }
}
