using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Windin.Host;

/// <summary>
/// The game on a device of its own (a fresh data folder), started by the host and played through its input.
/// </summary>
public sealed class Game : IDisposable
{
    /// <summary>
    /// Each game gets its own folder, so no two games share saved data.
    /// </summary>
    public readonly string Data = Path.Combine(Path.GetTempPath(), "windin-tests", Guid.NewGuid().ToString("N"));
    private readonly SystemLanguage? language;
    private readonly int seed;

    public Player Player { get; private set; }

    /// <summary>Starts the game; the saved data can be set first, as an earlier session would have left it.</summary>
    public Game(Action<PlayerSavedData> saved = null, SystemLanguage? language = null, int seed = 7)
    {
        this.language = language;
        this.seed = seed;
        // Edits are saved before Start, so the game reads them as it starts.
        if (saved != null) EditSavedData(saved);
        Start();
    }

    public static PlayerSavedData Saved { get { return GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData; } }

    public static TurnManager Turn { get { return TurnManager.Instance; } }

    /// <summary>Saved data of a player past every tutorial and notice, who declined to rate.</summary>
    public static void NoTutorial(PlayerSavedData saved)
    {
        saved.TutorialTestDecided = true;
        saved.TutorialTestIndex = 1;
        saved.TutorialEnabled = false;
        saved.TutorialIndex = 7;
        saved.RainbowTutorialEnabled = false;
        saved.RateDeclined = true;
        saved.Version104Introduced = true;
    }

    /// <summary>A saved game one move from its end: the board full but (4, 4), no colour touching its own, a block in hand.</summary>
    public static void LastMoveAhead(PlayerSavedData saved)
    {
        NoTutorial(saved);
        var cells = new List<BoardCell>();
        for (int row = 0; row < 5; row++)
            for (int column = 0; column < 5; column++)
                if (row != 4 || column != 4) cells.Add(new BoardCell(row, column, new Block(null, new Piece((PieceColor)((row + 2 * column) % 4)))));
        saved.BoardState = BoardCreator.CreateBoard(cells);
        saved.HandState = new Hand(NewBlock(PieceColor.Cyan, PieceColor.Yellow), null);
        saved.WindDirection = Direction.E;
    }

    /// <summary>A board with a block on each given cell: its lower piece, and its upper one if any.</summary>
    public static Board BoardWith(params (int row, int column, PieceColor lower, PieceColor? upper)[] cells)
    {
        // Block takes its upper piece first and its lower piece second, the reverse of the order
        // here.
        return BoardCreator.CreateBoard(cells.Select(c => new BoardCell(c.row, c.column,
            new Block(c.upper.HasValue ? new Piece(c.upper.Value) : null, new Piece(c.lower)))).ToList());
    }

    public static Block NewBlock(PieceColor lower, PieceColor upper) { return new Block(new Piece(upper), new Piece(lower)); }

    public void Start() { Player = new Player(Data, language, seed); }

    /// <summary>Quits, then starts again on the same data.</summary>
    public void Restart()
    {
        Player.Quit();
        Start();
    }

    /// <summary>Changes the saved data while the game isn't running.</summary>
    public void EditSavedData(Action<PlayerSavedData> edit)
    {
        // The data path must point at this folder before the saved data is loaded.
        Application.persistentDataPath = Data;
        // Dropping the singleton makes Saved load from this folder.
        ForgetSavedData();
        edit(Saved);
        GenericSingleton<PlayerData<PlayerSavedData>>.Instance.Save();
        // Dropping it again makes the game started next read from disk, not this instance.
        ForgetSavedData();
    }

    public static void ForgetSavedData()
    {
        // Clears the private static field named "instance", so renaming that field breaks this.
        typeof(GenericSingleton<PlayerData<PlayerSavedData>>).GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
    }

    public void Tap(string path) { Player.Tap(path); }

    public void Drag(string from, string to, float hold = 0.1f) { Player.Drag(from, to, hold); }

    public void Wait(float seconds) { Player.Wait(seconds); }

    /// <summary>Plays on until the condition holds, for at most the given time; whether it came to hold.</summary>
    public bool WaitUntil(Func<bool> condition, float seconds)
    {
        // Plays one frame at a time and counts each frame's time. The last check lets a condition
        // met on the final frame count.
        for (float waited = 0f; waited < seconds && !condition(); waited += Player.FrameTime) Player.Frames(1);
        return condition();
    }

    public GameObject Find(string path) { return Player.Find(path); }

    public string Text(string path) { return Find(path).GetComponent<UnityEngine.UI.Text>().text; }

    public bool Printed(string line) { return Engine.Printed.Any(p => p.Contains(line)); }

    /// <summary>A cell's object on screen, by its row and column.</summary>
    public static string Cell(int row, int column) { return "Board/Cells/" + (column + BoardParameters.Column * row); }

    public void Dispose()
    {
        // A folder that cannot be removed is left behind rather than failing the test.
        try { Directory.Delete(Data, true); } catch (IOException) { }
    }
}
