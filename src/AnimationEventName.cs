/// <summary>
/// Holds string constants naming animation events, so every reference to an event shares one
/// spelling.
/// </summary>
public class AnimationEventName
{
   

	/// <summary>
	/// Being const, these values are compiled into each caller, so changing one needs a rebuild of
	/// the code using it.
	/// </summary>
	public const string ANIMATION_ENDED = "AnimationEnded";
	public const string COMBINATION_END_ENDED = "CombinationEndEnded";
	public const string COMBINATION_INTRO_ENDED = "CombinationIntroEnded";
	public const string COMBINATION_INTRO_EPIC_ENDED = "CombinationIntroEpicEnded";
	public const string COMBINATION_INTRO_REVERSED_ENDED = "CombinationIntroReversedEnded";

    /// <summary>
    /// The values are shortened ("ChangeToOrtho", "ChangeToPersp"), unlike the names, so text
    /// matched against these events must use the values.
    /// </summary>
    public const string CHANGE_TO_ORTHOGONAL_CAMERA = "ChangeToOrtho";
    public const string CHANGE_TO_PERSPECTIVE_CAMERA = "ChangeToPersp";

    public const string CLOSE_ANIMATION_ENDED = "CloseAnimationEnded";

    public const string BOOK_TRANSITION_REVERSED_ENDED = "BookTransitionReversedEnded";

    //spawn animations events
    public const string SPAWN_ENDED = "SpawnEnded";

    //movement animations events
    public const string MOVEMENT_ENDED = "MovementEnded";

    //undo animations events
    public const string UNDO_SPAWN_ENDED = "UndoSpawnEnded";
    public const string UNDO_COLLISION_ENDED = "UndoCollisionEnded";
    public const string UNDO_COMBINATION_INTRO_ENDED = "UndoCombinationIntroEnded";

    /// <summary>
    /// The value adds "Animation", which the constant name omits.
    /// </summary>
    public const string NEXT_PAGE_ENDED = "NextPageAnimationEnded";

    public const string MOVE_TO_GAME_ENDED = "MoveToGameEnded";
    public const string MOVE_TO_GAME_REVERSED_ENDED = "MoveToGameReversedEnded";

	/// <summary>
	/// The value spells out "Animation" where the name says ANIM.
	/// </summary>
	public const string REVERSE_NEXT_PAGE_ANIM_ENDED = "ReverseNextPageAnimationEnded";

}
