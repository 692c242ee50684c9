/*
 * Keeps one dictionary from integer ID to BaseGameEntity so other code can look entities up by ID.
 * Registration keys each entity by its getID value. replaceEntityID re-keys an existing entry,
 * removal and clear drop entries, and printIds writes the contents to the log in batches.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

public class EntityManager : Singleton<EntityManager>
{
    private Dictionary<int, BaseGameEntity> entityMap = new Dictionary<int, BaseGameEntity>();

    public void registerEntity(BaseGameEntity newEntity)
    {
        int id = newEntity.getID();

        if (id == 90800001)
        {
            Debug.Log("ADDINNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNN");
        }

        // When an entity with the same ID is already present, the new one is not stored and the
        // first registered entity stays.
        if (entityMap.ContainsKey(id))
        {
            Debug.LogWarning("EntityManager::registerEntity. Id: " + id + " already registered. Entity to be added: " + newEntity);
        }
        else
        {
            entityMap.Add(newEntity.getID(), newEntity);
        }
    }

    public BaseGameEntity getEntityFromID(int id)
    {
        BaseGameEntity entity = null;
        entityMap.TryGetValue(id, out entity);
        return entity;
    }

    /// <summary>
    /// Returns the entity stored under oldId, or null with the map unchanged when oldId is absent.
    /// The entity's own getID value is left as it is. Dictionary.Add throws if newId is already a
    /// key.
    /// </summary>
    public BaseGameEntity replaceEntityID(int oldId, int newId)
    {
        BaseGameEntity entity = null;

        if (entityMap.TryGetValue(oldId, out entity))
        {
            entityMap.Remove(oldId);
            entityMap.Add(newId, entity);
        }

        return entity;
    }

    public void removeEntity(BaseGameEntity entity)
    {
        int id = entity.getID();
        if (entityMap.ContainsKey(id))
        {
            entityMap.Remove(id);
        }
    }

    public void clear()
    {
        entityMap.Clear();
    }

    public void onGameClose()
    {
    }

    public void printIds()
    {
        StringBuilder builder = new StringBuilder();
        int count = 100;
        foreach (int id in entityMap.Keys)
        {
            BaseGameEntity entity = entityMap[id];

            builder.AppendLine(id + " " + entity);

            if ((count--) < 0)
            {
                Debug.Log(builder.ToString());
                builder.Length = 0;
                count = 100;
            }
        }
        Debug.Log(builder.ToString());

    }
}
