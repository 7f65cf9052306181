// Rules the store and the single-use items rest on, checked on their own.
using Xunit;

public class RuleTests
{
    /// <summary>
    /// Rank 0 costs nothing and ranks 1 to 5 follow the store table. Rank 6, past the last, returns
    /// 99999.
    /// </summary>
    [Theory]
    [InlineData(0, 0)]
    [InlineData(1, 500)]
    [InlineData(2, 2500)]
    [InlineData(5, 50000)]
    [InlineData(6, 99999)]
    public void PowerUpRanksCostFromTheTable(int rank, int cost)
    {
        Assert.Equal(cost, PurchasingManager.GetPowerUpCost(rank));
    }

    [Fact]
    public void SingleUseItemsNeedStockStopAtNinetyNineAndTheToolKitIsNotOfferedAtStart()
    {
        var lead = new SingleUse(SingleUse.Type.LEAD);
        // Without stock an item is unavailable. A LEAD with one unit may be picked at the start of
        // a run; a TOOL_KIT with one may not.
        Assert.False(lead.IsAvailable);
        lead.Count = 1;
        Assert.True(lead.IsSelectableOnStart);

        var toolKit = new SingleUse(SingleUse.Type.TOOL_KIT);
        toolKit.Count = 1;
        Assert.True(toolKit.IsAvailable);
        Assert.False(toolKit.IsSelectableOnStart);

        // MAX_COUNT is the ceiling: one below it still allows a purchase, and reaching it refuses
        // one.
        lead.Count = SingleUse.MAX_COUNT - 1;
        Assert.True(lead.CanPurchase());
        lead.Count = SingleUse.MAX_COUNT;
        Assert.False(lead.CanPurchase());
    }
}
