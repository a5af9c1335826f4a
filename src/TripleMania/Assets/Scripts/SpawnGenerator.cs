/*
 * Static helpers that build hand contents: a weighted random choice between block and bomb, or
 * blocks from given or random colors.
 */
using UnityEngine;

public class SpawnGenerator {



    /// <summary>
    /// Generates random Placeable.
    /// </summary>
    public static Placeable GenerateRandomPlaceable()
    {
        int blockSpawnRate = SpawnParameters.blockSpawnRate;
        int bombSpawnRate = SpawnParameters.bombSpawnRate;

        int totalSpawnRate = blockSpawnRate + bombSpawnRate;

        // Block wins with chance blockSpawnRate over the total; rates 9 and 1 give values 0 to 9,
        // where 0 to 8 make a block and 9 a bomb.
        int randomValue = Random.Range(0, totalSpawnRate);

        if (randomValue < blockSpawnRate)
        {
            return GenerateRandomBlock();
        }
        else
        {
            return new Bomb();
        }
    }
    /// <summary>
    /// Generates a block with the given colors.
    /// </summary>
    public static Block GenerateSpecificBlock(PieceColor lowerColor, PieceColor upperColor)
    {
        Piece lowerPiece = new Piece(lowerColor);
        Piece upperPiece = new Piece(upperColor);

        // Block takes the upper piece first, so the arguments run opposite to this method's
        // parameters.
        return new Block(upperPiece, lowerPiece);
    }
    private static Block GenerateRandomBlock()
    {
        Piece lowerPiece = new Piece(PieceColorManager.Instance.GenerateRandomPieceColor());
        Piece upperPiece = new Piece(PieceColorManager.Instance.GenerateRandomPieceColor());

        return new Block(upperPiece, lowerPiece);
    }
}
