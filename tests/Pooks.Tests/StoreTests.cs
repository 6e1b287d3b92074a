using System.IO;
using PooksHost;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

// The store set up from ShoppingInfo/IAPInfo once the game data is there; the billing stand-in answers unpaid
// unless the test pays, and a paid purchase leaves its receipt for validation.
public class StoreTests : EngineTest
{
    private void StartStore()
    {
        Program.Start(RepoRoot(), DataFolder, null);
        Assert.True(EngineHost.RunUntil(() => RenrenorDirect.Store.IsInitialized, 30, Frame));
    }

    [Fact]
    public void A_purchase_is_declined_until_it_is_paid()
    {
        StartStore();
        string sFailed = null, sReceipt = null;

        RenrenorDirect.Store.PurchaseProductByProductName("crystal.pack1", 1, s => sReceipt = s, s => sFailed = s, s => sFailed = s);
        Assert.NotNull(sFailed);
        Assert.Null(sReceipt);

        TestStore.SetPaid("pooks.crystal.pack1");
        RenrenorDirect.Store.PurchaseProductByProductName("crystal.pack1", 1, s => sReceipt = s, s => sFailed = s, s => sFailed = s);
        Assert.Contains("pooks.crystal.pack1", sReceipt);
        Assert.True(File.Exists(Path.Combine(DataFolder, "meta", "validation_data.json")));
        AssertNoExceptions();
    }
}
