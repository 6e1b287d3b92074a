/*
 * Lists the kinds of telegram that entities send one another: game board phase, win, lose, potion
 * count and undo messages, potion tile state messages, and shake and animation-ended feedback.
 * Each Telegram carries one of these as its Message.
 */
namespace LanteNo
{
    public enum MessageType
    {
        // Game board
        GAME_BOARD_MOVE,
        GAME_BOARD_COMBINE,
        GAME_BOARD_WAITING_TILES_ACTIONS,
        GAME_BOARD_SPAWNING_TILES,
        GAME_BOARD_VALIDATE_WIN_LOSE_CONDITIONS,
        GAME_BOARD_WAITING_INPUT_STATE,
        GAME_BOARD_END_FEEDBACK_ENDED,
        WIN_CONDITIONS_MET,
        LOSE_CONDITIONS_MET,
        INCREASED_POTIONS,
        DECREASED_POTIONS,
        UNDO_MOVEMENT,
        UNDO_COMBINATIONS,
        UNDO_SPAWN,

        // Potion tiles
        TILE_IDLE,
        TILE_MOVE,
        TILE_COMBINE,
        TILE_SPAWNED,
        TILE_DESTROYED,

        // Gameplay feedback
        SHAKE,
        ANIMATION_ENDED
    }
}
