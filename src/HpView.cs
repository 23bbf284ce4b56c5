/*
 * Shows a bar scaled along x to the current/max ratio, plus a "current/max" text label.
 */
using UnityEngine;

public class HpView : MonoBehaviour
{
    public TextMesh mesh;
    public void SetHp(int currentHp, int maxHp)
    {
        // The float cast avoids integer division: 300 of 600 gives a scale of 0.5, not 0.
        transform.localScale = new Vector3((float)currentHp / maxHp, transform.localScale.y, transform.localScale.z);
        mesh.text = string.Format("{0}/{1}", currentHp.ToString(), maxHp.ToString());
    }
}
