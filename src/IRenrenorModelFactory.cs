/// <summary>
/// Creates models; the new() constraint lets implementations construct any T.
/// </summary>
public interface IRenrenorModelFactory
{
    T Create<T>() where T : IRenrenorModel, new();
}
