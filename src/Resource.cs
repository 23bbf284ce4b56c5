/*
 * A deposit that pays into ResourceManager while a linked pipe collects. It subscribes to
 * startCollect on each pipe touching it while that pipe is still CanMove; a pipe laid while
 * touching keeps the link, and its Collect request switches collecting on. Each second it moves up
 * to rate units of hp into the balance and destroys itself when empty. discardPipes or destruction
 * unlinks it from all pipes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class Resource : MonoBehaviour
{
    [SerializeField] private ResourceType resourceType = ResourceType.Oil;

    [SerializeField] private int hp = 100;
    [SerializeField] private int rate = 10;
    [SerializeField] private bool isCollecting;

    private float collectDuration;
    private HashSet<Pipeline> hitPipes;
    

    private void Start()
    {
        isCollecting = false;

        Singlton<ResourceManager>.Instance.discardPipes += StopCollection;
        hitPipes = new HashSet<Pipeline>();
    }
    private void OnDestroy()
    {
        StopCollection();
        Singlton<ResourceManager>.Instance.discardPipes -= StopCollection;

    }

    private void StopCollection()
    {
        isCollecting = false;
        foreach (var pipe in hitPipes)
        {
            pipe.startCollect -= StartCollection;
            pipe.RemoveResource(this);
        }
        hitPipes.Clear();
        collectDuration = 0;
    }

    private void Update()
    {
        // 收集
        if (isCollecting)
        {
            collectDuration += Time.deltaTime;
            // The timer is reset to zero, so any time past one second in the tick frame is
            // dropped.
            if(collectDuration >= 1)
            {
                collectDuration = 0;
                // Example: hp 25 and rate 10 pay 10, 10, then 5, after which the deposit is
                // destroyed.
                int amount = Mathf.Min(hp, rate);
                Singlton<ResourceManager>.Instance.AddResource(amount);
                hp -= amount;

                Debug.Log("hp: " + hp);
                if (hp <= 0)
                {
                    Destroy(gameObject);
                }
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        var pipe = collision.GetComponent<Pipeline>();
        if (pipe != null && pipe.currState == PipelineState.CanMove)
        {
            hitPipes.Add(pipe);
            pipe.startCollect += StartCollection;
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        var pipe = collision.GetComponent<Pipeline>();
        // Only a pipe still in CanMove is unlinked on exit; a pipe laid while touching keeps its
        // subscription until StopCollection.
        if (pipe != null && pipe.currState == PipelineState.CanMove)
        {
            pipe.startCollect -= StartCollection;
            hitPipes.Remove(pipe);
        }
    }

    private void StartCollection()
    {
        isCollecting = true;
    }
}
