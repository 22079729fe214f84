using System.Collections.Generic;
using System.Linq;

namespace Ixtevo.Objectif.Components.DocumentComposerComponent.BrimeMex
{
    public class NetworkClusterCalculationService {

        private List<List<NetworkNode>> Cluster { get; set; }

        /// <summary>
        /// Calculates a List of connected Clusters
        /// </summary>
        /// <param name="currentNetworkPlan">Current network plan</param>
        public List<List<NetworkNode>> GenerateClusterWithNetworkPlan( NetworkPlan currentNetworkPlan )
        {
            // Rebuilt per call, so a list returned earlier is not changed by later calls.
            Cluster = new List<List<NetworkNode>> ();
            AddPathToCluster( currentNetworkPlan );
            // Isolated nodes have no edges, so no path places them; each gets a row of its own.
            AddNodeWithoutPathToCluster( currentNetworkPlan );
            return Cluster;
        }

        /// <summary>
        /// Adds all Path to a single List and these Lists to the List of Cluster.
        /// </summary>
        private void AddPathToCluster( NetworkPlan currentNetworkPlan )
        {
            foreach ( NetworkPath networkPath in currentNetworkPlan.Paths ) {
                List<NetworkNode> thisRow = new List<NetworkNode> ();
                foreach ( var edge in networkPath.Edges ) {
                    // A node already in an earlier row becomes a null placeholder, keeping one
                    // slot per edge: edges A-B, B-C with B taken give [A, null, C].
                    if ( !Cluster.Exists( clusterrow => clusterrow.Contains( edge.Source ) ) ) {
                        thisRow.Add( edge.Source );
                    }
                    else {
                        thisRow.Add( null );
                    }
                    // Only the last edge adds its target, since every other target is the next
                    // edge's source.
                    if ( edge == networkPath.Edges.LastOrDefault() && !Cluster.Exists( clusterrow => clusterrow.Contains( edge.Target ) ) ) {
                        thisRow.Add( edge.Target );
                    }
                }
                // Rows holding only nulls, including those from empty paths, are dropped.
                if ( thisRow.Any( node => node != null ) ) {
                    Cluster.Add( thisRow );
                }
            }
        }

        /// <summary>
        /// Adds all NetworkNodes without a Path to separate Cluster.
        /// </summary>
        private void AddNodeWithoutPathToCluster( NetworkPlan networkPlan )
        {
            foreach ( NetworkNode node in networkPlan.Nodes.Where( node => !node.OutgoingEdges.Any() && !node.IncomingEdges.Any() ) ) {
                Cluster.Add( new List<NetworkNode> { node } );
            }
        }

        /// <summary>
        /// Removes all Lists with single Null Entry.
        /// </summary>
        private void RemoveAllEmptyClusterRows( NetworkPlan currentNetworkPlan )
        {
            foreach ( List<NetworkNode> cluster in Cluster.ToArray() ) {
                if ( !cluster.Any( node => node != null ) ) {
                    Cluster.Remove( cluster );
                }
            }
        }
    }
}
