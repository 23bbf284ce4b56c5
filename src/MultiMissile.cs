/*
 * Fires count Lass clones per attack command and pays fuel once per volley; every clone gets a
 * jittered position and angle and the same target.
 */
using UnityEngine;

public class MultiMissile : WeaponBase
{
    [SerializeField] private GameObject projectile;
    [SerializeField] private int count;
    [SerializeField] private float randomRange = 0.1f;
    protected override void Fire(Vector2 pos)
    {
        base.Fire(pos);
        for (int i = 0; i < count; i++)
        {
            var obj = Instantiate(projectile);
            // Offsets run from 0 to randomRange on each axis, so clones only shift toward +x and
            // +y.
            obj.transform.position = projectile.transform.position + new Vector3(Random.Range(0f, randomRange), Random.Range(0f, randomRange));
            // The integer overload of Random.Range gives whole degrees from -30 to 29.
            obj.transform.rotation = Quaternion.AngleAxis(Random.Range(-30, 30), Vector3.forward) * projectile.transform.rotation;
            obj.SetActive(true);
            obj.GetComponent<Lass>().Launch(pos);
        }

    }
}
