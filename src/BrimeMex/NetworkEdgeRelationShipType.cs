/*
 * Enumerates edge relationship kinds pairing the start or finish of two nodes, plus
 * AsSoonAsPossible, with fixed integer values.
 */
namespace Ixtevo.Objectif.Components.DocumentComposerComponent.BrimeMex
{
    public enum NetworkEdgeRelationShipType
    {
        FinishToFinish = 0,
        FinishToStart = 1,
        StartToFinish = 2,
        StartToStart = 3,
        AsSoonAsPossible = 4
    }
}
