/*
 * Lays a chain of pipe segments with the mouse. The live segment stretches from its origin to the
 * cursor and turns Disable when it is longer than the balance can pay for, or when it overlaps a
 * collider that is neither a joint nor a resource. PutDown finalizes and charges the previous
 * segment, then spawns the next segment with a joint at its start, linked to its parent. A Final
 * segment touching a resource, or asked by its child, switches to Collect, raises startCollect and
 * passes the request up the parent chain.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class Pipeline : MonoBehaviour
{
    [SerializeField] private float enlongFactor = 1f;
    [SerializeField] private float cost = 1;
    /// <summary>
    /// Colliders now blocking placement; a set, so repeated enters from one collider count once.
    /// </summary>
    private HashSet<Collider2D> collisions = new HashSet<Collider2D>();
    /// <summary>
    /// Deposits overlapped while the segment was being laid; if any remain, a Final segment starts
    /// collecting.
    /// </summary>
    private HashSet<Resource> resources = new HashSet<Resource>();

    [SerializeField] private SpriteRenderer pipelineImg;
    [SerializeField] private Sprite normalPipe;
    [SerializeField] private Sprite collectPipe;
    [SerializeField] private Sprite disablePipe;
    [SerializeField] private GameObject jointPrefab;

    public PipelineState currState { get; private set; }
    private int collideCnt { get { return collisions.Count; } }
    private Pipeline parentPipe;

    private Vector2 originPos;
    private Vector2 originScale;

    private float radius;
    private bool canCollect;
    public UnityAction startCollect;

    private RectTransform rectTrans;
    private SpriteRenderer spriteRenderer;

    public bool insideRes { get { return resources.Count > 0; } }

    private void Awake()
    {
        // A placeholder subscriber keeps startCollect non-null, so SetCanCollect can invoke it
        // without a check.
        startCollect += () => Debug.Log("StartCollect");
        canCollect = false;
        currState = PipelineState.CanMove;
        // The prefab size is the unit Update scales the length from.
        originScale = transform.GetComponent<RectTransform>().sizeDelta;
        // Overwritten by SetOriginPos right after PutDown spawns the segment.
        originPos = transform.position;
        rectTrans = transform.GetComponent<RectTransform>();
        spriteRenderer = transform.GetComponent<SpriteRenderer>();
        
    }

    private void OnDestroy()
    {
    }

    private void Update()
    {
        // Only a pipe still being laid (CanMove, or Disable while blocked) follows the mouse;
        // Final, Collect and Discard stay put.
        if (currState == PipelineState.CanMove || currState == PipelineState.Disable)
        {
            Vector3 worldPos = Input.mousePosition;
            // Giving the point the camera's distance along z makes ScreenToWorldPoint land on the
            // z = 0 plane for a camera on the z axis looking along +z.
            worldPos.z = Mathf.Abs(Camera.main.transform.position.z);
            worldPos = Camera.main.ScreenToWorldPoint(worldPos);
            Vector3 size = originScale;
            float dis = Vector2.Distance(originPos, worldPos) * enlongFactor;
            // Example: origin (0,0), cursor (3,4), enlongFactor 1 and originScale.y 1 give dis 5
            // and size.y 2.5.
            size.y = originScale.y * dis / 2;
            rectTrans.sizeDelta = size;
            spriteRenderer.size = size;

            // The limit is the length the balance can pay for at cost per unit, the same product
            // PutDown charges: a balance of 100 and cost 2 allow dis up to 50.
            if (dis > Singlton<ResourceManager>.Instance.GetResource() / cost)
            {
                // Only a CanMove pipe is switched to Disable here; an already disabled pipe keeps its
                // sprite without being reset every frame.
                if (currState == PipelineState.CanMove)
                {
                    ChangePipeState(PipelineState.Disable);
                    Debug.Log("管道长度越界！！！");
                }
            }
            else if (currState == PipelineState.Disable && collideCnt <= 0)
            {
                ChangePipeState(PipelineState.CanMove);
            }

            Vector2 hitPos = new Vector2(worldPos.x, worldPos.y);
            // The segment sits midway between origin and cursor, with its up axis pointing back to
            // the origin, so the stretched sprite spans both ends.
            Vector2 centerPos = (hitPos + originPos) / 2;
            transform.position = centerPos;

            Vector2 direction = originPos - hitPos;
            transform.up = direction.normalized;

        }
        else if(currState == PipelineState.Final )
        {
            // Here collection starts from this segment's own deposits; a segment reached through
            // the chain is switched by its child's SetCanCollect and then skips this branch as
            // Collect.
            if (canCollect || resources.Count > 0)
            {
                SetCanCollect();
            }
        }
    }

 
    public void SetParent(Pipeline last)
    {
        parentPipe = last;
    }

    public void SetOriginPos(Vector2 pos)
    {
        originPos = pos;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (currState != PipelineState.CanMove && currState != PipelineState.Disable)
            return;
        // Colliders carrying a Joint are ignored, so the joint spawned at this segment's origin
        // does not block it.
        if(collision.gameObject.GetComponent<Joint>()!=null)
        {
            return;
        }
        else if(collision.gameObject.GetComponent<Resource>() != null)
        {
            // Deposits are recorded only in CanMove, so a deposit touched while disabled is not
            // counted.
            if(currState == PipelineState.CanMove)
                resources.Add(collision.gameObject.GetComponent<Resource>());
        }
        else
        {
            collisions.Add(collision);
            if (currState == PipelineState.CanMove)
            {
                ChangePipeState(PipelineState.Disable);
            }
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (currState != PipelineState.CanMove && currState != PipelineState.Disable)
            return;

        if (collision.gameObject.GetComponent<Joint>() != null)
        {
            return;
        }
        else if (collision.gameObject.GetComponent<Resource>() != null)
        {
            // A deposit is dropped in both CanMove and Disable, so leaving while disabled still
            // forgets it.
            resources.Remove(collision.gameObject.GetComponent<Resource>());
        }
        else
        {
            collisions.Remove(collision);
            if (collideCnt <= 0 && currState == PipelineState.Disable)
            {
                ChangePipeState(PipelineState.CanMove);
            }
        }
    }

    private void SetCanCollect()
    {
        // startCollect is raised on every call, even on a segment already in Collect, but the
        // state change and further propagation happen only for a Final segment; the walk stops at
        // the first parent that is not Final, such as one left in Disable.
        startCollect.Invoke();
        if (currState == PipelineState.Final)
        {
            ChangePipeState(PipelineState.Collect);
            parentPipe?.SetCanCollect();
            canCollect = true;
        }
    }

    public void ChangePipeState(PipelineState state)
    {
        currState = state;
        // Final falls to the default case and shows the normal sprite; Discard reuses the disabled
        // sprite.
        switch (state)
        {
            case PipelineState.CanMove:
                pipelineImg.sprite = normalPipe;
                break;
            case PipelineState.Disable:
                pipelineImg.sprite = disablePipe;
                break;
            case PipelineState.Collect:
                pipelineImg.sprite = collectPipe;
                break;
            case PipelineState.Discard:
                pipelineImg.sprite = disablePipe;
                break;
            default:
                pipelineImg.sprite = normalPipe;
                break;
        }
    }

    public static void PutDown(Vector2 pos, Pipeline last)
    {
        // Fuel is charged only when the previous pipe was still in CanMove; a blocked (Disable) pipe
        // is neither finalized nor charged, yet a new segment still spawns.
        if (last != null && last.currState == PipelineState.CanMove)
        {
            last.ChangePipeState(PipelineState.Final);
            // Example: origin (0,0), pos (3,4), enlongFactor 1 and cost 2 charge 10.
            float cost = Vector2.Distance(last.originPos, pos) * last.enlongFactor * last.cost;
            Singlton<ResourceManager>.Instance.RemoveResource(cost);
            Debug.Log("资源-=" + cost + " 剩" + Singlton<ResourceManager>.Instance.GetResource());
        }
        // The Pipeline may sit on a child of the prefab, hence GetComponentInChildren; the new
        // segment is parented under the manager's pipeTrans.
        var obj = Instantiate(
            Singlton<ResourceManager>.Instance.pipePrefab,
            pos, Quaternion.identity,
            Singlton<ResourceManager>.Instance.pipeTrans
        ).GetComponentInChildren<Pipeline>();
        obj.SetParent(last);
        obj.SetOriginPos(pos);

        // The joint comes from the new segment's jointPrefab and sits at the point the two
        // segments share.
        var joint = Instantiate(
            obj.jointPrefab,
            pos, Quaternion.identity,
            Singlton<ResourceManager>.Instance.pipeTrans
        ).GetComponent<Joint>();
        joint.SetPipeline(obj);
    }

    public void AddResource(Resource res)
    {
        resources.Add(res);
    }

    /// <summary>
    /// Resource.StopCollection calls this to detach itself from every pipe it touched.
    /// </summary>
    public void RemoveResource(Resource res)
    {
        resources.Remove(res);
    }
}
