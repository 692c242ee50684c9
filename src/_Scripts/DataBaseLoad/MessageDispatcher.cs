/*
 * Delivers Telegrams to entities looked up by ID, either at once or later from one of two C5
 * interval heaps, one per clock. Each Update drains due telegrams from the battle heap and then
 * the server heap, calling handleMessage on receivers that still exist. Battle telegrams handled
 * during an attack or replay are also appended to sb.
 */
using System.Text;
using UnityEngine;
using C5;

// the delay counts in battle time (deterministic for replays), or in server time when battleTime is false
public class MessageDispatcher : Singleton<MessageDispatcher>
{
    // the battle telegrams delivered in an attack or a replay, one a line
    public StringBuilder sb = new StringBuilder();

    private IntervalHeap<Telegram> _battleQueue = new IntervalHeap<Telegram>();
    private IntervalHeap<Telegram> _serverQueue = new IntervalHeap<Telegram>();

    // null when delivered right away or there is no such receiver
    public IPriorityQueueHandle<Telegram> DispatchMsg(double delay, int sender, int receiver, MessageType msg, object extraInfo = null, bool battleTime = true)
    {
        BaseGameEntity receiverEntity = Singleton<EntityManager>.Instance.getEntityFromID(receiver);
        if (receiverEntity == null)
        {
            // An unknown receiver means nothing is sent or queued.
            Debug.LogWarning("MessageDispatcher::DispatchMsg. No receiver with ID: " + receiver + " for " + msg);
            return null;
        }

        double now = nowSec(battleTime);
        // A delay of zero or less delivers synchronously, inside this call.
        if (delay <= 0)
        {
            discharge(receiverEntity, new Telegram(now, sender, receiver, msg, extraInfo), battleTime);
            return null;
        }

        IPriorityQueueHandle<Telegram> handle = null;
        // Battle now 10 and delay 2.5 queue it for 12.5; it is delivered on the first Update whose
        // battle time reaches 12.5.
        getQueue(battleTime).Add(ref handle, new Telegram(now + delay, sender, receiver, msg, extraInfo));
        return handle;
    }

    public void DeleteMsg(IPriorityQueueHandle<Telegram> handle)
    {
        Telegram telegram;
        // The handle is tried on the server heap first and otherwise treated as a battle-heap
        // handle.
        if (_serverQueue.Find(handle, out telegram))
        {
            _serverQueue.Delete(handle);
            return;
        }
        _battleQueue.Delete(handle);
    }

    private void Update()
    {
        dispatchDelayedMessages(true);
        dispatchDelayedMessages(false);
    }

    private void dispatchDelayedMessages(bool battleTime)
    {
        IntervalHeap<Telegram> queue = getQueue(battleTime);
        double now = nowSec(battleTime);
        // FindMin follows Telegram's ordering; every due telegram leaves in one pass.
        while (!queue.IsEmpty && queue.FindMin().dispatchTime <= now)
        {
            Telegram telegram = queue.DeleteMin();
            BaseGameEntity receiverEntity = Singleton<EntityManager>.Instance.getEntityFromID(telegram.receiver);
            // A receiver removed since dispatch drops the telegram silently.
            if (receiverEntity != null)
            {
                discharge(receiverEntity, telegram, battleTime);
            }
        }
    }

    private void discharge(BaseGameEntity receiver, Telegram telegram, bool battleTime)
    {
        if (battleTime && Singleton<SceneManager>.Instance.isAttackOrReplay())
        {
            sb.AppendLine(telegram.ToString());
        }

        receiver.handleMessage(telegram);
    }

    private IntervalHeap<Telegram> getQueue(bool battleTime)
    {
        return battleTime ? _battleQueue : _serverQueue;
    }

    private double nowSec(bool battleTime)
    {
        GlobalTimePlanner timePlanner = SingletonEntity<GlobalTimePlanner>.Instance;
        return battleTime ? timePlanner.battleNowSec() : timePlanner.nowSec();
    }
}
