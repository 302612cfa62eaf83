using System;
using Xunit;

public class LotteryTests
{
	// A System.Random whose every draw is the given number in [0, 1).
	class FixedRandom : Random
	{
		readonly double value;
		public FixedRandom(double value) { this.value = value; }
		protected override double Sample() { return value; }
	}

	// The frog's bubble weights: bomb 0 %, poison 20 %, else (-1) a bumper bubble.
	[Theory]
	[InlineData(0.0, 1)]
	[InlineData(0.65, -1)]
	public void ADrawLandsInTheFirstEntryWhoseCumulativeWeightPassesItAndAZeroWeightIsNeverChosen(double draw, int index)
	{
		var lottery = new SystemRandomLottery(new FixedRandom(draw));

		Assert.Equal(index, lottery.ChooseIndex(Frog_BubbleScatter.BombPercent, Frog_BubbleScatter.PoisonPercent));
	}

	[Fact]
	public void ADrawOutsideZeroToOneIsRejected()
	{
		Assert.Throws<InvalidOperationException>(() => new SystemRandomLottery(new FixedRandom(1.0)).ChooseIndex(100.0));
	}
}
