using System;
using System.Collections.Generic;

namespace Ixtevo.Objectif.Components.DocumentComposerComponent.BrimeMex {
    /// <summary>
    /// EarliestStartAsDate and EarliestFinishAsDate are public fields, not properties, and hold the
    /// local time of construction until assigned; nothing here derives them from EarliestStart or
    /// EarliestFinish.
    /// </summary>
    public class NetworkNode {
        /// <summary>
        /// Readonly fixes the list instances, not their contents: IncomingEdges and OutgoingEdges
        /// hand out these same lists, so callers can add to them directly and skip the duplicate
        /// check.
        /// </summary>
        readonly List<NetworkEdge> _incomingEdges = new List<NetworkEdge>();
        readonly List<NetworkEdge> _outgoingEdges = new List<NetworkEdge>();

        /// <summary>
        /// Indicates if the deadline is computed by backward
        /// propagation instead of forward.
        /// </summary>
        internal bool IsCalculatedByLatestFinish { get; set; }

        internal bool IsCalculatedByEarliestStart { get; set; }

        /// <summary>
        /// Id node.
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        /// Node index.
        /// </summary>
        public int Idx { get; internal set; }

        /// <summary>
        /// Indicates the node already done.
        /// </summary>
        public bool IsFinished { get; set; }

        /// <summary>
        /// Indicates if the node is virtual, ie scheduler added.
        /// </summary>
        public bool IsVirtual { get; internal set; }

        /// <summary>
        /// Index of vertical lane on the project plan,
        /// inherited from vertical CoG index.
        /// </summary>
        public int? PartIndex { get; set; }

        /// <summary>
        /// Instance of object in the database mapped to this node.
        /// </summary>
        public object MappedObject { get; set; }

        /// <summary>
        /// Indicates if the node activity is fixed.
        /// </summary>
        public bool IsFixed { get; set; }

        /// <summary>
        /// Indicates if the node activity start is fixed.
        /// </summary>
        public bool IsFixedStart { get; set; }

        /// <summary>
        /// Indicates if the node activity end is fixed.
        /// </summary>
        public bool IsFixedEnd { get; set; }

        /// <summary>
        /// Name of act, transition or node, to be displayed.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Earliest starting time possible for this node.
        /// If the node is fixed, the earliest time is the fixed datetime in number of working hours from the project start.
        /// </summary>
        public int EarliestStart { get; set; }

        /// <summary>
        /// Duration in working hours to complete the task.
        /// </summary>
        public int Duration { get; set; }

        /// <summary>
        /// Latest starting time possible for this node.
        /// If the node is set fixed, the latest time is the fixed datetime in number of working hours from the project start.
        /// </summary>
        public int? LatestStart { get; set; }

        /// <summary>
        /// Earliest start as a DateTime instance.
        /// </summary>
        public DateTime EarliestStartAsDate = DateTime.Now;

        /// <summary>
        /// Earliest finish as a DateTime instance.
        /// </summary>
        public DateTime EarliestFinishAsDate = DateTime.Now;

        /// <summary>
        /// Earliest ending time for this node, assuming EarliestStart forward scheduling.
        /// </summary>
        public int EarliestFinish { get; set; }

        /// <summary>
        /// Latest ending time for this node, assuming LatestFinish backward scheduling.
        /// </summary>
        public int? LatestFinish { get; set; }

        /// <summary>
        /// Duration between the earliest and the latest deadlines for this node.
        /// </summary>
        public int TotalBuffer { get; set; }

        /// <summary>
        /// Duration between the earliest deadline and
        /// the earliest deadline of the earliest successor.
        /// </summary>
        public int FreeBuffer { get; set; }

        /// <summary>
        /// Additional buffer for terminal nodes (ie activities with no output edge),
        /// which indicates the positive delay between the node and its parent fixed node.
        /// This value is only non null for terminal nodes target of a virtual edge.
        /// </summary>
        public int? AdditionalBufferToFixedParentEnd { get; set; }

        /// <summary>
        /// Icon of state of tasks, coloring this node according to state
        /// (completed node are green, started late node are red, etc.)
        /// </summary>
        public byte[] ActivityCurrentStateIcon { get; set; }

        internal void AddIncomingEdge( NetworkEdge edge )
        {
            // Contains compares by reference since NetworkEdge does not override Equals, so the
            // same edge added twice is kept once, while two equal-valued edge objects are both
            // kept. The check scans the whole list.
            if ( !_incomingEdges.Contains( edge ) ) {
                _incomingEdges.Add( edge );
            }
        }


        /// <summary>
        /// Removes the first matching entry only; an edge not in the list is ignored and the result
        /// is discarded.
        /// </summary>
        internal void RemoveIncomingEdge( NetworkEdge edge ) => _incomingEdges.Remove( edge );


        internal void AddOutgoingEdge( NetworkEdge edge )
        {
            // Same reference check as for incoming edges; each node keeps at most one entry per
            // edge object.
            if ( !_outgoingEdges.Contains( edge ) ) {
                _outgoingEdges.Add( edge );
            }
        }


        /// <summary>
        /// An absent edge is a no-op; the two lists are not kept in step with each other or with
        /// the edge.
        /// </summary>
        internal void RemoveOutgoingEdge( NetworkEdge edge )=> _outgoingEdges.Remove(edge);


        /// <summary>
        /// List of incoming edges.
        /// </summary>
        public List<NetworkEdge> IncomingEdges { get => _incomingEdges; }

        /// <summary>
        /// List of outgoing edges.
        /// </summary>
        public List<NetworkEdge> OutgoingEdges { get => _outgoingEdges; }
    }
}
