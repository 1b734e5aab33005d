using System;
using System.Collections.Concurrent;
using System.Drawing;
using System.Linq;

namespace Voyage
{
  public class Chart
  {
    public int Index;
    public int Id;
    public int RequiredLevel;
    public Side Side;
    public int UnlockBits;
    public Point Position;

    public Chart(int index, int id, int requiredLevel, Side side, int unlockBits, Point position)
    {
      Index = index;
      Id = id;
      RequiredLevel = requiredLevel;
      Side = side;
      UnlockBits = unlockBits;
      Position = position;
    }

    public override string ToString()
    {
      return Index.ToString();
    }
  }

  public class Placement
  {
    public Chart Chart;
    public Side Side;
    public int Ring;
    public int Left;
    public int Right;
    public int Top;
    public int Bottom;
  }

  public class FixedChartPlacement
  {
    public int Index;
    public int Ring;
    public int RequiredLevel;

    public FixedChartPlacement(int index, int ring, int requiredLevel)
    {
      Index = index;
      Ring = ring;
      RequiredLevel = requiredLevel;
    }

    public int Position
    {
      // Each ring step weighs 12 against the level. For example, ring 3 with level 5 gives 36 - 5
      // = 31, and ring 2 with level 0 gives 24.
      get { return Ring * 12 - RequiredLevel; }
    }

    public override string ToString()
    {
      return Ring + ":" + Index;
    }
  }

  public class VoyageShape
  {
    public Placement[,] Placements;
    public int ReservedSlots;
    public int VasterCount;
    public int NearBorderCount;
    public int Evaluations;
    public ushort Sequence;

    public double AverageLevel
    {
      get
      {
        // Cast walks every cell of the 2D grid. DefaultIfEmpty makes an empty grid average to 0
        // instead of throwing, but a null cell or a null Chart still throws.
        return Placements.Cast<Placement>().Select(p => p.Chart.RequiredLevel).DefaultIfEmpty().Average();
      }
    }
  }

  public class VoyageSolverStatistics
  {
    public int Visited;
    public int Completed;
    public long IsLowerThenMin;
    public long FailStorage;
    public long PreCalculated;
    public int RandomScore;
    public int TotalScore;

    public override string ToString()
    {
      // PadLeft right-aligns each counter in a fixed width. Larger numbers are never cut; they
      // only widen the line.
      return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss,fff") + " "
        + "Visited:" + Visited.ToString().PadLeft(9) + "  "
        + "Completed:" + Completed.ToString().PadLeft(7) + "  "
        + "IsLowerThenMin:" + IsLowerThenMin.ToString().PadLeft(9) + "  "
        + "FailStorage:" + FailStorage.ToString().PadLeft(9) + "  "
        + "PreCalculated:" + PreCalculated.ToString().PadLeft(9);
    }
  }
}
