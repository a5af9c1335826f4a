/// <summary>
/// Constants for the 5 by 5 board and the two-slot hand, piece layers, and delays in seconds. Also
/// holds piece and drag offsets and spawn rates.
/// </summary>
public static class BoardParameters
{
    public const int Row = 5;
    public const int Column = 5;
    public const int Hand = 2;

    public const int lowerPieceLayer = 0;
    public const int upperPieceLayer = 5;
    /// <summary>
    /// The move layers are set above both resting layers.
    /// </summary>
    public const int lowerPieceMoveLayer = 48;
    public const int upperPieceMoveLayer = 49;

    public const float pieceDestroyDelay = 0.3f;
    public const float multiMatchDelay = 0.3f;
    public const float handSpawnDelay = 1f;
}

public static class OffsetParameters
{
    public static float upperPieceBlockOffset = 0.35f;
    public static float lowerPieceBlockOffset = -0.35f;
    public static float handDragFirstOffsetY = 1f;
    public static float handDragOffsetY = 1f;
    public static float handDragOffsetZ = -1f;
}

public static class SpawnParameters
{
    /// <summary>
    /// The two rates sum to 100.
    /// </summary>
    public static int blockSpawnRate = 90;
    public static int bombSpawnRate = 10;
}
