/*
 * Subclasses TMemoryStream, passing both the empty and the string-data constructors to the base.
 */
namespace GarnoVik.Replay {

    public class GarnovikTMemoryStream : TMemoryStream {

        public GarnovikTMemoryStream() {

        }

        public GarnovikTMemoryStream(string data)
            : base(data) {

        }
    }
}
