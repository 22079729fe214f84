/*
 * Runs a forward and a backward scheduling pass over a NetworkPlan's nodes and edges, and writes
 * the results back into the same plan: earliest and latest start and finish, total and free
 * buffer, critical flags and, optionally, enumerated paths. The plan sits in ResultNetworkPlan
 * during one call, and every step reads and mutates node objects through it. The steps run in a
 * fixed order, and each later step reads values that earlier steps wrote. Each edge's relationship
 * type selects the formula applied at each step.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using log4net;

namespace Ixtevo.Objectif.Components.DocumentComposerComponent.BrimeMex
{
    public class NetworkCalculationService
    {
        private static readonly ILog _logger = LogManager.GetLogger(typeof(NetworkCalculationService));

        /// <summary>
        /// Shared by every private step and reassigned on each CalculateNetworkPlan call, so one
        /// instance cannot run two calculations at the same time.
        /// </summary>
        private NetworkPlan ResultNetworkPlan { get; set; }

        /// <summary>
        /// Mutates the passed plan in place and returns that same instance. calculatePaths only
        /// controls whether Paths is filled, and every other value is recomputed on each call.
        /// </summary>
        public NetworkPlan CalculateNetworkPlan(NetworkPlan networkPlan, bool calculatePaths)
        {
            ResultNetworkPlan = networkPlan;

            CalculatePathsAndProcessData(calculatePaths);

            return ResultNetworkPlan;
        }

        /// <summary>
        /// Order matters. The backward pass needs EarliestFinish from the forward pass, and
        /// CalculateFreeBuffer needs LatestFinish from the backward pass. CalculateCriticalEdges
        /// reads TotalBuffer and FreeBuffer, so it sees the negative free buffers that
        /// RemoveNegativeFreeBuffers only clears afterwards.
        /// </summary>
        private void CalculatePathsAndProcessData(bool calculatePaths)
        {
            var stopWatch = new Stopwatch();

            stopWatch.Start();
            ProcessDataByEarliestStart();
            stopWatch.Stop();
            _logger.Info($"NetworkCalculationService.CalculatePathsAndProcessData -> ProcessDataByEarliestStart: {stopWatch.Elapsed.TotalMilliseconds} ms");

            stopWatch.Restart();
            _logger.Info($"NetworkCalculationService.CalculatePathsAndProcessData -> calculatePaths={calculatePaths}");
            if (calculatePaths)
            {
                CalculatePaths();
                stopWatch.Stop();
                _logger.Info($"NetworkCalculationService.CalculatePathsAndProcessData -> CalculatePaths: {stopWatch.Elapsed.TotalMilliseconds} ms");
                stopWatch.Restart();
            }

            CalculateProcessDataByLatestFinish();
            stopWatch.Stop();
            _logger.Info($"NetworkCalculationService.CalculatePathsAndProcessData -> CalculateProcessDataByLatestFinish: {stopWatch.Elapsed.TotalMilliseconds} ms");

            stopWatch.Restart();
            CalculateFreeBuffer();
            stopWatch.Stop();
            _logger.Info($"NetworkCalculationService.CalculatePathsAndProcessData -> CalculateFreeBuffer: {stopWatch.Elapsed.TotalMilliseconds} ms");

            stopWatch.Restart();
            CalculateCriticalEdges();
            stopWatch.Stop();
            _logger.Info($"NetworkCalculationService.CalculatePathsAndProcessData -> CalculateCriticalEdges: {stopWatch.Elapsed.TotalMilliseconds} ms");

            stopWatch.Restart();
            RemoveNegativeFreeBuffers();
            stopWatch.Stop();
            _logger.Info($"NetworkCalculationService.CalculatePathsAndProcessData -> RemoveNegativeFreeBuffers: {stopWatch.Elapsed.TotalMilliseconds} ms");
        }

        /// <summary>
        /// Each node without incoming edges starts its own traversal with shift 0 and fresh chain
        /// and finished-node sets. In a plan where every node has a predecessor, no node gets a
        /// forward pass.
        /// </summary>
        private void ProcessDataByEarliestStart()
        {
            var startingNodes = ResultNetworkPlan.Nodes
                .Where(node => node.IncomingEdges.Count == 0);

            foreach (var startNode in startingNodes)
            {
                ProcessDataByEarliestStart(startNode, 0, new HashSet<long>(), new HashSet<long>());
            }
        }

        /// <summary>
        /// Depth-first forward pass. It settles this node's EarliestFinish, pushes EarliestStart
        /// later on each successor, then recurses. earliestStartShift is how far the caller just
        /// moved this node's start. nodesOnPath holds the Idx values on the current recursion
        /// chain, and alreadyProcessedFinishedNodes limits a finished node to one walk per start
        /// traversal.
        /// </summary>
        private void ProcessDataByEarliestStart(NetworkNode networkNode, int earliestStartShift, HashSet<long> nodesOnPath, HashSet<long> alreadyProcessedFinishedNodes)
        {
            // Compared at the early exit below to tell whether this visit changed the finish.
            var oldEarliestFinish = networkNode.EarliestFinish;

            // Finished nodes keep their dates and lose all buffer. They still pass their dates on,
            // but only on their first visit within this traversal.
            if (networkNode.IsFinished)
            {
                networkNode.FreeBuffer = 0;
                networkNode.TotalBuffer = 0;

                if (alreadyProcessedFinishedNodes.Contains(networkNode.Idx))
                    return;
            }
            else if (!networkNode.IsFixed && !networkNode.IsFixedEnd)
            {
                // A fixed-start node acts as a zero-length milestone paired with a fixed-end node
                // of the same Id. Only a positive shift moves the pair, and First throws if no
                // such partner exists.
                if (networkNode.IsFixedStart)
                {
                    if (earliestStartShift > 0)
                    {
                        var endNode = ResultNetworkPlan.Nodes.First(n => n.Id == networkNode.Id && n.IsFixedEnd);

                        // The pair keeps its distance. For example, start finish 10 and partner
                        // finish 30 give a gap of 20; once this start has moved to 15, the
                        // partner's start and finish both become 35.
                        var timeBetween = endNode.EarliestFinish - networkNode.EarliestFinish;

                        networkNode.EarliestFinish = networkNode.EarliestStart;

                        endNode.EarliestStart = networkNode.EarliestStart + timeBetween;
                        endNode.EarliestFinish = endNode.EarliestStart;
                    }
                }
                else
                {
                    // For an ordinary task, the finish follows from the start the caller may just
                    // have moved. Fixed and fixed-end nodes never reach here and keep their
                    // EarliestFinish.
                    networkNode.EarliestFinish = networkNode.EarliestStart + networkNode.Duration;
                }
            }

            // Stops re-propagation when the node was reached before and its finish did not move. A
            // node finishing at 0 is walked again on every visit.
            if (networkNode.IsCalculatedByEarliestStart && oldEarliestFinish == networkNode.EarliestFinish && networkNode.EarliestFinish > 0) return;

            networkNode.IsCalculatedByEarliestStart = true;

            // Successors are visited in ascending order of their current EarliestStart.
            foreach (var edge in networkNode.OutgoingEdges.Where(edge => edge.Target != null).OrderBy(edge => edge.Target.EarliestStart))
            {
                var nextNode = edge.Target;

                if (nextNode != null)
                {
                    var additionalShift = 0;
                    // A finished successor keeps its start and is visited with shift 0.
                    if (!nextNode.IsFinished)
                    {
                        var oldEarliestStart = nextNode.EarliestStart;

                        var newEarliestStart = nextNode.EarliestStart;
                        if (!nextNode.IsFixed && !nextNode.IsFixedEnd)
                        {
                            // Computes the candidate start for each relationship type. For
                            // example, FinishToStart with source finish 12 and delay 2 gives 14,
                            // and AsSoonAsPossible makes the successor finish a delay after the
                            // source finishes. A type not listed here, such as FinishToFinish,
                            // keeps the current start, and fixed and fixed-end successors always
                            // keep it.
                            if (edge.DelayType == NetworkEdgeRelationShipType.StartToStart)
                                newEarliestStart = networkNode.EarliestStart + edge.DelayDuration;
                            if (edge.DelayType == NetworkEdgeRelationShipType.AsSoonAsPossible)
                                newEarliestStart = networkNode.EarliestFinish + edge.DelayDuration - nextNode.Duration;
                            if (edge.DelayType == NetworkEdgeRelationShipType.StartToFinish)
                                newEarliestStart = networkNode.EarliestStart - edge.DelayDuration - nextNode.Duration;
                            if (edge.DelayType == NetworkEdgeRelationShipType.FinishToStart)
                                newEarliestStart = networkNode.EarliestFinish + edge.DelayDuration;
                        }

                        // Caps the candidate so the successor still finishes by its LatestFinish.
                        // For example, duration 5 and LatestFinish 20 cap a candidate of 18 to 15.
                        if (nextNode.LatestFinish.HasValue)
                        {
                            if (newEarliestStart + nextNode.Duration > nextNode.LatestFinish.Value)
                            {
                                newEarliestStart = nextNode.LatestFinish.Value - nextNode.Duration;
                            }
                        }

                        // Starts only ever move later. With old start 10 and candidate 14, the
                        // successor gets 14 and is visited with shift 4.
                        if (newEarliestStart > oldEarliestStart)
                        {
                            nextNode.EarliestStart = newEarliestStart;
                            additionalShift = newEarliestStart - oldEarliestStart;
                        }
                    }

                    // A successor already on the current chain, or one sharing this node's Id,
                    // ends the whole loop. The successors ordered after it are then not visited
                    // from this call.
                    if (nodesOnPath.Contains(nextNode.Idx) || nextNode.Id == networkNode.Id) return;

                    // The current node stays on the chain only while its successors are explored.
                    // It is removed afterwards, so sibling branches can reach shared nodes again.
                    nodesOnPath.Add(networkNode.Idx);

                    // Records a finished node so that a second arrival within this traversal
                    // returns right after zeroing its buffers.
                    if (networkNode.IsFinished)
                        alreadyProcessedFinishedNodes.Add(networkNode.Idx);

                    ProcessDataByEarliestStart(nextNode, additionalShift, nodesOnPath, alreadyProcessedFinishedNodes);

                    nodesOnPath.Remove(networkNode.Idx);
                }
            }
        }

        /// <summary>
        /// Collects paths from each node without predecessors, earliest start date first. Paths is
        /// only appended to, so repeated runs on the same plan add more entries.
        /// </summary>
        private void CalculatePaths()
        {
            var nodesWithoutIncommingEdges = ResultNetworkPlan.Nodes.Where(node => node.IncomingEdges.Count == 0)
                .OrderBy(node => node.EarliestStartAsDate);

            foreach (var networkNode in nodesWithoutIncommingEdges)
            {
                CalculatePaths(networkNode, new List<NetworkEdge>(), new List<NetworkNode>());
            }
        }

        /// <summary>
        /// Depth-first walk that records edgesOnPath as a path when it reaches a node with nothing
        /// left to expand. alreadyCalculatedNodes is one list shared by the whole walk from a start
        /// node, so each node is expanded at most once. For example, with edges A→B, A→C and B→C
        /// and B visited first, only A→B→C is recorded, and A→C is in no path.
        /// </summary>
        private void CalculatePaths(NetworkNode networkNode, List<NetworkEdge> edgesOnPath, List<NetworkNode> alreadyCalculatedNodes)
        {
            // already calculated or last node
            if (networkNode.OutgoingEdges.Count == 0 || networkNode.OutgoingEdges.All(edge => alreadyCalculatedNodes.Any(node => edge.Target.Id == node.Id && (edge.Target.PartIndex == null || edge.Target.PartIndex == node.PartIndex))))
            {
                // Visited targets are matched by Id, and also by PartIndex when the target has
                // one. A start node with no outgoing edges ends with an empty list and adds no
                // path.
                if (edgesOnPath.Count > 0)
                {
                    ResultNetworkPlan.Paths.Add(new NetworkPath(edgesOnPath));
                }

                return;
            }

            var outgoingEdges = networkNode.OutgoingEdges
                .Where(e => e.Target != null)
                .OrderBy(e => e.Target.EarliestStart);

            foreach (var outgoingEdge in outgoingEdges)
            {
                // If an edge between the same two Ids is already on this path, the loop ends for
                // this node. The next check does the same for the edge itself.
                if (edgesOnPath.Any(e => e.Source.Id == outgoingEdge.Source.Id && e.Target.Id == outgoingEdge.Target.Id))
                {
                    return;
                }

                if (edgesOnPath.Contains(outgoingEdge))
                {
                    return;
                }

                // Each branch gets its own copy, so sibling edges never see each other's
                // additions.
                var edgesOnPathCopy = edgesOnPath.ToList();
                edgesOnPathCopy.Add(outgoingEdge);

                // Contains uses the node's equality, not the Id and PartIndex match of the stop
                // condition. The target is marked before recursing, so deeper branches treat it as
                // done.
                if (!alreadyCalculatedNodes.Contains(outgoingEdge.Target))
                {
                    alreadyCalculatedNodes.Add(outgoingEdge.Target);

                    CalculatePaths(outgoingEdge.Target, edgesOnPathCopy, alreadyCalculatedNodes);
                }
            }
        }

        /// <summary>
        /// Seeds each unfinished end node's LatestFinish and walks backwards from it. Max throws on
        /// an empty sequence, so the plan needs at least one node without outgoing edges.
        /// </summary>
        private void CalculateProcessDataByLatestFinish()
        {
            var endingNodes = ResultNetworkPlan.Nodes
                .Where(node => node.OutgoingEdges.Count == 0)
                .ToList();

            // The project end is the largest finish or deadline among the end nodes, with a
            // missing deadline counting as 0. For example, finishes 30 and 40 with a deadline of
            // 45 give 45.
            var maxLatestFinish = Math.Max(endingNodes.Max(node => node.EarliestFinish), endingNodes.Max(node => node.LatestFinish ?? 0));

            foreach (var endNode in endingNodes.OrderByDescending(n => n.EarliestFinish).ThenByDescending(n => n.EarliestStart))
            {
                if (!endNode.IsFinished)
                {
                    // Without a positive deadline, the node takes the project end. Otherwise it
                    // keeps its deadline, but no earlier than its own finish: finish 40, deadline
                    // 35 and project end 50 give 40.
                    if (endNode.LatestFinish == null || endNode.LatestFinish <= 0)
                    {
                        endNode.LatestFinish = maxLatestFinish;
                    }
                    else
                    {
                        endNode.LatestFinish = Math.Min(maxLatestFinish, Math.Max(endNode.EarliestFinish, endNode.LatestFinish ?? 0));
                    }

                    CalculateProcessDataByLatestFinish(endNode, maxLatestFinish, new HashSet<long>(), new HashSet<long>());
                }
            }
        }

        /// <summary>
        /// Depth-first backward pass. It derives this node's LatestStart and TotalBuffer from its
        /// LatestFinish, tightens LatestFinish on each predecessor, then recurses. nodesOnPath
        /// guards the current chain as in the forward pass.
        /// </summary>
        private void CalculateProcessDataByLatestFinish(NetworkNode networkNode, int maxLatestFinish, HashSet<long> nodesOnPath, HashSet<long> alreadyProcessedFinishedNodes)
        {
            var oldLatestStart = networkNode.LatestStart;
            var oldLatestFinish = networkNode.LatestFinish;
            // Forces propagation when a fixed-end node's paired start had no latest finish yet, or
            // when its latest values changed.
            var checkIfLatestFinishIsUpdated = false;

            // A finished node loses its buffer and stops the walk, so its predecessors are not
            // reached through it.
            if (networkNode.IsFinished)
            {
                networkNode.FreeBuffer = 0;
                networkNode.TotalBuffer = 0;
                return;
            }
            else if (!networkNode.IsFixed && !networkNode.IsFixedStart)
            {
                // A fixed-end node with a deadline is a zero-length milestone. It moves its paired
                // fixed-start node (same Id) back by the gap the forward pass kept between them.
                // Fixed and fixed-start nodes skip this whole block and keep their latest dates
                // and buffer.
                if (networkNode.IsFixedEnd && networkNode.LatestFinish != null)
                {
                    networkNode.LatestStart = networkNode.LatestFinish.Value;
                    var startNode = ResultNetworkPlan.Nodes.FirstOrDefault(n => n.Id == networkNode.Id && n.IsFixedStart);

                    if (startNode != null)
                    {
                        if (startNode.LatestFinish == null)
                            checkIfLatestFinishIsUpdated = true;

                        // For example, end finish 30, deadline 40 and start finish 10 give a gap
                        // of 20. The start's LatestFinish then becomes 20 and its TotalBuffer
                        // becomes 10.
                        var timeBetween = networkNode.EarliestFinish - startNode.EarliestFinish;
                        int? newStartLatestFinish = networkNode.LatestFinish != null ? networkNode.LatestFinish.Value - timeBetween : null;

                        // The start's LatestStart takes its previous LatestFinish when it had one,
                        // otherwise the new value.
                        var newStartLatestStart = startNode.LatestFinish != null ? startNode.LatestFinish : newStartLatestFinish;

                        if (!checkIfLatestFinishIsUpdated && !(startNode.LatestFinish == newStartLatestFinish && startNode.LatestStart == newStartLatestStart && newStartLatestStart != null))
                        {
                            checkIfLatestFinishIsUpdated = true;
                        }

                        startNode.LatestFinish = newStartLatestFinish;
                        startNode.LatestStart = newStartLatestStart;

                        if (networkNode.LatestFinish != null)
                            startNode.TotalBuffer = startNode.LatestFinish.Value - startNode.EarliestFinish;
                        else
                            startNode.TotalBuffer = 0;
                    }
                }
                else
                {
                    // Covers ordinary nodes and fixed-end nodes without a deadline: latest start
                    // is LatestFinish minus duration, or null when no LatestFinish is known.
                    if (networkNode.LatestFinish != null)
                        networkNode.LatestStart = networkNode.LatestFinish.Value - networkNode.Duration;
                    else
                        networkNode.LatestStart = null;
                }

                // TotalBuffer is how far the finish may slip, and a missing LatestFinish counts as
                // no buffer.
                if (networkNode.LatestFinish != null)
                    networkNode.TotalBuffer = networkNode.LatestFinish.Value - networkNode.EarliestFinish;
                else
                    networkNode.TotalBuffer = 0;
            }

            // A node without predecessors ends the walk. If any of its outgoing edges is not
            // FinishToStart, its slack is removed: a finish of 8 with LatestFinish 12 becomes 8
            // with buffer 0. A null LatestFinish compares false and is left alone.
            if (networkNode.IncomingEdges.Count == 0)
            {
                if (networkNode.OutgoingEdges.Any(edge => edge.DelayType != NetworkEdgeRelationShipType.FinishToStart))
                {
                    if (networkNode.LatestFinish > networkNode.EarliestFinish)
                    {
                        networkNode.LatestFinish = networkNode.EarliestFinish;
                        if (networkNode.LatestFinish != null) networkNode.LatestStart = networkNode.LatestFinish.Value - networkNode.Duration;
                        if (networkNode.LatestFinish != null) networkNode.TotalBuffer = networkNode.LatestFinish.Value - networkNode.EarliestFinish;
                    }
                }

                return;
            }

            // Skips re-propagation when this node was already walked and neither latest date
            // changed. A first visit, or any null old value, always propagates.
            if (!checkIfLatestFinishIsUpdated && networkNode.IsCalculatedByLatestFinish && oldLatestStart != null && oldLatestFinish != null && oldLatestStart == networkNode.LatestStart && oldLatestFinish == networkNode.LatestFinish)
            {
                return;
            }

            networkNode.IsCalculatedByLatestFinish = true;

            // Predecessors with the latest finish, or the earliest finish when none is set, are
            // visited first, and finished predecessors are skipped.
            foreach (var edge in networkNode.IncomingEdges.Where(edge => edge.Source != null).OrderByDescending(edge => edge.Source.LatestFinish ?? edge.Source.EarliestFinish))
            {
                var prevNode = edge.Source;

                if (prevNode != null)
                {
                    if (prevNode.IsFinished)
                        continue;

                    var oldPrevLatestFinish = prevNode.LatestFinish;
                    var newPrevLatestFinish = prevNode.LatestFinish;

                    // Fixed and fixed-start predecessors keep their LatestFinish. Each type turns
                    // this node's latest dates into a bound on the predecessor's finish; for
                    // example, FinishToStart with LatestStart 20 and delay 3 gives 17. A null
                    // LatestStart yields null and changes nothing, and a type not listed, such as
                    // FinishToFinish, keeps the current value.
                    if (!prevNode.IsFixed && !prevNode.IsFixedStart)
                    {
                        if (edge.DelayType == NetworkEdgeRelationShipType.AsSoonAsPossible)
                            newPrevLatestFinish = (networkNode.LatestFinish ?? 0) - edge.DelayDuration;
                        else if (edge.DelayType == NetworkEdgeRelationShipType.StartToStart)
                            newPrevLatestFinish = networkNode.LatestStart - edge.DelayDuration + prevNode.Duration;
                        else if (edge.DelayType == NetworkEdgeRelationShipType.StartToFinish)
                            newPrevLatestFinish = (networkNode.LatestFinish ?? 0) + edge.DelayDuration + prevNode.Duration;
                        else if (edge.DelayType == NetworkEdgeRelationShipType.FinishToStart)
                            newPrevLatestFinish = networkNode.LatestStart - edge.DelayDuration;

                        if (newPrevLatestFinish != null)
                        {
                            // Only tightening is kept, so the smallest bound over all successors
                            // wins, and the first bound always applies.
                            if (oldPrevLatestFinish == null || newPrevLatestFinish.Value < oldPrevLatestFinish.Value)
                            {
                                prevNode.LatestFinish = newPrevLatestFinish;
                            }
                        }
                    }

                    // As in the forward pass, a cycle back onto the chain or a predecessor with
                    // the same Id ends the loop for this node.
                    if (nodesOnPath.Contains(prevNode.Idx) || prevNode.Id == networkNode.Id) return;

                    nodesOnPath.Add(networkNode.Idx);

                    if (networkNode.IsFinished)
                        alreadyProcessedFinishedNodes.Add(networkNode.Idx);

                    CalculateProcessDataByLatestFinish(prevNode, maxLatestFinish, nodesOnPath, alreadyProcessedFinishedNodes);

                    nodesOnPath.Remove(networkNode.Idx);
                }
            }
        }

        /// <summary>
        /// First recomputes each node's finish as start plus duration, including fixed and finished
        /// nodes, after CalculateFreeBuffer has already used the forward-pass values. Only edges
        /// touching a node with no total buffer are judged, and every other edge keeps whatever
        /// IsCritical it had.
        /// </summary>
        private void CalculateCriticalEdges()
        {
            foreach (NetworkNode networkNode in ResultNetworkPlan.Nodes)
                networkNode.EarliestFinish = networkNode.EarliestStart + networkNode.Duration;

            foreach (NetworkEdge edge in ResultNetworkPlan.Edges)
            {
                if (edge.Target != null && edge.Source != null && (edge.Source.TotalBuffer <= 0 || edge.Target.TotalBuffer <= 0))
                {
                    // Toward a fixed-end node, the gap from the source's finish is offset by the
                    // target's buffers, which can still be negative here. For example, a gap of -3
                    // with free buffer 2 makes the edge critical.
                    if (edge.Target.IsFixedEnd)
                    {
                        edge.IsCritical = edge.Target.EarliestStart - edge.Source.EarliestFinish + edge.Target.FreeBuffer <= 0 || edge.Target.EarliestStart - edge.Source.EarliestFinish + edge.Target.TotalBuffer <= 0;
                    }
                    else
                    {
                        // An edge is critical when the target cannot start earlier than its
                        // relationship allows. FinishToStart with source finish 10 and delay 2 is
                        // critical for a target start of 12 but not 13. FinishToFinish compares
                        // nullable LatestFinish values, so a missing one means not critical. Other
                        // types keep their flag, and continue moves on to the next edge.
                        switch (edge.DelayType)
                        {
                            case NetworkEdgeRelationShipType.FinishToStart:
                                edge.IsCritical = edge.Target.EarliestStart <= edge.Source.EarliestFinish + edge.DelayDuration;
                                continue;
                            case NetworkEdgeRelationShipType.StartToStart:
                                edge.IsCritical = edge.Target.EarliestStart <= edge.Source.EarliestStart + edge.DelayDuration;
                                continue;
                            case NetworkEdgeRelationShipType.FinishToFinish:
                                edge.IsCritical = edge.Target.LatestFinish - edge.DelayDuration <= edge.Source.LatestFinish;
                                continue;
                            case NetworkEdgeRelationShipType.StartToFinish:
                                edge.IsCritical = edge.Source.EarliestStart - edge.DelayDuration <= edge.Target.EarliestFinish;
                                continue;
                            default:
                                continue;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Free buffer is the smallest gap a node can slip before it delays any successor.
        /// Fixed-end nodes are ordered first so their FreeBuffer is set before predecessors add it
        /// below, and the stable OrderBy keeps the other nodes in plan order.
        /// </summary>
        private void CalculateFreeBuffer()
        {
            var sortedNodes = ResultNetworkPlan.Nodes.OrderBy(n => n.IsFixedEnd ? -1 : 1);

            foreach (var networkNode in sortedNodes)
            {
                if (networkNode.IsFinished)
                {
                    networkNode.FreeBuffer = 0;
                    continue;
                }

                // Starts at int.MaxValue for the minimum below. A node whose outgoing edges all
                // lack a target keeps that value.
                var freeBuffer = int.MaxValue;
                foreach (var edge in networkNode.OutgoingEdges)
                {
                    var nextNode = edge.Target;
                    if (nextNode != null)
                    {
                        // Default gap, used for FinishToStart and any type not replaced below. For
                        // example, successor start 20, this finish 15 and delay 2 give 3.
                        var zeitabstand = nextNode.EarliestStart - networkNode.EarliestFinish - edge.DelayDuration;
                        if (edge.DelayType == NetworkEdgeRelationShipType.StartToStart)
                            zeitabstand = nextNode.EarliestStart - networkNode.EarliestStart - edge.DelayDuration;
                        if (edge.DelayType == NetworkEdgeRelationShipType.AsSoonAsPossible)
                            zeitabstand = (nextNode.LatestFinish ?? 0) - (networkNode.LatestFinish ?? 0) - edge.DelayDuration;
                        if (edge.DelayType == NetworkEdgeRelationShipType.StartToFinish)
                            zeitabstand = networkNode.EarliestStart - nextNode.EarliestFinish - edge.DelayDuration;

                        // A fixed-end successor's own free buffer extends the gap, which relies on
                        // fixed-end nodes being computed first.
                        if (edge.Target.IsFixedEnd)
                            zeitabstand += edge.Target.FreeBuffer;

                        freeBuffer = Math.Min(freeBuffer, zeitabstand);
                    }
                }

                // End nodes get no free buffer.
                if (networkNode.OutgoingEdges.Count == 0) freeBuffer = 0;

                // Negative gaps are clamped for ordinary nodes only. Fixed-start and fixed-end
                // nodes keep theirs until RemoveNegativeFreeBuffers, so CalculateCriticalEdges and
                // predecessors of fixed-end nodes see the negative value.
                if (!networkNode.IsFixedStart && !networkNode.IsFixedEnd && freeBuffer < 0) freeBuffer = 0;

                networkNode.FreeBuffer = freeBuffer;
            }
        }

        /// <summary>
        /// Final clamp of the negative free buffers that CalculateFreeBuffer let through for
        /// fixed-start and fixed-end nodes.
        /// </summary>
        private void RemoveNegativeFreeBuffers()
        {
            foreach (var node in ResultNetworkPlan.Nodes.Where(n => n.FreeBuffer < 0))
            {
                node.FreeBuffer = 0;
            }
        }
    }
}
