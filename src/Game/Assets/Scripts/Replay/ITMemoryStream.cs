namespace GarnoVik.Replay {

    /// <summary>
    /// A part of the battle that writes its state to a stream and checks it against a recorded one.
    /// </summary>
    public interface ITMemoryStream {
    }
}
