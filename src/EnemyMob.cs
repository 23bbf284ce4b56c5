using UnityEngine;

public class EnemyMob : MonoBehaviour, IEnemy
{
    private Rigidbody2D myrigidbody;

    private void Awake()
    {
        myrigidbody = GetComponent<Rigidbody2D>();
    }

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Only knocks back and never loses hp, so this enemy cannot be killed through this call.
    /// </summary>
    public void OnDamageTaken(float damageHp, float hitBack, Vector2 hitPosition)
    {
        // Pushes away from the hit source; if the source sits exactly on the enemy, normalized
        // gives zero and no force is applied.
        Vector2 dir = new Vector2(transform.position.x, transform.position.y) - hitPosition;
        dir = dir.normalized;
        myrigidbody.AddForce(dir * hitBack, ForceMode2D.Impulse);
        Debug.Log("啊");
    }
}
