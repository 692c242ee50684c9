// Stand-in for UnitySocketIO's SocketIO.SocketIOEvent: an event's name and its JSON data (null when it carries none).
namespace SocketIO
{
    public class SocketIOEvent
    {
        public string name;
        public JSONObject data;

        public SocketIOEvent(string name, JSONObject data)
        {
            this.name = name;
            this.data = data;
        }

        public override string ToString()
        {
            return "SocketIOEvent: " + name + " " + (data == null ? "null" : data.ToString());
        }
    }
}
