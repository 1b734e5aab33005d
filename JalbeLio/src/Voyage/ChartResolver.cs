using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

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

  /// <summary>
  /// Resolves the chart set into a VoyageShape: rings around the start, each cell a (ring, side)
  /// of the hex grid. A chart fits a ring when the ring's level (12 a ring) reaches its required
  /// level, and a side when IsLeveledPositionPathValid allows its own side there. Fixed
  /// placements take their rings first; every chart is used once.
  /// </summary>
  public class ChartResolver
  {
    public const int LevelsPerRing = 12;
    public const int SideCount = 6;
    /// <summary>
    /// Charts of this level and up count as vaster ones in a shape.
    /// </summary>
    public const int VasterLevel = 60;
    /// <summary>
    /// Tries one resolution may make before it gives up.
    /// </summary>
    public const int SearchLimit = 200000;

    private readonly List<Chart> charts;
    private ushort sequence;

    public VoyageSolverStatistics Statistics = new VoyageSolverStatistics();

    public ChartResolver(IEnumerable<Chart> charts)
    {
      this.charts = charts.ToList();
    }

    public List<Chart> Charts
    {
      get { return charts; }
    }

    /// <summary>
    /// The chart set file: a JSON array of { index, id, requiredLevel, side, unlockBits, x, y }.
    /// </summary>
    public static List<Chart> LoadCharts(string path)
    {
      return JArray.Parse(File.ReadAllText(path)).Select((token, i) => new Chart(
        (int)token["index"],
        (int)token["id"],
        (int)token["requiredLevel"],
        (Side)Enum.Parse(typeof(Side), (string)token["side"]),
        (int?)token["unlockBits"] ?? 0,
        new Point((int?)token["x"] ?? 0, (int?)token["y"] ?? 0))).ToList();
    }

    /// <summary>
    /// A chart facing one side may stand on that side or on either neighbour of it.
    /// </summary>
    public static bool IsLeveledPositionPathValid(Side from, Side to)
    {
      int turn = ((int)to - (int)from + SideCount) % SideCount;
      return turn == 0 || turn == 1 || turn == SideCount - 1;
    }

    public static bool FitsRing(Chart chart, int ring)
    {
      return new FixedChartPlacement(chart.Index, ring, chart.RequiredLevel).Position >= 0;
    }

    /// <summary>
    /// The sides in the order the direction priority fills them, starting at start.
    /// </summary>
    public static List<Side> SideOrder(Side start, RoutePriorityMode mode)
    {
      var order = new List<Side> { start };
      for (int step = 1; order.Count < SideCount; step++)
      {
        if (mode != RoutePriorityMode.CounterClockwise)
          order.Add((Side)(((int)start + step) % SideCount));
        if (mode != RoutePriorityMode.Clockwise && order.Count < SideCount)
          order.Add((Side)(((int)start - step + SideCount) % SideCount));
      }
      return order.Distinct().ToList();
    }

    public VoyageShape ResolveGreedy(VoyagePlanMode mode, int rings, Side start, bool highLevelsFirst, RoutePriorityMode direction, IList<FixedChartPlacement> fixedPlacements)
    {
      return Resolve(mode, rings, start, highLevelsFirst, direction, fixedPlacements, null);
    }

    /// <summary>
    /// Tries random choices among the fitting charts and keeps the best complete shape: the
    /// highest average level when high levels go first, the lowest otherwise. Null when no
    /// attempt completes.
    /// </summary>
    public VoyageShape ResolveRandom(VoyagePlanMode mode, int rings, Side start, bool highLevelsFirst, RoutePriorityMode direction, IList<FixedChartPlacement> fixedPlacements, Random random, int attempts = 200)
    {
      VoyageShape best = null;
      int bestScore = int.MinValue;
      for (int attempt = 0; attempt < attempts; attempt++)
      {
        VoyageShape shape = Resolve(mode, rings, start, highLevelsFirst, direction, fixedPlacements, random);
        if (shape == null)
          continue;
        int levels = shape.Placements.Cast<Placement>().Sum(p => p.Chart.RequiredLevel);
        int score = highLevelsFirst ? levels : -levels;
        Statistics.TotalScore += score;
        if (score > bestScore)
        {
          bestScore = score;
          best = shape;
        }
      }
      Statistics.RandomScore = best == null ? 0 : bestScore;
      return best;
    }

    /// <summary>
    /// Depth-first over the cells ring by ring: each cell tries the sides in the direction's
    /// order and, on each side, the fitting charts by level priority (or at random), and steps
    /// back when a later cell cannot be filled. Gives up after SearchLimit tries.
    /// </summary>
    private VoyageShape Resolve(VoyagePlanMode mode, int rings, Side start, bool highLevelsFirst, RoutePriorityMode direction, IList<FixedChartPlacement> fixedPlacements, Random random)
    {
      int columns = mode == VoyagePlanMode.Rings ? SideCount : 1;
      var shape = new VoyageShape { Placements = new Placement[rings, columns], Sequence = ++sequence };
      var fixedList = fixedPlacements ?? new List<FixedChartPlacement>();
      var fixedByRing = Enumerable.Range(0, rings + 1).Select(ring => fixedList.Where(f => f.Ring == ring).Select(f => charts.FirstOrDefault(c => c.Index == f.Index)).ToList()).ToList();
      var fixedCharts = new HashSet<int>(fixedList.Select(f => f.Index));
      // A fixed chart that is missing, outside the rings or above its ring's level, or rings
      // that need more charts than fit them, make the layout impossible.
      if (fixedList.Any(f => f.Ring < 1 || f.Ring > rings) || fixedByRing.Any(ring => ring.Count > columns)
        || Enumerable.Range(1, rings).Any(ring => fixedByRing[ring].Any(c => c == null || !FitsRing(c, ring)))
        || Enumerable.Range(1, rings).Any(ring => charts.Count(c => FitsRing(c, ring)) < ring * columns))
        return Fail();

      var used = new HashSet<int>();
      int visitedBefore = Statistics.Visited;
      if (!Place(0, start))
        return Fail();
      var all = shape.Placements.Cast<Placement>().ToList();
      shape.ReservedSlots = all.Count(p => fixedCharts.Contains(p.Chart.Index));
      shape.VasterCount = all.Count(p => p.Chart.RequiredLevel >= VasterLevel);
      shape.NearBorderCount = all.Count(p => p.Ring == rings);
      shape.Evaluations = Statistics.Visited - visitedBefore;
      Statistics.Completed++;
      return shape;

      bool Place(int step, Side previous)
      {
        if (step == rings * columns)
          return true;
        if (Statistics.Visited - visitedBefore > SearchLimit)
          return false;
        int ring = step / columns + 1, column = step % columns;
        var takenSides = new HashSet<Side>(Enumerable.Range(0, column).Select(c => shape.Placements[ring - 1, c].Side));
        var sides = mode == VoyagePlanMode.Rings
          ? SideOrder(start, direction).Where(side => !takenSides.Contains(side))
          : SideOrder(previous, direction).Where(side => ring == 1 ? side == start : IsLeveledPositionPathValid(previous, side));
        List<Chart> candidates;
        if (column < fixedByRing[ring].Count)
        {
          candidates = new List<Chart> { fixedByRing[ring][column] };
        }
        else
        {
          candidates = charts.Where(c => !used.Contains(c.Index) && !fixedCharts.Contains(c.Index)).ToList();
          Statistics.IsLowerThenMin += candidates.Count(c => !FitsRing(c, ring));
          candidates = candidates.Where(c => FitsRing(c, ring)).ToList();
          candidates = random != null
            ? candidates.OrderBy(c => random.Next()).ToList()
            : (highLevelsFirst ? candidates.OrderByDescending(c => c.RequiredLevel) : candidates.OrderBy(c => c.RequiredLevel)).ThenBy(c => c.Index).ToList();
        }
        Statistics.PreCalculated++;
        foreach (Side side in sides.ToList())
        {
          foreach (Chart chart in candidates.Where(c => !used.Contains(c.Index) && IsLeveledPositionPathValid(c.Side, side)))
          {
            Statistics.Visited++;
            used.Add(chart.Index);
            shape.Placements[ring - 1, column] = new Placement { Chart = chart, Side = side, Ring = ring };
            if (Place(step + 1, side))
              return true;
            used.Remove(chart.Index);
            shape.Placements[ring - 1, column] = null;
          }
        }
        return false;
      }
    }

    private VoyageShape Fail()
    {
      Statistics.FailStorage++;
      return null;
    }
  }
}
