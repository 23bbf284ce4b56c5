/*
 * A joint follows the mouse while its pipeline is in the CanMove or Disable state. A left click
 * places it through Pipeline.PutDown, and a right click destroys a still-dragged pipe together
 * with the joint. The joint joins ResourceManager's discardPipes event in Awake and leaves it in
 * OnDestroy, so a global discard removes dragged pipes and marks the linked pipeline Discard.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

class Joint : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler {
    public UnityEvent onClick;
    public UnityEvent onRightClick;
    [SerializeField] private Pipeline pipeline;
    /// <summary>
    /// This flag is set in Awake and cleared by every RemoveMovingPipe call; once it is false, left
    /// clicks do nothing.
    /// </summary>
    private bool activeRoot;
    public void OnPointerDown(PointerEventData eventData) {
    }

    public void OnPointerUp(PointerEventData eventData) {
    }
    #region constr
    private void Awake() {
        ResourceManager.Instance.discardPipes += DiscardPipe;
        activeRoot = true;
    }
    private void OnDestroy() {
        ResourceManager.Instance.discardPipes -= DiscardPipe;
    }
    #endregion

    private void OnClick() {
        if (!activeRoot) return;
        if (pipeline != null) {
            // Placement is refused while the pipeline is disabled, or while it is collecting with
            // insideRes set.
            if (pipeline.currState == PipelineState.Disable || (pipeline.currState == PipelineState.Collect && pipeline.insideRes)) {
                return;
            }
        }
        Pipeline.PutDown(transform.position, pipeline);
    }

    private void OnRightClick() {
        RemoveMovingPipe();
    }
    private void Update() {
        if (pipeline != null) {
            if (pipeline.currState == PipelineState.CanMove || pipeline.currState == PipelineState.Disable) {
                Vector3 pos = Input.mousePosition;
                // Screen z is the distance in front of the camera, so using the camera's absolute
                // z turns the mouse position into a world point at that depth.
                pos.z = Mathf.Abs(Camera.main.transform.position.z);
                pos = Camera.main.ScreenToWorldPoint(pos);
                transform.position = pos;
            }
        }
    }
    void IPointerClickHandler.OnPointerClick(PointerEventData eventData) {
        if (eventData.button == PointerEventData.InputButton.Left) {
            OnClick();
        } else if (eventData.button == PointerEventData.InputButton.Right) {
            OnRightClick();
        }
    }
    #region public function
    public void SetPipeline(Pipeline pipe) {
        pipeline = pipe;
    }
    #endregion
    private void DiscardPipe() {
        RemoveMovingPipe();
        pipeline?.ChangePipeState(PipelineState.Discard);
    }

    private void RemoveMovingPipe() {
        if (pipeline != null) {
            if (pipeline.currState == PipelineState.CanMove || pipeline.currState == PipelineState.Disable) {
                Destroy(pipeline.gameObject);
                // Only pipes still in the CanMove or Disable state are destroyed with their joint;
                // placed pipes stay.
                Destroy(gameObject);
            }
        }
        activeRoot = false;
    }
}
