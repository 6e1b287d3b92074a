/*
 * Exercises the trigger bus through its static manager: listeners are added by event enum or name,
 * with an optional firing count, fired with indexed parameters, and removed by delegate, by owner
 * or by cancelling themselves. One test also checks that the game's tutorial listener records a
 * completion in the profile and saves it.
 */
using Solmevio.Trigger;
using Xunit;

// The trigger bus that the game's parts talk through (Solmevio.Trigger), and a game listener on it.
public class TriggerTests : EngineTest
{
    private class Owner
    {
        public int Calls;
        public void On(RenrenorTriggerEvent pEvent) { Calls++; }
    }

    [Fact]
    public void A_completed_tutorial_event_marks_the_tutorial_and_saves_it()
    {
        Player.Fresh();

        PooksRenrenorTriggerManager.TriggerEvent(PooksGameEvents.OnTutorialCompleted, "Welcome");

        Assert.True(Profile.IsTutorialCompleted("Welcome"));
        // A second status built afterwards reads the completion back from the save; it is then
        // taken off the bus again.
        PlayerStatus pRestarted = new PlayerStatus();
        RenrenorTriggerManager.RemoveEvent(pRestarted);
        Assert.True(pRestarted.Data.GetTutorialData().IsCompleted("Welcome"));
    }

    [Fact]
    public void A_listener_runs_its_count_of_firings_and_an_always_listener_until_removed()
    {
        int iOnce = 0, iAlways = 0;
        object[] vSeen = null;
        // A count of 1 lets this listener run on the first firing only.
        RenrenorTriggerManager.AddEvent(PooksGameEvents.OnBookOpened, e => iOnce++, 1);
        System.Action<RenrenorTriggerEvent> pAlways = e => { iAlways++; vSeen = new object[] { e.GetParam<string>(0), e.GetParam<int>(1) }; };
        RenrenorTriggerManager.AddEvent(PooksGameEvents.OnBookOpened.ToString(), pAlways);

        RenrenorTriggerManager.TriggerEvent(PooksGameEvents.OnBookOpened, "a", 2);
        // The plain name reaches the same listeners as the enum value.
        RenrenorTriggerManager.TriggerEvent("OnBookOpened", "b", 3);
        RenrenorTriggerManager.RemoveEvent(PooksGameEvents.OnBookOpened, pAlways);
        RenrenorTriggerManager.TriggerEvent(PooksGameEvents.OnBookOpened, "c", 4);

        Assert.Equal(1, iOnce);
        Assert.Equal(2, iAlways);
        // The "c" firing comes after removal, so the last parameters seen are "b", 3.
        Assert.Equal(new object[] { "b", 3 }, vSeen);
    }

    [Fact]
    public void A_listener_can_cancel_itself_and_an_owner_leaves_all_its_events_at_once()
    {
        int iCalls = 0;
        // Cancel takes this listener off, so the second firing finds none and the count stays 1.
        RenrenorTriggerManager.AddEvent("h12.cancel", e => { iCalls++; e.Cancel(); });
        Owner pOwner = new Owner(), pOther = new Owner();
        RenrenorTriggerManager.AddEvent("h12.a", pOwner.On);
        RenrenorTriggerManager.AddEvent("h12.b", pOwner.On);
        RenrenorTriggerManager.AddEvent("h12.b", pOther.On);

        RenrenorTriggerManager.TriggerEvent("h12.cancel");
        RenrenorTriggerManager.TriggerEvent("h12.cancel");
        // Removing by owner drops pOwner's listeners on both names, while pOther's listener stays
        // and counts one firing.
        RenrenorTriggerManager.RemoveEvent(pOwner);
        RenrenorTriggerManager.TriggerEvent("h12.a");
        RenrenorTriggerManager.TriggerEvent("h12.b");
        RenrenorTriggerManager.RemoveEvent(pOther);

        Assert.Equal(1, iCalls);
        Assert.Equal(0, pOwner.Calls);
        Assert.Equal(1, pOther.Calls);
    }
}
