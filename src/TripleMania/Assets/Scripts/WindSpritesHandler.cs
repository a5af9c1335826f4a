/*
 * Singleton holding up, down, right, left and empty-state sprites for each of two wind kinds, fire
 * and flag, grouped under inspector headers.
 */
using UnityEngine;

public class WindSpritesHandler : GenericSingletonMonoBehaviour<WindSpritesHandler>
{
    [Header("Fire Wind")]
    public Sprite fireWindUp;
    public Sprite fireWindDown;
    public Sprite fireWindRight;
    public Sprite fireWindLeft;
    public Sprite fireWindEmpty;
    [Header("Flag Wind")]
    public Sprite flagWindUp;
    public Sprite flagWindDown;
    public Sprite flagWindRight;
    public Sprite flagWindLeft;
    public Sprite flagWindEmpty;
}
