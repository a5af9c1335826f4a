/*
 * Routes score events from UIEventController to on-screen score popups. OnScoreAnimated picks a
 * MatchScoreAnimator by index from the serialized list and passes the score with a tint for the
 * piece colour. Subscriptions are made in OnEnable and removed in OnDisable.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using Prime31.ZestKit;

public class ScoreTextManager : MonoBehaviour {

    [SerializeField] List<MatchScoreAnimator> animators;
    
    static int showScoresID = Animator.StringToHash("ShowScores");

    private void OnEnable()
    {
        UIEventController.OnScoreAnimated += OnScoreAnimated;
        UIEventController.OnGetCellNameFromExplode += OnGetCellNameFromExplode;
    }

    private void OnDisable()
    {
        UIEventController.OnGetCellNameFromExplode -= OnGetCellNameFromExplode;
        UIEventController.OnScoreAnimated -= OnScoreAnimated;
    }

    void OnGetCellNameFromExplode(string name, int score)
    {
        // Convert.ToInt32 throws FormatException for a non-numeric name and returns 0 for null.
        ShowText(Convert.ToInt32(name), score);
    }

    void ShowText(int cell, int score)
    {
        
    }

    void OnScoreAnimated(int index, int score, PieceColor color)
    {
        // The index goes straight into the list, so it must be below the list's count or the
        // lookup throws.
        animators[index].TriggerAnimation(score,GetColor(color));
    }
    
    Color GetColor(PieceColor pieceColor)
    {
        // Empty and unlisted colours return this default Color, whose components are all zero,
        // which is transparent black. Multicolor gets a light grey.
        Color col=new Color();
        switch (pieceColor)
        {
            case PieceColor.Red:
                col = new Color(1, 0.364705895f, 0.509803951f);
                break;
            case PieceColor.Blue:
                col = new Color(0.341176480f, 0.415686217f, 0.819607913f);
                break;
            case PieceColor.Cyan:
                col = new Color(0.313725489f, 0.721568644f, 0.992156863f);
                break;
            case PieceColor.Purple:
                col = new Color(0.811764717f, 0.364705980f, 1);
                break;
            case PieceColor.Yellow:
                col = new Color(1, 0.725490212f, 0.364706159f);
                break;
            case PieceColor.Multicolor:
                col = new Color(0.8f,0.8f,0.8f);
                break;
            case PieceColor.Empty:
                break;
            default:
                break;
        }
        return col;
    }
}
