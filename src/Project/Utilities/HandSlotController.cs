/*
 * Keeps a hand slot's number in step with placements. A spawn resets the number to the inspector
 * value saved in Awake. When hand 0 is placed, slot 1 renumbers itself to 0, so the next
 * OnHandPlaced(0) matches it. A matching number sets isSpawned.
 */
using UnityEngine;
using Prime31.ZestKit;

public class HandSlotController : MonoBehaviour {

    [SerializeField]
    private int handNumber;
    private SmoothedVector3 smoothedVector;

    private bool isSpawned;
    private bool isPlaced;
    private int originalHandNumber;

    private void Awake(){
        originalHandNumber = handNumber;
    }

    private void OnEnable(){
        SessionEventController.OnPlaceableSpawn += OnPlaceableSpawn;
        SessionEventController.OnHandPlaced += OnHandPlaced;
    }

    private void OnDisable(){
        SessionEventController.OnPlaceableSpawn -= OnPlaceableSpawn;
        SessionEventController.OnHandPlaced -= OnHandPlaced;
    }

    private void OnPlaceableSpawn(){
        isPlaced = true;
        handNumber = originalHandNumber;
    }

    private void OnHandPlaced(int number){
        if(handNumber == number){
            isSpawned = true;
        }
        else if(number == 0 && handNumber == 1){
            handNumber--;
        }
    }
}
