// Example: builds a small plan, computes it, groups it into rows and draws it to the file
// named on the command line (.vdx, or .pdf). This is what VisioDiagramService.ExportToVisio does behind
// the Aspose licence, which is not shipped: ExportToVisio itself refuses without it.
using System;
using System.Linq;
using Ixtevo.Objectif.Components.DocumentComposerComponent.BrimeMex;

namespace PlanToVisio
{
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: PlanToVisio <file.vdx | file.pdf>");
                return 1;
            }

            var plan = new NetworkPlan();
            // Ids run from 1, but the edge tuples below index this list from 0, so the tuple (0,
            // 1) links Design (Id 1) to Build (Id 2).
            var activities = new[] { ("Design", 3), ("Build", 5), ("Write manual", 2), ("Test", 2), ("Release", 1) }
                .Select((activity, i) => new NetworkNode { Id = i + 1, Name = activity.Item1, Duration = activity.Item2 }).ToList();
            activities.ForEach(plan.AddNode);
            // Each tuple is source index, target index, link type and delay, so Write manual is
            // tied to Design start to start with a delay of 1, and Release is tied to Write manual
            // finish to start with a delay of 2.
            foreach (var (source, target, type, delay) in new[] { (0, 1, NetworkEdgeRelationShipType.FinishToStart, 0), (0, 2, NetworkEdgeRelationShipType.StartToStart, 1),
                (1, 3, NetworkEdgeRelationShipType.FinishToStart, 0), (2, 4, NetworkEdgeRelationShipType.FinishToStart, 2), (3, 4, NetworkEdgeRelationShipType.FinishToStart, 0) })
            {
                plan.AddEdge(new NetworkEdge { Source = activities[source], Target = activities[target], DelayType = type, DelayDuration = delay });
            }

            // The printed values, the critical flags and the clustering below are all read from
            // this plan after this call.
            new NetworkCalculationService().CalculateNetworkPlan(plan, true);
            Console.WriteLine("Idx Name          ES  EF  LS  LF  TB  FB");
            foreach (var node in plan.Nodes)
            {
                // Each row pads the index and the numbers to three characters and left-aligns the
                // name in twelve, to line up with the header above.
                Console.WriteLine($"{node.Idx,3} {node.Name,-12} {node.EarliestStart,3} {node.EarliestFinish,3} {node.LatestStart,3} {node.LatestFinish,3} {node.TotalBuffer,3} {node.FreeBuffer,3}");
            }
            // Joins every edge flagged critical as "Source -> Target" with commas; with none
            // flagged it prints just "Critical: ".
            Console.WriteLine("Critical: " + string.Join(", ", plan.Edges.Where(e => e.IsCritical).Select(e => e.Source.Name + " -> " + e.Target.Name)));

            // The cluster is stored on the plan because the diagram call below is given only the
            // plan, the path and the flag.
            plan.Cluster = new NetworkClusterCalculationService().GenerateClusterWithNetworkPlan(plan);
            new NetworkPlanDiagramService().GenerateNetworkPlanDiagram(plan, args[0], showDates: true);
            Console.WriteLine("Drawn to " + args[0]);
            return 0;
        }
    }
}
