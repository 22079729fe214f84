/*
 * Builds a small plan by hand and checks that adding, looking up and removing nodes and edges
 * keeps the plan's lists in step with each node's incoming and outgoing edges.
 */
using System.Linq;
using Ixtevo.Objectif.Components.DocumentComposerComponent.BrimeMex;
using Xunit;

namespace BrimeMex.Tests
{
    public class NetworkPlanTests
    {
        [Fact]
        public void BuildsAndEditsAPlan()
        {
            var plan = new NetworkPlan();
            var a = new NetworkNode { Id = 10, Name = "A" };
            var b = new NetworkNode { Id = 20, Name = "B" };
            var c = new NetworkNode { Id = 30, Name = "C", PartIndex = 1 };
            var c2 = new NetworkNode { Id = 30, Name = "C part 2", PartIndex = 2 };
            var virtualNode = new NetworkNode { Id = 40 };
            foreach (var node in new[] { a, b, c, c2 }) plan.AddNode(node);
            plan.AddVirtualNode(virtualNode);
            var ab = new NetworkEdge { Source = a, Target = b };
            var bc = new NetworkEdge { Source = b, Target = c };
            var ac = new NetworkEdge { Source = a, Target = c };
            plan.AddEdge(ab);
            plan.AddEdge(bc);
            plan.AddVirtualEdge(ac);

            // Nodes are expected to be numbered 1 to 4 in the order added, while the virtual node
            // keeps Idx 0.
            Assert.Equal(new[] { 1, 2, 3, 4, 0 }, plan.Nodes.Select(n => n.Idx));
            Assert.True(virtualNode.IsVirtual && ac.IsVirtual && !ab.IsVirtual);
            Assert.Equal(new[] { ab, ac }, a.OutgoingEdges);
            Assert.Equal(new[] { bc, ac }, c.IncomingEdges);
            // c and c2 share Id 30 and differ only by part index; without a part index the lookup
            // gives c.
            Assert.Same(c, plan.GetNodeById(30));
            Assert.Same(c2, plan.GetNodeById(30, 2));
            Assert.Null(plan.GetNodeById(30, 3));
            Assert.Same(bc, plan.GetEdgeBySourceAndTarget(b, c));
            Assert.Null(plan.GetEdgeBySourceAndTarget(c, b));
            // Lookup is directional: the reverse pair and a null source both give null.
            Assert.Null(plan.GetEdgeBySourceAndTarget(null, b));

            plan.RemoveEdge(ac);
            // The virtual edge was in the plan's edge list too, and removing it also takes it out
            // of A's outgoing and C's incoming edges.
            Assert.Equal(new[] { ab, bc }, plan.Edges);
            Assert.Equal(new[] { ab }, a.OutgoingEdges);
            Assert.Equal(new[] { bc }, c.IncomingEdges);

            // Removing B is expected to drop both of its edges from the plan and from A's and C's
            // lists.
            plan.RemoveNode(b);
            Assert.Empty(plan.Edges);
            Assert.Empty(a.OutgoingEdges);
            Assert.Empty(c.IncomingEdges);
            Assert.DoesNotContain(b, plan.Nodes);

            // Renumbering closes the gap that B left: A, C and C part 2 become 1 to 3, and the
            // virtual node stays 0.
            plan.ReIndexNodes();
            Assert.Equal(new[] { 1, 2, 3, 0 }, plan.Nodes.Select(n => n.Idx));
        }
    }
}
