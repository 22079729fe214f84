/*
 * Checks that the cluster service turns the sample plan's paths into rows of nodes.
 */
using System.Linq;
using Ixtevo.Objectif.Components.DocumentComposerComponent.BrimeMex;
using Xunit;

namespace BrimeMex.Tests
{
    public class NetworkClusterTests
    {
        [Fact]
        public void GroupsPathsIntoRows()
        {
            var plan = NetworkCalculationTests.SamplePlan();

            var rows = new NetworkClusterCalculationService().GenerateClusterWithNetworkPlan(plan);

            // A node already placed in an earlier row leaves null in its column, so B and C line
            // up under E; G gets a row of its own.
            Assert.Equal(new[] { "A E F", "- B D", "- C", "G" }, rows.Select(row => string.Join(" ", row.Select(n => n?.Name ?? "-"))));
        }
    }
}
