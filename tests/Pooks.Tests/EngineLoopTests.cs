using System.Collections.Generic;
using Pooks;
using UnityEngine;
using Xunit;

// The engine's part (issue 3): real game components in a scene go through Awake, Start and Update, a coroutine runs
// across frames and an Invoke fires after its delay.
public class EngineLoopTests : EngineTest
{
    [Fact]
    public void Game_components_run_through_awake_start_update_a_coroutine_and_an_invoke()
    {
        PlayerStatus pPlayer = Player.Fresh();
        List<GameObject> lRoots = new List<GameObject>(BuildStore());
        // The goal-complete splash: Start hides it, Show plays it through three Invokes, then calls back.
        GameObject pSplash = Root("PopupObjectiveComplete");
        pSplash.AddComponent<Animator>();
        PopupObjectiveComplete pPopup = pSplash.AddComponent<PopupObjectiveComplete>();
        lRoots.Add(pSplash);

        tk2dTextMesh pLives, pTimer;
        Menu pMenu = BuildMenu(out pLives, out pTimer);
        Assert.False(pMenu.transform.Find("Currency").gameObject.activeSelf); // Menu.Awake
        foreach (GameObject pRoot in lRoots) pRoot.SetActive(true);
        Assert.False(RenrenorDirect.Store.IsInitialized);                     // Awake ran; the store waits for ShopInitializer

        EngineHost.Step(Frame);
        Assert.Equal(Vector3.zero, pSplash.transform.localScale);             // Start
        Assert.True(EngineHost.RunUntil(() => RenrenorDirect.Store.IsInitialized, 10, Frame)); // ShopInitializer's coroutine

        bool bShown = false;
        pPopup.Show(() => bShown = true);
        EngineHost.RunSeconds(5f, 0.1f);
        Assert.False(bShown);
        EngineHost.RunSeconds(1f, 0.1f);                                      // 0.5 + 1.5 + 2 + 1.5 s of Invokes
        Assert.True(bShown);
        Assert.False(pSplash.activeSelf);
        Assert.Equal(pPlayer.GetEnergy().ToString(), pLives.text);            // Menu.Update, once a second
        AssertNoExceptions();
    }
}
