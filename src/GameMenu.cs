/// <summary>
/// Screen type that adds nothing to BaseScreen; everything is inherited.
/// </summary>
public class GameMenu : BaseScreen 
{
}
