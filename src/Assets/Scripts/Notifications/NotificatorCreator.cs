 
/// <summary>
/// Create always returns an ANDNotificator; DummyNotificator is a do-nothing variant whose Schedule
/// returns -1 and whose cancel method and duration setter ignore their input.
/// </summary>
public class  NotificatorCreator
{
    public static Notificator Create(DynamicLocalizedText titleKey ,DynamicLocalizedText[] bodyKey, string key)
    {
        return new ANDNotificator(titleKey, bodyKey, key);
    }
}
 
public class DummyNotificator : Notificator
{
    public DummyNotificator(DynamicLocalizedText titleKey, DynamicLocalizedText[] bodyKey, string key) : base(titleKey, bodyKey, key)
    {
    }
    public override int Schedule()
    {
        return -1;
    }
    public override void CancelSchedule(int id)
    {}
 
    public override int Duration { set { } }
}
