// Stand-in for the outside cable renderer asset (not its code): a renderer that can't be had here.
// It only holds a few settings of the kinds that CableRendererReflectionHelper steps, and draws nothing.
using UnityEngine;

namespace BRANOVIK.PixelCableRenderer
{
    public class CableRenderer : MonoBehaviour
    {
        [SerializeField] private float slack = 0.5f;
        [SerializeField] private int segments = 8;
        [SerializeField] private bool pixelSnap = true;
    }
}
