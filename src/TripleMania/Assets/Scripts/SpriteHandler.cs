/*
 * Singleton holding inspector-assigned sprites for piece colors, highlights, sound, music, shake
 * and battery toggles, character moods, icons, boosters, flags and badges; other code reads the
 * public fields directly.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpriteHandler : GenericSingletonMonoBehaviour<SpriteHandler>
{
    public Sprite pieceColorBlue;
    public Sprite pieceColorRed;
    public Sprite pieceColorGreen;
    public Sprite pieceColorPurple;
    public Sprite pieceColorYellow;
    public Sprite pieceColorMulticolor;

    public Sprite highlightDefault;
    public Sprite highlightRed;

    public Sprite soundOn;
    public Sprite soundOff;

	public Sprite musicOn;
    public Sprite musicOff;

    public Sprite characterWithHeart;
    public Sprite characterWithSaddness;
    public Sprite characterWithHappiness;
    public Sprite characterWithReward;
    public Sprite characterWithGameOver;

    public Sprite doneIcon;
    public Sprite watchIcon;
    public Sprite brokenHeart;
    public Sprite heart;
    public Sprite giftGrey;

    /// <summary>
    /// flags and badges start as empty lists in code, while BoosterIconList has no initializer and
    /// gets its contents from the inspector.
    /// </summary>
    public List<Sprite> BoosterIconList;
    public List<Sprite> flags = new List<Sprite>();
    public List<Sprite> badges = new List<Sprite>();

    public Sprite screenShakeOn;
    public Sprite screenShakeOff;

    public Sprite batterySaveModeOn;
    public Sprite batterySaveModeOff;

	private void Awake()
	{
		base.Awake();
	}

}
