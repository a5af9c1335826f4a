/*
 * Copies another canvas's sizeDelta onto this RectTransform every frame so both canvases keep the
 * same size.
 */
using UnityEngine;

public class MyCanvasScaler : MonoBehaviour
{
    [SerializeField]
    private RectTransform otherCanvas;

    private RectTransform thisCanvas;

    void Awake()
    {
        thisCanvas = GetComponent<RectTransform>();
    }

    void Update()
    {
        thisCanvas.sizeDelta = otherCanvas.sizeDelta;
    }
}
