/*
 * Holds one path's edge sequence, which the cluster service walks to group nodes.
 */
using System.Collections.Generic;

namespace Ixtevo.Objectif.Components.DocumentComposerComponent.BrimeMex {
    public class NetworkPath {
        public IEnumerable<NetworkEdge> Edges { get; private set; }

        public NetworkPath( IEnumerable<NetworkEdge> edges ) {
            // The sequence is stored as given, not copied.
            Edges = edges;
        }
    }
}
