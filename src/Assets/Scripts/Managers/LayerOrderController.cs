/*
 * Turns a row and piece index into a sorting order: ten per row step, five per piece step.
 */
using UnityEngine;

public class LayerOrderController : GenericSingletonMonoBehaviour<LayerOrderController>
{
    readonly int OrderStart = 0;
    readonly int MaxRowCount = 5;
    readonly int TotalOrderCountPerPiece = 5;

    private void Awake()
    {
        base.Awake();
    }

    public int GetPieceLayer(int rowIndex, int pieceIndex)
    {
        // Row 1, piece 2 gives 10 + 10 = 20.
        return (2 * rowIndex) * TotalOrderCountPerPiece + pieceIndex * TotalOrderCountPerPiece;
    }
    
}
