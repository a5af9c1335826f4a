/// <summary>
/// A saved-data type; PlayerData calls Initialize after loading or creating it.
/// </summary>
public interface IPlayerSavedData
{
    void Initialize();
}
