/*
 * Every checkTime seconds the boss looks for a collider on playerMask inside its left trigger
 * area, then inside its right one. When it finds one, it restarts its timeline with only that
 * side's track unmuted, and the left side wins when both areas are occupied. CheckLeftHit and
 * CheckRightHit repeat the same area test and damage the Player singleton on a hit. Incoming
 * damage goes through OnDamageTaken, which keeps the bar in step with hp and deactivates the boss
 * at zero.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using Random = UnityEngine.Random;

public class Boss : MonoBehaviour, IEnemy
{
    [SerializeField] private float checkTime = 8f;
    [SerializeField] private Collider2D leftTrigger;
    [SerializeField] private Collider2D rightTrigger;
    [SerializeField] private float damage;

    private float curTime;

    [SerializeField] private PlayableDirector pd;
    [SerializeField] private LayerMask playerMask;

    public HpView hpView;
    public int hp = 600;

    public int hpmax = 600;
    // Start is called before the first frame update
    void Start()
    {
        hpView.SetHp(hp, hpmax);
    }

    // Update is called once per frame
    void Update()
    {
        // The timer resets to 0 after every check, even when neither side holds the player, and
        // any excess is dropped: with checkTime 8, a frame that reaches 8.03 restarts the count
        // from 0, not from 0.03.
        curTime += Time.deltaTime;
        if (curTime >= checkTime)
        {
            curTime = 0;
            if (CheckLeftTrigger())
            {
                TryAttackLeft();
            }
            else if (CheckRightTrigger())
            {
                TryAttackRight();
            }
        }
    }

    /// <summary>
    /// The left attack plays output track 1 and mutes track 0; TryAttackRight does the reverse.
    /// </summary>
    [ContextMenu("TryAttackLeft")]
    void TryAttackLeft()
    {
        ((TimelineAsset)pd.playableAsset).GetOutputTrack(0).muted = true;
        ((TimelineAsset)pd.playableAsset).GetOutputTrack(1).muted = false;
        // Stopping and rewinding to 0 makes Play start from the beginning even if an attack is
        // still running, and Hold keeps the final frame once the clip ends.
        pd.Stop();
        pd.extrapolationMode = DirectorWrapMode.Hold;
        pd.time = 0;
        pd.Play();
    }

    [ContextMenu("TryAttackRight")]
    void TryAttackRight()
    {
        ((TimelineAsset)pd.playableAsset).GetOutputTrack(0).muted = false;
        ((TimelineAsset)pd.playableAsset).GetOutputTrack(1).muted = true;
        pd.Stop();
        pd.extrapolationMode = DirectorWrapMode.Hold;
        pd.time = 0;
        pd.Play();
    }

    public void CheckLeftHit()
    {
        if (CheckLeftTrigger())
        {
            Player.Instance.TakeDamage(damage);
        }
    }

    public void CheckRightHit()
    {
        if (CheckRightTrigger())
        {
            Player.Instance.TakeDamage(damage);
        }
    }

    public bool CheckLeftTrigger()
    {
        // The box is centred on the trigger's transform position, so any collider offset is not
        // applied, while its size comes from the collider's world bounds.
        Vector2 center = new Vector2(leftTrigger.transform.position.x, leftTrigger.transform.position.y);
        Vector2 size = new Vector2(leftTrigger.bounds.size.x, leftTrigger.bounds.size.y);

        // OverlapBox returns the first matching Collider2D or null, and Unity's object-to-bool
        // conversion turns that into true or false.
        return Physics2D.OverlapBox(center, size, 0f, playerMask);
    }

    void OnDrawGizmosSelected()
    {
        Vector2 size = new Vector2(leftTrigger.bounds.size.x, leftTrigger.bounds.size.y);
        Gizmos.color = new Color(1, 0, 0, 0.5f);
        Gizmos.DrawCube(leftTrigger.transform.position, new Vector3(size.x, size.y, 1));
    }

    public bool CheckRightTrigger()
    {
        Vector2 center = new Vector2(rightTrigger.transform.position.x, rightTrigger.transform.position.y);
        Vector2 size = new Vector2(rightTrigger.bounds.size.x, rightTrigger.bounds.size.y);

        return Physics2D.OverlapBox(center, size, 0f, playerMask);
    }

    public void OnDamageTaken(float damageHp, float hitBack, Vector2 hitPosition)
    {
        // Damage rounds up and hp stops at 0: hp 10 taking 12.1 counts as 13 and ends at 0.
        int damage = Mathf.CeilToInt(damageHp);
        hp = Mathf.Max(0, hp - damage);
        hpView.SetHp(hp, hpmax);
        if (hp <= 0)
        {
            OnSelfDead();
        }

        Debug.Log("啊");
    }

    private void OnSelfDead()
    {
        gameObject.SetActive(false);
    }
}
