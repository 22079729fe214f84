/*
 * Holds two double coordinates, Pinx and Piny, both freely settable.
 */
namespace Ixtevo.Objectif.Components.DocumentComposerComponent.BrimeMex {
    public class NetworkNodePoint {
        public double Pinx { get; set; }
        public double Piny { get; set; }
    }
}
