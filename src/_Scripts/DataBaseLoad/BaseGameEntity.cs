/*
 * Base MonoBehaviour for entities with an ID (-1 until set) and a 2D position mirrored to the
 * transform; handleMessage returns false unless a subclass overrides it.
 */
using UnityEngine;

public class BaseGameEntity : MonoBehaviour
{
    private int _id = -1;
    public Vector2 position;
    protected Transform myTransform;

    protected virtual void awake()
    {
        myTransform = transform;
    }

    public virtual bool init(int id)
    {
        _id = id;
        // init and setPos fetch the transform themselves when awake has not filled it.
        if (myTransform == null)
        {
            myTransform = transform;
        }
        return true;
    }

    public int getID()
    {
        return _id;
    }

    public void setID(int id)
    {
        _id = id;
    }

    public bool isMyID(int id)
    {
        return _id == id;
    }

    public virtual void setPos(Vector2 pos)
    {
        if (myTransform == null)
        {
            myTransform = transform;
        }
        position = pos;
        // Keeps the transform's z, so only x and y move.
        myTransform.position = new Vector3(pos.x, pos.y, myTransform.position.z);
    }

    public Vector2 getPos()
    {
        return position;
    }

    public virtual bool handleMessage(Telegram msg)
    {
        return false;
    }
}
