 
public class  NotificatorCreator
{
    public static Notificator Create(DynamicLocalizedText titleKey ,DynamicLocalizedText[] bodyKey, string key)
    {
        Notificator notificator = null;

        notificator = new ANDNotificator(titleKey, bodyKey, key);
            
        return notificator;
    }
}
 
public class DummyNotificator : Notificator
{
    public DummyNotificator(DynamicLocalizedText titleKey, DynamicLocalizedText[] bodyKey, string key) : base(titleKey, bodyKey, key)
    {
    }
    public override int Scledule()
    {
        return -1;
    }
    public override void CancelSchudule(int id)
    {}
 
    public override int Duration { set { } }
}
