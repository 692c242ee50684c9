namespace GarnoVik.Replay {

    public interface ITMemoryStream {

        void SaveState(GarnovikTMemoryStream memStream);

        void RestoreState(GarnovikTMemoryStream memStream);

        void AssertState(GarnovikTMemoryStream memStream);
    }
}
