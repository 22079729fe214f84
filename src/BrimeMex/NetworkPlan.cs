/*
 * Holds the nodes and edges of a network plan and keeps each node's incoming and outgoing edge
 * lists in step with the plan's own edge list as edges are added or removed. Non-virtual nodes are
 * numbered through Idx from a running counter, and ReIndexNodes renumbers them.
 * NetworkCalculationService appends to Paths, while Cluster is a settable list with no logic here.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixtevo.Objectif.Components.DocumentComposerComponent.BrimeMex
{
    public class NetworkPlan
    {
        private readonly List<NetworkNode> _nodes = new List<NetworkNode>();
        private readonly List<NetworkEdge> _edges = new List<NetworkEdge>();

        /// <summary>
        /// Last Idx handed out. AddNode pre-increments it, so the first node gets 1.
        /// </summary>
        private int _nodeIndex;

        public IEnumerable<NetworkNode> Nodes => _nodes;

        public IEnumerable<NetworkEdge> Edges => _edges;

        public List<NetworkPath> Paths { get; private set; }

        public List<List<NetworkNode>> Cluster { get; set; }

        public NetworkPlan()
        {
            Paths = new List<NetworkPath>();
            Cluster = new List<List<NetworkNode>>();
        }

        public void AddNode(NetworkNode node)
        {
            node.Idx = ++_nodeIndex;
            node.IsVirtual = false;
            _nodes.Add(node);
        }

        /// <summary>
        /// Virtual nodes get no Idx here and keep whatever value they carry. The calculation
        /// service tracks visited nodes by Idx.
        /// </summary>
        public void AddVirtualNode(NetworkNode node)
        {
            node.IsVirtual = true;
            _nodes.Add(node);
        }

        /// <summary>
        /// Unlinks each of the node's edges from its other endpoint and from the plan, iterating
        /// over copies. The removed node's own edge lists are left as they are, and the remaining
        /// Idx values keep their gaps until ReIndexNodes.
        /// </summary>
        public void RemoveNode(NetworkNode node)
        {
            if (!_nodes.Contains(node)) return;

            // first, remove incoming and outgoing edges
            foreach (var incomingEdge in node.IncomingEdges.ToList())
            {
                incomingEdge.Source.RemoveOutgoingEdge(incomingEdge);
                _edges.Remove(incomingEdge);
            }

            foreach (var outgoingEdge in node.OutgoingEdges.ToList())
            {
                outgoingEdge.Target.RemoveIncomingEdge(outgoingEdge);
                _edges.Remove(outgoingEdge);
            }

            _nodes.Remove(node);
        }

        /// <summary>
        /// Without partIndex, returns the first node with the Id whatever its part. Returns null
        /// when none matches.
        /// </summary>
        public NetworkNode GetNodeById(long id, int? partIndex = null)
        {
            if (partIndex != null)
            {
                return _nodes.FirstOrDefault(n => n.Id == id && n.PartIndex == partIndex);
            }

            return _nodes.FirstOrDefault(n => n.Id == id);
        }

        /// <summary>
        /// Renumbers non-virtual nodes from 1 in list order, so Idx 1, 3, 4 after a removal become
        /// 1, 2, 3.
        /// </summary>
        public void ReIndexNodes()
        {
            _nodeIndex = 0;
            foreach (var node in Nodes.Where(n => !n.IsVirtual))
            {
                node.Idx = ++_nodeIndex;
            }
        }

        public void AddEdge(NetworkEdge edge)
        {
            edge.IsVirtual = false;
            _edges.Add(edge);

            AddIncomingAndOutgoingEdges(edge);
        }

        public void AddVirtualEdge(NetworkEdge edge)
        {
            edge.IsVirtual = true;

            _edges.Add(edge);

            AddIncomingAndOutgoingEdges(edge);
        }

        public void RemoveEdge(NetworkEdge edge)
        {
            if (!_edges.Contains(edge))
                return;

            edge.Source.RemoveOutgoingEdge(edge);
            edge.Target.RemoveIncomingEdge(edge);
            _edges.Remove(edge);
        }

        /// <summary>
        /// Searches only the source's outgoing list, returning null for a missing endpoint or when
        /// no edge matches.
        /// </summary>
        public NetworkEdge GetEdgeBySourceAndTarget(NetworkNode source, NetworkNode target)
        {
            if (source == null || target == null)
            {
                return null;
            }

            return source.OutgoingEdges.FirstOrDefault(e => e.Target == target);
        }

        /// <summary>
        /// Wires only endpoints already in the plan, compared with ==. The caller has already
        /// registered the edge in either case.
        /// </summary>
        private void AddIncomingAndOutgoingEdges(NetworkEdge edge)
        {
            var sourceNode = _nodes.FirstOrDefault(n => n == edge.Source);
            if (sourceNode != null)
            {
                sourceNode.AddOutgoingEdge(edge);
            }

            var targetNode = _nodes.FirstOrDefault(n => n == edge.Target);
            if (targetNode != null)
            {
                targetNode.AddIncomingEdge(edge);
            }
        }
    }
}
