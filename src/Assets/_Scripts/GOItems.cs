/*
 * Enums naming the tutorial's objects, its animations and the parts an info panel can show, plus a
 * pair that links an InfoPanelType to the GameObject that shows it.
 */
using System;
using UnityEngine;

/// <summary>
/// The items TutorialHolder makes.
/// </summary>
public enum GOItems
{
    TutorialCharacter,
    TutorialBoard,
    TutorialHand,
    TutorialArrow,
    TutorialPopUp,
    BoosterInfoPanel,
    ArrowHolder,
    InactiveBoosterInfoBox,
    UnDoButton,
    UnDoPanel
}

public enum TutorialAnimations
{
    None,
    Drop,
    Match,
    Reset
}

/// <summary>
/// The parts an InfoPanel can show.
/// </summary>
public enum InfoPanelType
{
    Buttons,
    RainbowPiece,
    Step1Img_Hand,
    Step3Anim_Wind,
    Step3Img_Wind,
    Step5Anim_Match,
    Step5Img_Match,
    Step7Img_Boosters,
    BStep10Anim_Wind,
    BStep17Anim_Match,
    BStep23Anim_LMatch,
    LastItem
}

/// <summary>
/// Serializable so that Unity's inspector can list and edit these pairs.
/// </summary>
[Serializable]
public class InfoPanelElements
{
    public InfoPanelType Type;
    public GameObject go;
}
