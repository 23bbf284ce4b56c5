/*
 * Each frame, checks the box collider's area for anything on targetLayer, and on the first hit
 * runs every IAction on this object and its children once.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider2D))]
public class OnTargetEnter : MonoBehaviour
{
    public LayerMask targetLayer;

    private BoxCollider2D boxCollider;

    public void Start()
    {
        boxCollider = GetComponent<BoxCollider2D>();
    }

    void Update()
    {
        var tf = boxCollider.transform;
        // Writes hits into the shared Monster.results buffer, and only the hit count is read.
        if (Physics2D.OverlapBoxNonAlloc(tf.TransformPoint(boxCollider.offset),
            boxCollider.bounds.size, 0, Monster.results, targetLayer) > 0) {
            var actions = GetComponentsInChildren<IAction>();
            
            foreach (var action in actions)
            {
                action.Do();
            }

            // Stops Update so the actions fire only once.
            enabled = false;
        }

    }
}
