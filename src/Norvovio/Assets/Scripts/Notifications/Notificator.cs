using UnityEngine;

public abstract class Notificator 
{
    public abstract int Scledule();
    public abstract void CancelSchudule(int id);
    public abstract int Duration { set; }
    
    public Notificator(DynamicLocalizedText titleKey, DynamicLocalizedText[] bodyKeys, string key)
    {

    }
}
