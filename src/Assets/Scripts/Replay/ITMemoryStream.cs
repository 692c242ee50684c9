/*
 * An interface with no members; implementing it adds no methods.
 */
namespace GarnoVik.Replay {

    public interface ITMemoryStream {
    }
}
