/*
 * Drives the player: walking with the horizontal axis, attacking with left clicks, sitting down
 * with S to lay pipe joints and standing with W to discard pipes. Start publishes Instance, sets
 * layer collision ignores and subscribes the HP and resource bars to Player and ResourceManager
 * changes. Animations come from one timeline whose output tracks 1, 2 and 3 serve walking, sitting
 * down and standing up; each switch mutes the other tracks and restarts the timeline. Resource
 * gains accumulate and unlock weapons in order.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

public class PlayerController : MonoBehaviour
{
    public static PlayerController Instance { get; private set; }
    [SerializeField] private float moveSpeed = 1f;
    [SerializeField] private GameObject[] weapons;
    [SerializeField] private int[] weaponRequire;
    [SerializeField] private HpView Hp;
    [SerializeField] private HpView Mp;
    [SerializeField] private PlayableDirector pd;
    private List<TrackAsset> bindings = new List<TrackAsset>();
    private bool moving;

    [SerializeField] private Sprite fightSprite;
    [SerializeField] private Sprite collectSprite;
    [SerializeField] private SpriteRenderer renderer;
    [SerializeField] private Transform pipeRoot;
    [SerializeField] private GameObject joint;
    private float unlockedRes = 0;
    // Start is called before the first frame update
    void Start()
    {
        Instance = this;
        // In 2D physics the player passes through projectiles and the boss, and enemies pass
        // through the boss.
        Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("Player"), LayerMask.NameToLayer("Projectile"));
        Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("Player"), LayerMask.NameToLayer("Boss"));
        Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("Enemy"), LayerMask.NameToLayer("Boss"));
        // Both bars use fixed maxima, 100 for HP and 500 for resource; the int cast truncates, so
        // 99.7 HP shows as 99.
        Hp.SetHp((int)Player.Instance.Hp, 100);
        Player.Instance.OnHpChanged += damage =>
        {
            Hp.SetHp((int)Player.Instance.Hp, 100);
            // Dead runs on every damage call that leaves Hp at 0, not just the first one.
            if (Player.Instance.Hp <= 0)
            {
                Player.Instance.Dead();
            }
        };
        Mp.SetHp((int)Singlton<ResourceManager>.Instance.GetResource(), 500);
        Singlton<ResourceManager>.Instance.OnResourceChanged += amount =>
        {
            Mp.SetHp((int)Singlton<ResourceManager>.Instance.GetResource(), 500);
            // The change amount is passed on, and CheckUnlock ignores negative amounts, so
            // spending resource never relocks weapons.
            CheckUnlock(amount);
        };
    }

    // Update is called once per frame
    void Update()
    {
        if (Player.Instance.canMove)
        {
            var val = Input.GetAxis("Horizontal");
            var vec = new Vector3(moveSpeed * val, 0, 0);
            transform.Translate(vec * Time.deltaTime);

            if (val != 0)
            {
                StartMove();
            }
        }

        if (Input.GetKeyDown(KeyCode.Mouse0))
        {
            Vector3 mousePos = Input.mousePosition;
            mousePos.z = Mathf.Abs(Camera.main.transform.position.z);
            var worldPos = Camera.main.ScreenToWorldPoint(mousePos);
            // Clicks that land at or below world y 0 do not attack, and this check runs even while
            // the player is sitting.
            if (worldPos.y > 0)
            {
                Singlton<WeaponManager>.Instance.AttackCommand(new Vector2(worldPos.x, worldPos.y));
            }
        }

        if (Input.GetKeyDown(KeyCode.S))
        {
            SitDown();
            // Each S press spawns a new joint at pipeRoot, even when the player is already
            // sitting.
            Instantiate(joint, pipeRoot.position, Quaternion.identity);
            renderer.sprite = collectSprite;
        }

        if (Input.GetKeyDown(KeyCode.W))
        {
            SitUp();
            Singlton<ResourceManager>.Instance.DiscardAllPipes();
            renderer.sprite = fightSprite;
        }
    }

    void SitDown()
    {
        moving = false;
        GetComponent<Animator>().SetBool("SitDown", true);
        // With canMove false, Update stops moving the player and cannot start the walk track.
        Player.Instance.canMove = false;
        ((TimelineAsset)pd.playableAsset).GetOutputTrack(1).muted = true;
        ((TimelineAsset)pd.playableAsset).GetOutputTrack(2).muted = false;
        ((TimelineAsset)pd.playableAsset).GetOutputTrack(3).muted = true;
        pd.Stop();
        pd.extrapolationMode = DirectorWrapMode.Hold;
        pd.time = 0;
        pd.Play();
    }

    void SitUp()
    {
        moving = false;
        GetComponent<Animator>().SetBool("SitDown", false);
        Player.Instance.canMove = true;
        ((TimelineAsset)pd.playableAsset).GetOutputTrack(1).muted = true;
        ((TimelineAsset)pd.playableAsset).GetOutputTrack(2).muted = true;
        ((TimelineAsset)pd.playableAsset).GetOutputTrack(3).muted = false;
        pd.Stop();
        pd.extrapolationMode = DirectorWrapMode.Hold;
        pd.time = 0;
        pd.Play();
    }

    /// <summary>
    /// Track 1 loops while moving. SitDown and SitUp clear moving, so the loop restarts on the next
    /// walk.
    /// </summary>
    private void StartMove()
    {
        if (moving)
        {
            return;
        }
        moving = true;
        ((TimelineAsset)pd.playableAsset).GetOutputTrack(1).muted = false;
        ((TimelineAsset)pd.playableAsset).GetOutputTrack(2).muted = true;
        ((TimelineAsset)pd.playableAsset).GetOutputTrack(3).muted = true;
        pd.Stop();
        // Unlike sitting and standing, the walk track loops instead of holding its last frame.
        pd.extrapolationMode = DirectorWrapMode.Loop;
        pd.time = 0;
        pd.Play();
    }

    void CheckUnlock(float resource)
    {
        if (resource > 0)
        {
            unlockedRes += resource;
        }
        // weaponRequire[i] unlocks weapons[i + 1], and the loop stops at the first unmet
        // requirement: with requirements 50 and 150 and 120 gathered, weapons[1] activates and
        // weapons[2] stays off. The weapons array needs one more entry than weaponRequire.
        for (int i = 0; i < weaponRequire.Length; i++)
        {
            if (unlockedRes >= weaponRequire[i])
            {
                weapons[i + 1].SetActive(true);
            }
            else
            {
                break;
            }
        }
    }
}
