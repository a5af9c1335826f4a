public interface IListener<T>
{
    void OnValueChanged(T value);
}
