/// <summary>
/// Copies an object's state from an IRenrenorModel and back into one.
/// </summary>
public interface IModelObject
{
    void FromModel(IRenrenorModel pModel);

    void ToModel(IRenrenorModel pModel);
}
