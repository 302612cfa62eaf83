/*
 * Picks outcomes from percentage chances. A subclass supplies a number in [0,1), and ChooseIndex
 * scales it to [0,100). It then walks a running total of the chances and returns the first index
 * whose total exceeds the number, or -1. TrueOrNot, FlipCoin and Choose are built on ChooseIndex.
 */
using System;
using System.Linq;
using System.Collections.Generic;


public abstract class Lottery
{
  //
  //  Protected members
  //

  protected abstract double GenerateRandomNumber();


  //
  //  Public members
  //

  public int ChooseIndex(params double[] percentChances)
  {
    return ChooseIndex((IEnumerable<double>)percentChances);
  }

  public int ChooseIndex(IEnumerable<double> percentChances)
  {
    var number = GenerateRandomNumber();

    // The subclass must return a value in [0,1); anything else throws.
    if (number < 0.0 || number >= 1.0)
      throw new InvalidOperationException();

    number *= 100.0;

    var accumePercent = 0.0;
    var index = 0;
    foreach (var percent in percentChances)
    {
      accumePercent += percent;

      // For example, with chances {20, 30, 50} and a draw of 0.45, the number is 45; the total 20
      // fails and the total 50 passes, so the result is 1.
      if (number < accumePercent)
        return index;

      if (accumePercent >= 100.0)
        break;

      index++;
    }

    // This is reached when the chances sum to no more than the number. For example, {10, 20} with
    // a number of 50 gives -1.
    return -1;
  }


  public bool TrueOrNot(double percentChance)
  {
    if (percentChance < 0.0)
      throw new ArgumentOutOfRangeException();

    // A chance of 100 or more always returns true, because the scaled number is below 100.
    return ChooseIndex(new double[] {percentChance, 100.0 - percentChance}) == 0;
  }


  public bool FlipCoin()
  {
    return TrueOrNot(50.0);
  }


  public T Choose<T>(IEnumerable<T> candidates) where T : class, ILotteryCandidate
  {
    var percentChances = candidates.Select(c => c.PercentChance);
    var index = ChooseIndex(percentChances);

    // ElementAtOrDefault(-1) yields null, so Choose returns null when no candidate is picked.
    return candidates.ElementAtOrDefault(index);
  }
}


public class SystemRandomLottery : Lottery
{
  Random _random;


  public SystemRandomLottery()
  {
    _random = new Random();
  }


  public SystemRandomLottery(Random random)
  {
    _random = random;
  }


  protected override double GenerateRandomNumber()
  {
    return _random.NextDouble();
  }
}


public class UnityRandomLottery : Lottery
{
  public UnityRandomLottery()
  {
  }


  protected override double GenerateRandomNumber()
  {
    // Range with int bounds excludes int.MaxValue, so the quotient stays below 1.
    return UnityEngine.Random.Range(0, int.MaxValue) / (double)int.MaxValue;
  }
}
