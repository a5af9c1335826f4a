/*
 * Lets the player lift a bomb from its hand slot, drag it over the board and drop it on a cell,
 * through Unity's pointer and drag callbacks. CreateBomb must run first to record the bomb data
 * and the home parent. Pointer down starts a lift that Update eases toward a point above the slot.
 * Begin drag cancels that lift and detaches the bomb so OnDrag can follow the pointer. Pointer up
 * raycasts under the bomb and either places it through a session event callback or returns it
 * home.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class BombController : MonoBehaviour, PlaceableController, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerDownHandler, IPointerUpHandler {

    [SerializeField]
    private Animator animator;
    private Bomb bomb;
    private Transform parent;
    /// <summary>
    /// Gates the easing in Update: set on pointer down, cleared on arrival, on drag start or on
    /// pointer up.
    /// </summary>
    private bool isDraggable;
    /// <summary>
    /// Cleared only by OnBombPlaceValid; if it is still true at the end of OnPointerUp, the bomb
    /// snaps back to its parent.
    /// </summary>
    private bool isReturningBack;
    [SerializeField]
    private float lerpTime;
    private Vector3 lerpTarget;

    void Update (){
        if(isDraggable == true){
            // Each frame covers lerpTime × deltaTime of the remaining gap, so the approach slows
            // near the target and stops within 0.5 units.
            transform.position = Vector3.Lerp(transform.position, lerpTarget, lerpTime * Time.deltaTime);
            if(Vector3.Distance(transform.position, lerpTarget) < .5f){
                isDraggable = false;
            }
        }
    }

    public void CreateBomb(Bomb bomb, Transform parent){
        this.bomb = bomb;
        this.parent = parent;
    }

    public void RemoveBomb(){
        gameObject.SetActive(false);
        transform.SetParent(ObjectPool.current.objectPooler);
    }

    public void OnPointerDown(PointerEventData eventData){
        // The target is the current parent's position shifted by the shared hand-drag offsets on y
        // and z, the same offsets OnDrag adds to the pointer.
        lerpTarget = new Vector3(transform.parent.position.x, transform.parent.position.y + OffsetParameters.handDragOffsetY, transform.parent.position.z + OffsetParameters.handDragOffsetZ);
        isDraggable = true;
        animator.SetBool("onDrag", true);
    }

    public void OnPointerUp(PointerEventData eventData){
        isDraggable = false;
        List<RaycastResult> raycastResults = new List<RaycastResult>();
        // The event position is overwritten with the bomb's own screen point, so the raycast tests
        // what lies under the bomb rather than under the finger.
        Vector2 screenPos = Camera.main.WorldToScreenPoint(transform.position);
        eventData.position = screenPos;
        EventSystem.current.RaycastAll(eventData, raycastResults);
        // Set before the hits are checked so that a placement callback can clear it; cells named
        // Border are skipped.
        isReturningBack = true;
        foreach(RaycastResult hit in raycastResults){
            if(hit.gameObject.tag == "BoardCell" && hit.gameObject.name != "Border"){
                SessionEventController.TriggerBombRaycastHitCell(hit.gameObject.name, OnBombPlaceValid);
            }
        }
        SessionEventController.TriggerBombDragEnd();
        animator.SetBool("onDrag", false);
        // SetParent with false keeps the local values, so localPosition is then zeroed to seat the
        // bomb on the slot.
        if(isReturningBack == true){
            transform.SetParent(parent, false);
            transform.localPosition = Vector3.zero;
        }
    }

    public void OnBeginDrag(PointerEventData eventData){
        isDraggable = false;
        GenericSingletonMonoBehaviour<BoardManager>.Instance.HighlightCells(boardcell => boardcell.GetTopmostPiece() != null);
        // Detaching from the slot lets OnDrag set the world position directly.
        transform.SetParent(null);
    }

    public void OnDrag(PointerEventData eventData){
        Vector3 mousePos = Camera.main.ScreenToWorldPoint(eventData.position);
        mousePos.y += OffsetParameters.handDragOffsetY;
        mousePos.z += OffsetParameters.handDragOffsetZ;
        transform.position = mousePos;
        // Raycasts at the bomb's own screen point, as OnPointerUp does, and reports every hovered
        // cell by name; Border is not filtered here.
        List<RaycastResult> raycastResults = new List<RaycastResult>();
        Vector2 screenPos = Camera.main.WorldToScreenPoint(transform.position);
        eventData.position = screenPos;
        EventSystem.current.RaycastAll(eventData, raycastResults);
        foreach(RaycastResult hit in raycastResults){
            if(hit.gameObject.tag == "BoardCell"){
                SessionEventController.TriggerBombDragRaycastHitCell(hit.gameObject.name);
            }
        }
    }

    public void OnEndDrag(PointerEventData eventData){

    }

    /// <summary>
    /// Passed as the callback with each cell hit; when isEmpty is false, the bomb is pooled and the
    /// placed event carries the bomb and the cell.
    /// </summary>
    private void OnBombPlaceValid(bool isEmpty, BoardCell cell){
        if(isEmpty == false){
            isReturningBack = false;
            RemoveBomb();
            SessionEventController.TriggerBombPlacedOnCell(bomb, cell);
        }
    }

    public Bomb Bomb {
        get {
            return bomb;
        }
    }

    public PlaceableType PlaceableType {
        get {
            return PlaceableType.Bomb;
        }
    }
}
