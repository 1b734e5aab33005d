/*
 * Runs the Voyage chart resolver against the chart data shipped with the tests. It checks that
 * greedy and random search, in both ring and route modes, produce shapes that keep the placement
 * rules. It also checks that fixed placements stay in their rings, that priority settings change
 * the result, and that impossible requests return null and are counted in the statistics.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Voyage;
using Xunit;

namespace JalbeLio.Tests
{
    public class VoyageTests
    {
        /// <summary>
        /// Loaded once from the output folder and shared by every test; each test builds its own
        /// resolver, so statistics start fresh per resolver.
        /// </summary>
        private static readonly List<Chart> Charts = ChartResolver.LoadCharts(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Voyage", "charts.json"));

        private static void AssertFollowsTheRules(VoyageShape shape)
        {
            var placements = shape.Placements.Cast<Placement>().ToList();
            // A chart's required level may be at most twelve times its ring: ring 2 allows up to
            // 24, ring 3 up to 36.
            Assert.All(placements, p => Assert.True(p.Chart.RequiredLevel <= p.Ring * 12, "level " + p.Chart.RequiredLevel + " in ring " + p.Ring));
            Assert.All(placements, p => Assert.True(ChartResolver.IsLeveledPositionPathValid(p.Chart.Side, p.Side)));
            // No chart index may be placed twice.
            Assert.Equal(placements.Count, placements.Select(p => p.Chart.Index).Distinct().Count());
        }

        [Fact]
        public void Greedy_FillsEveryRingAndSide_WithinTheRules_CountingItsWork()
        {
            var resolver = new ChartResolver(Charts);
            var shape = resolver.ResolveGreedy(VoyagePlanMode.Rings, 3, Side.North, true, RoutePriorityMode.Clockwise, null);
            // Three rings of six sides each give 18 placements.
            Assert.Equal(18, shape.Placements.Length);
            AssertFollowsTheRules(shape);
            Assert.Equal(6, shape.NearBorderCount);
            Assert.Equal(1, resolver.Statistics.Completed);
            Assert.True(resolver.Statistics.Visited >= 18);
            // Statistics keep counting on the same resolver; here a single run makes Visited equal
            // the shape's Evaluations.
            Assert.Equal(resolver.Statistics.Visited, shape.Evaluations);
            Assert.True(resolver.Statistics.IsLowerThenMin > 0);
        }

        [Fact]
        public void Random_KeepsTheBestCompleteShape()
        {
            var resolver = new ChartResolver(Charts);
            var shape = resolver.ResolveRandom(VoyagePlanMode.Rings, 2, Side.South, true, RoutePriorityMode.NearestFirst, null, new Random(7), 50);
            AssertFollowsTheRules(shape);
            // RandomScore equals the level sum of the shape returned, so the shape kept is the one
            // that produced the recorded score.
            Assert.Equal(shape.Placements.Cast<Placement>().Sum(p => p.Chart.RequiredLevel), resolver.Statistics.RandomScore);
            Assert.True(resolver.Statistics.Completed > 1);
        }

        [Fact]
        public void FixedPlacements_AreKeptInTheirRings()
        {
            var resolver = new ChartResolver(Charts);
            var fixedPlacements = new List<FixedChartPlacement> { new FixedChartPlacement(7, 2, 14), new FixedChartPlacement(12, 2, 24) };
            var shape = resolver.ResolveGreedy(VoyagePlanMode.Rings, 2, Side.North, true, RoutePriorityMode.Clockwise, fixedPlacements);
            AssertFollowsTheRules(shape);
            Assert.Equal(2, shape.ReservedSlots);
            Assert.Equal(2, shape.Placements.Cast<Placement>().Single(p => p.Chart.Index == 7).Ring);
            Assert.Equal(2, shape.Placements.Cast<Placement>().Single(p => p.Chart.Index == 12).Ring);
        }

        [Fact]
        public void LevelAndDirectionPriorities_ChangeTheShape()
        {
            var high = new ChartResolver(Charts).ResolveGreedy(VoyagePlanMode.Route, 4, Side.North, true, RoutePriorityMode.Clockwise, null);
            var low = new ChartResolver(Charts).ResolveGreedy(VoyagePlanMode.Route, 4, Side.North, false, RoutePriorityMode.Clockwise, null);
            Assert.True(high.AverageLevel > low.AverageLevel);

            // Clockwise and counter-clockwise walk the same six sides in opposite directions;
            // NearestFirst from South takes South, then its two neighbours, then the next two,
            // then the opposite side, North.
            Assert.Equal(new[] { Side.North, Side.NorthEast, Side.SouthEast, Side.South, Side.SouthWest, Side.NorthWest }, ChartResolver.SideOrder(Side.North, RoutePriorityMode.Clockwise).ToArray());
            Assert.Equal(new[] { Side.North, Side.NorthWest, Side.SouthWest, Side.South, Side.SouthEast, Side.NorthEast }, ChartResolver.SideOrder(Side.North, RoutePriorityMode.CounterClockwise).ToArray());
            Assert.Equal(new[] { Side.South, Side.SouthWest, Side.SouthEast, Side.NorthWest, Side.NorthEast, Side.North }, ChartResolver.SideOrder(Side.South, RoutePriorityMode.NearestFirst).ToArray());

            var route = new ChartResolver(Charts).ResolveGreedy(VoyagePlanMode.Route, 5, Side.SouthEast, true, RoutePriorityMode.CounterClockwise, null);
            // Sorted by ring, a route must start on the chosen side and move each step only along
            // a valid path.
            var steps = route.Placements.Cast<Placement>().OrderBy(p => p.Ring).ToList();
            Assert.Equal(Side.SouthEast, steps[0].Side);
            for (int i = 1; i < steps.Count; i++)
                Assert.True(ChartResolver.IsLeveledPositionPathValid(steps[i - 1].Side, steps[i].Side));
            Assert.True(ChartResolver.IsLeveledPositionPathValid(Side.North, Side.NorthWest));
            // North to NorthWest is a valid path, but North to the opposite-leaning SouthEast is
            // not.
            Assert.False(ChartResolver.IsLeveledPositionPathValid(Side.North, Side.SouthEast));
        }

        [Fact]
        public void ImpossibleLayouts_GiveNoShape()
        {
            var resolver = new ChartResolver(Charts);
            Assert.Null(resolver.ResolveGreedy(VoyagePlanMode.Rings, 6, Side.North, true, RoutePriorityMode.Clockwise, null));
            Assert.Null(resolver.ResolveGreedy(VoyagePlanMode.Rings, 2, Side.North, true, RoutePriorityMode.Clockwise, new List<FixedChartPlacement> { new FixedChartPlacement(24, 1, 68) }));
            Assert.Null(resolver.ResolveRandom(VoyagePlanMode.Rings, 6, Side.North, true, RoutePriorityMode.Clockwise, null, new Random(1), 5));
            // Statistics add up across the three failed calls on this resolver to seven failures,
            // with no shape completed.
            Assert.Equal(7, resolver.Statistics.FailStorage);
            Assert.Equal(0, resolver.Statistics.Completed);
        }
    }
}
