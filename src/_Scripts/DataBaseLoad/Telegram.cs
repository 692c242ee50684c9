/*
 * A message from one numbered sender to one receiver, with a message type, an optional payload and
 * the time it is due for dispatch.
 */
using System;

public class Telegram : IComparable<Telegram>
{
    public int sender;
    public int receiver;
    public MessageType msg;
    public double dispatchTime;
    public object extraInfo;

    public Telegram(double dispatchTime, int sender, int receiver, MessageType msg, object extraInfo)
    {
        this.dispatchTime = dispatchTime;
        this.sender = sender;
        this.receiver = receiver;
        this.msg = msg;
        this.extraInfo = extraInfo;
    }

    public int CompareTo(Telegram other)
    {
        // Orders telegrams by dispatch time alone, so two telegrams due at the same time compare
        // as equal whatever they carry.
        return dispatchTime.CompareTo(other.dispatchTime);
    }

    public override string ToString()
    {
        return "time: " + dispatchTime + " sender: " + sender + " receiver: " + receiver + " msg: " + msg;
    }
}
