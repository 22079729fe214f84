/*
 * Entry point for export: computes the plan's Cluster rows, replacing any existing ones, which the
 * diagram service reads for page size and node positions, then renders and saves the diagram.
 */
namespace Ixtevo.Objectif.Components.DocumentComposerComponent.BrimeMex
{
    public static class VisioDiagramService
    {
        /// <summary>
        /// The static constructor runs LicenseLoader.EnsureLicenseIsLoaded once, before the first
        /// ExportToVisio call.
        /// </summary>
        static VisioDiagramService()
        {
            LicenseLoader.EnsureLicenseIsLoaded();
        }

        public static void ExportToVisio(NetworkPlan networkPlan, string fileNameWithPath, bool showDates = false)
        {
            NetworkClusterCalculationService clusterService = new NetworkClusterCalculationService();
            networkPlan.Cluster = clusterService.GenerateClusterWithNetworkPlan(networkPlan);

            NetworkPlanDiagramService diagramService = new NetworkPlanDiagramService();
            diagramService.GenerateNetworkPlanDiagram(networkPlan, fileNameWithPath, showDates);
        }
    }
}
