/// <summary>
/// Category of a server message, as the number the server keeps.
/// </summary>
public enum MESSAGE_CATEGORY
{
}
