/// <summary>
/// One of the tutorials TutorialManager chooses between.
/// </summary>
public interface ITutorialTest
{
    bool IsUndoChargeable { get; }
    bool IsGameFlowLocked { get; }
    bool IsPauseCanBePressed { get; }
    bool IsBasicTutorialEnded { get; }
    bool IsBoosterTutorialIsInProgress { get; }
    void ClearTutorial();
    void InitializeTutorial();
    void StartTutorial();
    /// <summary>
    /// Game events are passed in here so the tutorial can react to them.
    /// </summary>
    void TriggerEvent(EventName ev);
}
