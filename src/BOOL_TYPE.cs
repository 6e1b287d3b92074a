/// <summary>
/// Booleans as the server writes them, 0 and 1.
/// </summary>
public enum BOOL_TYPE
{
	FALSE = 0,
	TRUE = 1
}
