/*
 * Checks the network calculation service on small hand-built plans. It covers the forward and
 * backward passes that set each node's start, finish and buffer figures, which edges come out
 * critical, and how edges are grouped into paths. SamplePlan builds the seven-node plan that the
 * cluster and diagram tests also start from, so a change to its nodes, durations or edges changes
 * the figures expected there too.
 */
using System.Collections.Generic;
using System.Linq;
using Ixtevo.Objectif.Components.DocumentComposerComponent.BrimeMex;
using Xunit;

namespace BrimeMex.Tests
{
    public class NetworkCalculationTests
    {
        /// <summary>
        /// A diamond A-B-D / A-C-D of FinishToStart edges (C to D delayed by 1),
        /// A to E StartToStart delayed by 1, E to F AsSoonAsPossible, G without edges.
        /// </summary>
        internal static NetworkPlan SamplePlan(bool calculatePaths = true)
        {
            var plan = new NetworkPlan();
            var nodes = new Dictionary<string, NetworkNode>();
            foreach (var (name, duration) in new[] { ("A", 2), ("B", 3), ("C", 1), ("D", 2), ("E", 4), ("F", 1), ("G", 3) })
            {
                // Id takes the name's first character, converted to its character code, so A to G
                // get distinct ids.
                nodes[name] = new NetworkNode { Id = name[0], Name = name, Duration = duration };
                plan.AddNode(nodes[name]);
            }

            void Edge(string source, string target, NetworkEdgeRelationShipType type, int delay = 0) =>
                plan.AddEdge(new NetworkEdge { Source = nodes[source], Target = nodes[target], DelayType = type, DelayDuration = delay });
            Edge("A", "B", NetworkEdgeRelationShipType.FinishToStart);
            Edge("A", "C", NetworkEdgeRelationShipType.FinishToStart);
            Edge("B", "D", NetworkEdgeRelationShipType.FinishToStart);
            Edge("C", "D", NetworkEdgeRelationShipType.FinishToStart, 1);
            Edge("A", "E", NetworkEdgeRelationShipType.StartToStart, 1);
            Edge("E", "F", NetworkEdgeRelationShipType.AsSoonAsPossible);

            // The calculation runs before the plan is returned; with calculatePaths false, Paths
            // is expected to stay empty, as the last assertion of the next test checks.
            return new NetworkCalculationService().CalculateNetworkPlan(plan, calculatePaths);
        }

        internal static string Names(IEnumerable<NetworkEdge> edges) => string.Join(" ", edges.Select(e => e.Source.Name + e.Target.Name));

        [Fact]
        public void ComputesTheCriticalPathMethod()
        {
            var plan = SamplePlan();

            // name: earliest start, earliest finish, latest start, latest finish, total buffer, free buffer
            var expected = new[] { "A 0 2 0 2 0 0", "B 2 5 2 5 0 0", "C 2 3 3 4 1 1", "D 5 7 5 7 0 0", "E 1 5 3 7 2 0", "F 4 5 6 7 2 0", "G 0 3 4 7 4 0" };
            Assert.Equal(expected, plan.Nodes.Select(n => $"{n.Name} {n.EarliestStart} {n.EarliestFinish} {n.LatestStart} {n.LatestFinish} {n.TotalBuffer} {n.FreeBuffer}"));
            // Edges are listed in the order they were added; CD and EF are expected not to be
            // critical.
            Assert.Equal("AB AC BD AE", Names(plan.Edges.Where(e => e.IsCritical)));
            // Paths are expected in this order: the branch through E and F first, then A-B-D, then
            // the lone AC edge; CD is in no path.
            Assert.Equal(new[] { "AE EF", "AB BD", "AC" }, plan.Paths.Select(p => Names(p.Edges)));

            Assert.Empty(SamplePlan(calculatePaths: false).Paths);
        }

        [Fact]
        public void KeepsFinishedAndFixedNodesInPlace()
        {
            var plan = new NetworkPlan();
            // The finished node comes in with buffers of 5, which the calculation is expected to
            // reset to 0.
            var finished = new NetworkNode { Id = 1, Name = "X", Duration = 2, EarliestFinish = 2, IsFinished = true, TotalBuffer = 5, FreeBuffer = 5 };
            var fixedNode = new NetworkNode { Id = 2, Name = "Y", Duration = 3, EarliestStart = 1, EarliestFinish = 4, IsFixed = true };
            var next = new NetworkNode { Id = 3, Name = "Z", Duration = 1 };
            foreach (var node in new[] { finished, fixedNode, next }) plan.AddNode(node);
            plan.AddEdge(new NetworkEdge { Source = finished, Target = fixedNode, DelayType = NetworkEdgeRelationShipType.FinishToStart });
            plan.AddEdge(new NetworkEdge { Source = fixedNode, Target = next, DelayType = NetworkEdgeRelationShipType.FinishToStart });

            new NetworkCalculationService().CalculateNetworkPlan(plan, false);

            // the finished node has no buffer; the fixed node keeps its start, though its predecessor ends later
            Assert.Equal(new[] { "X 0 2 0 0", "Y 1 4 0 0", "Z 4 5 0 0" }, plan.Nodes.Select(n => $"{n.Name} {n.EarliestStart} {n.EarliestFinish} {n.TotalBuffer} {n.FreeBuffer}"));
            // The fixed node is expected to get no latest finish, while Z gets 5, its own earliest
            // finish, as the end of the plan.
            Assert.Null(fixedNode.LatestFinish);
            Assert.Equal(5, next.LatestFinish);
        }
    }
}
