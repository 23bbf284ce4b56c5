/*
 * Holds the resource balance, starting at 100, and reports each change through OnResourceChanged.
 * It also provides the pipe prefab and parent transform that Pipeline.PutDown uses, and raises
 * discardPipes for deposits.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
public class ResourceManager : Singlton<ResourceManager>
{
    /// <summary>
    /// Receives every change: gains as positive amounts, spending as negative ones.
    /// </summary>
    public Action<float> OnResourceChanged = ShowResourceChange;

    public Transform pipeTrans = GameObject.FindWithTag("PipelineTrans").transform;
    public GameObject pipePrefab = (GameObject)(Resources.Load("Pipeline"));
    public event Action discardPipes;

    private float gainResources = 100f;
    public void AddResource(float point)
    {
        gainResources += point;
        // OnResourceChanged is invoked without a null check, so it must not be cleared.
        OnResourceChanged(point);
    }
    public void RemoveResource(float point)
    {
        // No lower bound is applied, so the balance can go negative.
        gainResources -= point;
        OnResourceChanged(-point);
    }

    public float GetResource() { return gainResources; }

    private static void ShowResourceChange(float amount)
    {
        Debug.Log("资源改变:" + amount);
    }

    public void DiscardAllPipes()
    {
        discardPipes?.Invoke();
    }
}
