/*
 * Drives one projectile: it first flies straight along its spawn up axis for airTime seconds, then
 * turns along a circle of radius r at speed until it faces the point given to Launch, and then
 * keeps that fixed heading. From the turning phase on, it damages every Enemy and Boss collider
 * within range each frame. It is destroyed once anything was hit, on any trigger contact, or once
 * airTime has fallen ten seconds below zero.
 */
using UnityEngine;
using static Monster;

public class Lass : MonoBehaviour
{
    [SerializeField] private float airTime = 0.1f;
    [SerializeField] private float r;
    [SerializeField] private float speed;
    [SerializeField] private float range = 1;
    [SerializeField] private float hitBack = 1;
    [SerializeField] private float damage = 1;
    [SerializeField] bool clockWise;

    private Vector2 localDirection = new Vector2(0, 1);
    private Vector2 destination;
    private bool correctDirection = false;
    private void Start()
    {
        // Start replaces the default heading with the clone's up axis, so the straight phase
        // follows the rotation the launcher gave it.
        localDirection = new Vector2(transform.up.x, transform.up.y);
    }
    // Update is called once per frame
    void Update()
    {
        float deltaTime = Time.deltaTime;
        airTime -= deltaTime;
        if (airTime < -10)
        {
            Destroy(gameObject);
        }
        // With r equal to 0 the straight phase is skipped and the projectile aims at the target
        // from its first frame.
        if (airTime > 0 && r != 0)
        {
            MoveTowardDestination(deltaTime);
        }
        else
        {
            RotateTowardDestination(deltaTime);
            MoveTowardDestination(deltaTime);
            if (Explode())
            {
                Destroy(gameObject);
            }
        }

    }

    public void Launch(Vector2 pos)
    {
        destination = pos;
    }

    private void RotateTowardDestination(float deltaTime)
    {
        // Once aligned, the heading is latched and the target is not checked again, so the
        // projectile flies on past it until it hits something or times out.
        if (correctDirection) return;

        // 理想飞行朝向
        Vector2 direction = new Vector2(destination.x - transform.position.x, destination.y - transform.position.y).normalized;

        // 直线飞行的情况
        if (r == 0)
        {
            localDirection = direction;
            correctDirection = true;
            transform.rotation = Quaternion.LookRotation(
                new Vector3(localDirection.x, localDirection.y, 0));
            return;
        }

        // 飞行速度，根据速度算出角速度、线速度
        float deltaAngle = Vector3.Angle(localDirection, direction);
        Vector3 rotateAxis = new Vector3(0, 0, 1);
        // Degrees per second for a circle of radius r covered at speed: r = 2 and speed = 4 give a
        // 3.14 s lap, about 114.6 degrees per second, or 2.29 degrees in a 0.02 s frame.
        float rAngle = 360 / (2 * Mathf.PI * r / speed);
        float ang = rAngle * deltaTime; // 当前帧转角

        // 当前朝向与理想朝向的夹角，不足一帧转角则直接设置合适的角度
        if (Mathf.Abs(deltaAngle) < Mathf.Abs(ang))
        {
            localDirection = direction;
            correctDirection = true;
            transform.rotation = Quaternion.LookRotation(
                new Vector3(localDirection.x, localDirection.y, 0));
            return;
        }


        // 实现摄动
        ang += Random.Range(-0.3f, 0.3f);
        // The jitter of up to 0.3 degrees goes into the heading itself; clockWise negates the
        // angle, so the turn about +z becomes clockwise.
        localDirection = Quaternion.AngleAxis(ang * (clockWise ? -1 : 1), rotateAxis) * localDirection;
        transform.rotation = Quaternion.LookRotation(
                new Vector3(localDirection.x, localDirection.y, 0));
        transform.Rotate((clockWise ? 1 : -1) * rotateAxis * rAngle * deltaTime);
    }

    private void MoveTowardDestination(float deltaTime)
    {
        Vector2 addTV = localDirection * speed * deltaTime;
        transform.position = transform.position + new Vector3(addTV.x, addTV.y);
    }


    // 子弹爆炸
    private bool Explode()
    {
        Vector2 hittingPosition = new Vector2(transform.position.x, transform.position.y);

        // Enemy hits are applied before the Boss query writes into the same results buffer; each
        // count is capped at that buffer's length.
        int cnt = Physics2D.OverlapCircleNonAlloc(hittingPosition, range, results, LayerMask.GetMask("Enemy"));
        for (int i = 0; i < cnt; i++)
        {
            results[i].GetComponent<IEnemy>().OnDamageTaken(damage, hitBack, hittingPosition);
        }
        int bossCnt = Physics2D.OverlapCircleNonAlloc(hittingPosition, range, results, LayerMask.GetMask("Boss"));
        for (int i = 0; i < bossCnt; i++)
        {
            results[i].GetComponent<IEnemy>().OnDamageTaken(damage, hitBack, hittingPosition);
        }
        // Returning true on any hit makes Explode a proximity fuse in Update.
        return cnt + bossCnt > 0;
    }

    private void OnTriggerEnter2D(Collider2D collider)
    {
        // Any trigger contact detonates and removes the projectile, even when the blast reaches
        // nobody.
        Explode();
        Destroy(gameObject);
    }
}
