/// <summary>
/// State of a server message, as the number the server keeps: new (None), read, or consumed.
/// </summary>
public enum MESSAGE_STATE
{
	None = 0,
	READ = 1,
	CONSUMED = 2
}
