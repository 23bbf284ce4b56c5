/*
 * Fires one Lass per attack command: pays fuel through the base class, clones the template at its
 * pose, activates the clone and aims it at the target.
 */
using UnityEngine;

public class LassGun : WeaponBase
{
    [SerializeField] private GameObject projectile;
    protected override void Fire(Vector2 pos)
    {
        base.Fire(pos);
        var obj = Instantiate(projectile);
        obj.transform.position = projectile.transform.position;
        obj.transform.rotation = projectile.transform.rotation;
        obj.SetActive(true);
        obj.GetComponent<Lass>().Launch(pos);

    }
}
