/*
 * Holds the player's current placeables in a fixed array of slots where null marks an empty slot.
 * SpawnPlaceables refills every slot with two-piece blocks whose colors come from GetPieceColors,
 * which scales color variety and fairness with the saved score points: low scores get few colors
 * and easy repeated patterns, high scores more often get distinct colors that are harder to pair.
 * The other methods add to, remove from or read the slots, and Count and IsEmpty scan for non-null
 * entries.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Hand
{
    private Placeable[] placeables;

    /// <summary>
    /// The params array is stored as given, not copied.
    /// </summary>
    public Hand(params Placeable[] placeables)
    {
        this.placeables = placeables;
    }

    #region Properties
    public bool IsEmpty
    {
        get
        {
            foreach (Placeable placeable in placeables) // icinde bloklardan tek biri bile olsa dolu oluyor ve return false oluyor yoksa en son bos ile basliyor.
            {
                if (placeable != null)
                {
                    return false;
                }
            }
            return true;
        }
    }
    public int Count
    {
        get
        {
            int count = 0;

            foreach (var placeable in placeables)
            {
                if (placeable != null)
                {
                    count++;
                }
            }

            return count;
        }
    }
    public Placeable[] Placeables
    {
        get { return placeables; }
    }
    #endregion

    public void SpawnPlaceables() {
        placeables = new Placeable[BoardParameters.Hand];

        List<PieceColor> randomPieces = GetPieceColors();

        for (int i = 0; i < BoardParameters.Hand; i++)
        {
            // Slot i takes its lower color from index i and its upper color from index i+2 of the
            // four colors, so with two slots block 0 uses colors 0 and 2 and block 1 uses colors 1
            // and 3.
            placeables[i] = SpawnGenerator.GenerateSpecificBlock(randomPieces[i],randomPieces[i+2]);
        }
    }

    /// <summary>
    /// Returns four colors. Fair mode draws each one independently with replacement; unfair mode
    /// draws without replacement until the pool runs out, so with four available colors all four
    /// differ and pairs are harder to make.
    /// </summary>
    private List<PieceColor> GetPieceColors()
    {
        var results = new List<PieceColor>(4);

        var availableColors = new List<PieceColor>();
        var colorList = new List<PieceColor>();

        // Allowed colors are 2 below 300 points, 3 from 300 and 4 from 1000, capped by the colors
        // the manager provides.
        int maxPieceColorCount = Mathf.Min(PieceColorManager.Instance.ColorCount, GetPieceColorCount());
        int difficulty = GetDifficulty();
        // Int Range excludes the maximum, so rnd is 0 to 100.
        int rnd = UnityEngine.Random.Range(0, 100 + 1);
        bool isColorSelectionFair = false;

        if (difficulty == 0)
        {
            isColorSelectionFair = true;

            for (int i = 0; i < maxPieceColorCount; i++)
                availableColors.Add((PieceColor)i);

        }
        else if (difficulty < 0)
        {
            isColorSelectionFair = true;

            // Scores up to 300 (difficulty -100) always take the two-color easy path; difficulty
            // -50 takes it on a coin flip and otherwise uses all colors fairly.
            if (difficulty < -50 || UnityEngine.Random.Range(0, 2) == 0)
            {
                // Two color pool.
                for (int i = 0; i < 2; i++)
                {
                    PieceColor select = PieceColor.Blue;
                    // Needs at least two available colors, or a second distinct pick can never be
                    // found.
                    do
                    {
                        select = (PieceColor)UnityEngine.Random.Range(0, maxPieceColorCount);
                    } while (availableColors.Contains(select));

                    availableColors.Add(select);
                }

                return GetEasyPieces(availableColors);
            }
            else
            {
                // Three or four color pool.
                for (int i = 0; i < maxPieceColorCount; i++)
                    availableColors.Add((PieceColor)i);
            }
        }
        else if (difficulty > 0)
        {
            // Fair only when rnd reaches difficulty: at 80 that is rnd 80 to 100, 21 of 101
            // values, so about 79% of spawns draw distinct colors.
            isColorSelectionFair = rnd >= difficulty;

            for (int i = 0; i < maxPieceColorCount; i++)
                availableColors.Add((PieceColor)i);
        }

        colorList.AddRange(availableColors);
        while (results.Count < 4)
        {
            PieceColor color = PieceColor.Blue;
            // Once the pool is used up, for example on the fourth draw with three colors,
            // selection falls back to random with replacement.
            if (colorList.Count > 0 && !isColorSelectionFair)
            {
                color = colorList[UnityEngine.Random.Range(0, colorList.Count)];
                colorList.Remove(color);
            }
            else
            {
                color = availableColors[UnityEngine.Random.Range(0, availableColors.Count)];
            }
            results.Add(color);
        }

        return results;
    }
    /// <summary>
    /// Picks one of eight equally likely patterns over two colors: all first color (two of the
    /// eight), all second, or mixes; then reverses the list half the time. Traced through
    /// SpawnPlaceables, pattern [a,b,a,b] yields one block a over a and one block b over b.
    /// </summary>
    private List<PieceColor> GetEasyPieces(List<PieceColor> availableColors)
    {
        List<PieceColor> results = new List<PieceColor>();

        int choices = UnityEngine.Random.Range(0, 8);
        if (choices == 0 || choices == 1) 
        {
            results.Add(availableColors[0]);
            results.Add(availableColors[0]);
            results.Add(availableColors[0]);
            results.Add(availableColors[0]);
        }
        else if (choices == 2) 
        {
            results.Add(availableColors[0]);
            results.Add(availableColors[1]);
            results.Add(availableColors[0]);
            results.Add(availableColors[1]);
        }
        else if (choices == 3) 
        {
            results.Add(availableColors[0]);
            results.Add(availableColors[0]);
            results.Add(availableColors[0]);
            results.Add(availableColors[1]);
        }
        else if (choices == 4) 
        {
            results.Add(availableColors[1]);
            results.Add(availableColors[0]);
            results.Add(availableColors[0]);
            results.Add(availableColors[0]);
        }
        else if (choices == 5) 
        {
            results.Add(availableColors[0]);
            results.Add(availableColors[1]);
            results.Add(availableColors[0]);
            results.Add(availableColors[0]);
        }
        else if (choices == 6) 
        {
            results.Add(availableColors[0]);
            results.Add(availableColors[0]);
            results.Add(availableColors[1]);
            results.Add(availableColors[0]);
        }
        else if (choices == 7) 
        {
            results.Add(availableColors[1]);
            results.Add(availableColors[1]);
            results.Add(availableColors[1]);
            results.Add(availableColors[1]);
        }

        if (UnityEngine.Random.Range(0, 2) == 0)
            results.Reverse();

        return results;
    }
    private int GetDifficulty()
    {
        // Thresholds are strict: exactly 1000 points gives -50 and 1001 gives 0, while
        // GetPieceColorCount uses >=, so at 1000 four colors meet difficulty -50.
        int difficult = 0;
        int score = GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.ScorePoints;

        if (score > 5000)
        {
            difficult = 80; //80
        }
        else if (score > 4000)
        {
            difficult = 60; //60
        }
        else if (score > 3000)
        {
            difficult = 40; //40
        }
        else if (score > 2000)
        {
            difficult = 20;// 20
        }
        else if (score > 1000)
        {
            difficult = 0; // 0
        }
        else if (score > 300)
        {
            difficult = -50; // -50
        }
        else
        {
            difficult = -100; // -100
        }

        return difficult;
    }
    private int GetPieceColorCount()
    {
        int count = 2;

        int score = GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.ScorePoints;

        if (score >= 1000)
        {
            count = 4;
        }
        else if (score >= 300)
        {
            count = 3;
        }

        return count;
    }

    /// <summary>
    /// Fills the first empty of the first two slots; if both are taken the placeable is not added.
    /// </summary>
    public void AddOnePlaceable(Placeable placeable)
    {
        if (placeables[0] == null)
        {
            placeables[0] = placeable;
        }
        else if (placeables[1] == null)
        {
            placeables[1] = placeable;
        }
    }

    /// <summary>
    /// Compares by reference and clears every slot holding that instance.
    /// </summary>
    public void RemovePlaceable(Placeable placeable)
    {
        for (int i = 0; i < placeables.Length; i++)
        {
            if (placeables[i] == placeable)
            {
                placeables[i] = null;
            }
        }
    }
    public void RemoveAllPlaceables()
    {
        for (int i = 0; i < placeables.Length; i++)
        {
            placeables[i] = null;
        }
    }
    /// <summary>
    /// Slots past the given array stay null; the array must not be longer than
    /// BoardParameters.Hand.
    /// </summary>
    public void SpawnSpecificPlaceables(Placeable[] specificPlaceables)
    {
        placeables = new Placeable[BoardParameters.Hand];
        for (int i = 0; i < specificPlaceables.Length; i++)
        {
            placeables[i] = specificPlaceables[i];
        }
    }
    /// <summary>
    /// Expects only Blocks in the hand: each non-null slot is cast to Block, and any other
    /// Placeable would make the cast throw.
    /// </summary>
    public List<Block> GetBlocks()
    {
        List<Block> blocks = new List<Block>();

        foreach (var item in placeables)
        {
            if (item != null)
            {
                blocks.Add((Block)item);
            }
        }

        return blocks;
    }
}
