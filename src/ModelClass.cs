/// <summary>
/// Abstract base for models that parse themselves from a JSON string and write themselves back to
/// one.
/// </summary>
public abstract class ModelClass<type>
{
    public abstract type fromJSON(string s);
    public abstract string toJSON();
}
