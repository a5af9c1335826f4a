/*
 * Singleton on the camera that slides between the play and menu positions and adds shake and zoom
 * punches. Awake caches the camera and its starting orthographic size, which every punch returns
 * to. Start builds the shake tween, so shaking with an intensity needs Start to have run. Menu
 * slides hold the overlay's ClickEnabled flag while they run and raise the matching ended event on
 * completion.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Prime31.ZestKit;

public class CameraController : GenericSingletonMonoBehaviour<CameraController> {

    private Camera thisCamera;

    [SerializeField]
    private float cameraSlideAnimTime = 1.0f;

    private float cameraSize;
    private CameraShakeTween shakeTween;

    void Awake(){
        base.Awake();
        thisCamera = GetComponent<Camera>();
        cameraSize = thisCamera.orthographicSize;
    }

    void Start(){
        shakeTween = new CameraShakeTween(thisCamera, 0.3f, 0.95f, Vector3.zero);
    }

    void OnEnable(){
        UIEventController.OnCameraMenuOutPlay += OnCameraMenuOutPlay;
        UIEventController.OnCameraMenuInPlay += OnCameraMenuInPlay;
    }

    void OnDisable(){
        UIEventController.OnCameraMenuOutPlay -= OnCameraMenuOutPlay;
        UIEventController.OnCameraMenuInPlay -= OnCameraMenuInPlay;
    }

    private void OnCameraMenuOutPlay(){
        GenericSingletonMonoBehaviour<OverlayManager>.Instance.ClickEnabled = true;
        // Slides to y 0 over cameraSlideAnimTime; the completion handler clears ClickEnabled
        // before the ended event fires.
        transform.ZKpositionTo(new Vector3(0, 0, -10), cameraSlideAnimTime)
            .setEaseType(EaseType.SineInOut)
            .setCompletionHandler((value) => {
                GenericSingletonMonoBehaviour<OverlayManager>.Instance.ClickEnabled = false;
                OnCameraMenuOutAnimEnded();
            })
            .start();
    }

    private void OnCameraMenuInPlay(){
        GenericSingletonMonoBehaviour<OverlayManager>.Instance.ClickEnabled = true;
        // Same slide as above, to y 26.68.
        transform.ZKpositionTo(new Vector3(0, 26.68f, -10), cameraSlideAnimTime)
            .setEaseType(EaseType.SineInOut)
            .setCompletionHandler((value) => {
                GenericSingletonMonoBehaviour<OverlayManager>.Instance.ClickEnabled = false;
                OnCameraMenuInAnimEnded();
            })
            .start();
    }

    public void OnCameraMenuOutAnimEnded(){
        UIEventController.TriggerCameraMenuOutEnded();
    }

    public void OnCameraMenuInAnimEnded(){
        UIEventController.TriggerCameraMenuInEnded();
    }

    /// <summary>
    /// After a 0.3 s game timer, zooms the orthographic size to 13.2 in 0.05 s and then back to the
    /// cached size in 0.05 s. Nothing happens when screen shake is off in the saved settings.
    /// </summary>
    public void ShakeCamera(){
        if(GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.ScreenShakeEnabled == true){
            TimerUtility.Instance.RegisterTimer(.3f, CountdownScope.Game, (val) => {
                thisCamera.ZKorthographicSizeTo(13.2f, 0.05f)
                .setEaseType(EaseType.QuadOut)
                .setCompletionHandler((value) => {
                    thisCamera.ZKorthographicSizeTo(cameraSize, 0.05f)
                    .setEaseType(EaseType.QuadOut)
                    .start();
                })
                .start();
            });
        }
    }

    public void ShakeCamera(float intensity, float duration = .45f){
        if(GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.ScreenShakeEnabled == true){
            // Restarts the tween with this intensity; the coroutine then restores the position
            // once the shake stops.
            shakeTween.shake(intensity, .8f, Vector3.zero);
            StartCoroutine(ShakeRoutine());
        }
    }

    /// <summary>
    /// Polls once per frame until the shake tween stops running.
    /// </summary>
    IEnumerator ShakeRoutine(){
        while(true){
            if(shakeTween.isRunning()){
                yield return null;
            }
            else{
                // The rest position is (0,0,-10), the same point OnCameraMenuOutPlay slides to.
                thisCamera.transform.localPosition = new Vector3(0, 0, -10);
                break;
            }
        }
    }

    private void OnWindBlow(Direction dir){
        // Nudges the camera 0.05 units toward the wind over 1 s and eases it back over 1 s. Empty
        // leaves the offset at zero, so both tweens target the starting point.
        Vector3 originalPos = thisCamera.transform.position;
        Vector3 newPos = Vector3.zero;
        float shakeValue = 0.05f;
        switch(dir){
            case Direction.Empty:
                break;
            case Direction.N:
                newPos = new Vector3(0, shakeValue, 0);
                break;
            case Direction.S:
                newPos = new Vector3(0, -shakeValue, 0);
                break;
            case Direction.E:
                newPos = new Vector3(shakeValue, 0, 0);
                break;
            case Direction.W:
                newPos = new Vector3(-shakeValue, 0, 0);
                break;
        }

        newPos = originalPos + newPos;

        Transform t = thisCamera.transform;
        var chain = new TweenChain();
        chain.appendTween(t.ZKpositionTo(newPos, 1).setEaseType(EaseType.QuadIn));
        chain.appendTween(t.ZKpositionTo(originalPos, 1).setEaseType(EaseType.SineInOut));
        chain.start();
    }

    private void OnBlockPlacedOnCell(Block block, BoardCell cell){
        // Quick zoom to 13.15 in 0.05 s, then back to the cached size in 0.1 s.
        thisCamera.ZKorthographicSizeTo(13.15f, 0.05f)
            .setEaseType(EaseType.QuadOut)
            .setCompletionHandler((value) => {
                thisCamera.ZKorthographicSizeTo(cameraSize, 0.1f)
                .setEaseType(EaseType.QuadOut)
                .start();
            })
            .start();
    }
}
