/*
 * In Line mode a monster slides along x at a speed sampled from speedCurve over elapsed time,
 * signed by moveDirection and scaled by 1 + speedAdditive as set by the spawner. Each moving frame
 * it tests its own box or capsule shape against the Player layer, and any overlap damages the
 * player by attack and destroys the monster. Weapon damage lowers hp and refreshes hpView; at zero
 * the monster spawns deathEffect and is destroyed.
 */
using UnityEngine;

public class Monster : MonoBehaviour, IEnemy
{
    public int hp;
    public int attack;
    public float speedScale = 10;
    public float speedTimeScale = 10;
    public MonsterMoveType moveType;
    public HpView hpView;
    public GameObject deathEffect;

    public AnimationCurve speedCurve;

    public bool speedLoop;
    private Collider2D selfCollider;

    /// <summary>
    /// A single static buffer of 50 slots is shared by all monsters, so one query reports at most
    /// 50 overlaps.
    /// </summary>
    static public readonly Collider2D[] results = new Collider2D[50];
    private int maxHp = 0;
    private float time;

    private Rigidbody2D myrigidbody;

    private float speedAdditive;
    private void Awake()
    {
    }

    // Start is called before the first frame update
    void Start()
    {
        selfCollider = GetComponent<Collider2D>();
        // The inspector hp becomes the bar's maximum, so hp must be set before Start runs.
        maxHp = hp;
        hpView.SetHp(hp, maxHp);
    }

    private float moveDirection = 1;
    // Update is called once per frame
    public void Update()
    {
        switch (moveType)
        {
            case MonsterMoveType.Line:
                time += Time.deltaTime;
                var t = time / speedTimeScale;
                // With speedTimeScale 10 and 15 s elapsed, t is 1.5; speedLoop samples the curve
                // at 0.5, otherwise at 1.5, which follows the curve's behaviour past its last key.
                var speed = speedCurve.Evaluate(speedLoop ? t % 1f : t);
                transform.position += new Vector3(speed * Time.deltaTime * moveDirection * (1 + speedAdditive), 0, 0);
                CheckCollider();
                break;
        }
    }

    public void CheckCollider()
    {
        var size = 0;
        if (selfCollider is BoxCollider2D box)
        {
            size = Physics2D.OverlapBoxNonAlloc(box.transform.TransformPoint(box.offset),
                box.bounds.size,
                0,
                results,
                1 << LayerMask.NameToLayer("Player"));
        }
        else if (selfCollider is CapsuleCollider2D capsule)
        {
            var transform = capsule.transform;
            size = Physics2D.OverlapCapsuleNonAlloc(transform.TransformPoint(capsule.offset), capsule.size * (Vector2)transform.lossyScale, CapsuleDirection2D.Vertical, 0, results,
                1 << UnityEngine.LayerMask.NameToLayer("Player"));
        }
        else
        {
            // A monster with any other collider type, or with none, never makes contact attacks.
            return;
        }

        // One touch attacks once, however many player colliders overlap. The slots are cleared so
        // the shared buffer holds no stale entries.
        for (var i = 0; i < size; ++i)
        {
            results[i] = null;
        }
        if (size > 0)
        {
            // AttackPlayer also destroys the monster, so one contact costs the player a single
            // attack.
            AttackPlayer();
        }
    }
    public void AttackPlayer()
    {
        Player.Instance.TakeDamage(attack);
        OnSelfDead();
    }

    public void OnSelfDead()
    {
        if (deathEffect != null)
        {
            GameObject.Instantiate(deathEffect, transform.position, transform.rotation, transform.parent);
        }
        Destroy(gameObject);
    }
    public void OnDamageTaken(float damageHp, float hitBack, Vector2 hitPosition)
    {
        // Damage rounds up and hp stops at 0: 4.2 damage counts as 5.
        int damage = Mathf.CeilToInt(damageHp);
        hp = Mathf.Max(0, hp - damage);
        hpView.SetHp(hp, maxHp);
        if (hp <= 0)
        {
            OnSelfDead();
        }
        Debug.Log("啊");
    }

    public void SetMoveDirection(float moveDirection, float speedAdditive)
    {
        this.moveDirection = moveDirection;
        this.speedAdditive = speedAdditive;
    }
}
