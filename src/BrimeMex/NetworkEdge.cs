namespace Ixtevo.Objectif.Components.DocumentComposerComponent.BrimeMex {
    /// <summary>
    /// Source and Target are plain properties: setting them does not register the edge with either
    /// node, whose edge lists are kept through AddIncomingEdge and AddOutgoingEdge. Nothing here
    /// requires Source and Target to be non-null or distinct.
    /// </summary>
    public class NetworkEdge {

        /// <summary>
        /// Indicates if the edge is virtual, ie scheduler created.
        /// </summary>
        public bool IsVirtual { get; internal set; }

        /// <summary>
        /// Edge source node.
        /// </summary>
        public NetworkNode Source { get; set; }

        /// <summary>
        /// Edge target node.
        /// </summary>
        public NetworkNode Target { get; set; }

        /// <summary>
        /// Indicates if the edge belongs to a critical path.
        /// </summary>
        public bool IsCritical { get; set; }

        /// <summary>
        /// Indicates if the edge was created by the scheduler as a clone of another edge.
        /// </summary>
        public bool IsDerived { get; set; }

        /// <summary>
        /// Delay duration between the source and target nodes.
        /// </summary>
        public int DelayDuration { get; set; }

        /// <summary>
        /// Additional delay between the source and target nodes. Is only non null if a child/parent node is fixed.
        /// </summary>
        public int? AdditionalDelayToFixedParentEnd { get; set; }

        /// <summary>
        /// Delay type between the source and target nodes.
        /// </summary>
        public NetworkEdgeRelationShipType DelayType { get; set; }
    }
}
