using System.Collections.Generic;
using Pooks;
using UnityEngine;
using Xunit;

// A level's goal (GameMode): in a combinations level (as chapter 2, "combinations_win") each goal potion value
// must be combined its own number of times; an undo takes the turn's combinations back.
public class LevelGoalTests : EngineTest
{
    [Fact]
    public void A_combinations_level_is_won_when_every_goal_potion_reached_its_count_and_undo_takes_a_turn_back()
    {
        Combinations pGoal = new Combinations(new List<Vector2> { new Vector2(8, 2), new Vector2(32, 1) });

        pGoal.UpdateGameMode(new List<PotionValue> { PotionValue.VALUE_8, PotionValue.VALUE_8, PotionValue.VALUE_16 });
        Assert.False(pGoal.PlayerWinTheGame());                 // 32 not combined yet
        List<PotionValue> lTurn = new List<PotionValue> { PotionValue.VALUE_32 };
        pGoal.UpdateGameMode(lTurn);
        Assert.True(pGoal.PlayerWinTheGame());
        Assert.Equal(1f, pGoal.GetProgress());

        Assert.Equal(100, Singleton<ProgressBar>.Instance.Percentage);  // the goal bar the mode drives

        pGoal.UndoProgress(lTurn);
        Assert.False(pGoal.PlayerWinTheGame());
    }
}
