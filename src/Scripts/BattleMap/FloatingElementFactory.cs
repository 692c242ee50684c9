/*
 * Sets up three pools on construction, for standard text, critical-damage numbers and images,
 * under one container. createDamFloatNumber picks the pool by element type and initialises the
 * element. TEXT and any other unlisted type use the standard pool.
 */
using UnityEngine;

public class FloatingElementFactory
{
    public FloatingElementFactory(Transform container)
    {
        PoolSystem.initFloatingElementPrefabPool(Resources.Load<GameObject>(ResourcePaths.standardFloatingElementRefPath), container);
        PoolSystem.initCriticalDamageFloatingNumberPrefabPool(Resources.Load<GameObject>(ResourcePaths.criticalDamageFloatingNumberRefPath), container);
        PoolSystem.initImageFloatingElementPrefabPool(Resources.Load<GameObject>(ResourcePaths.imageFloatingElementRefPath), container);
    }

    public FloatingElement createDamFloatNumber(FloatingElementInfo info)
    {
        GameObject go;
        switch (info.type)
        {
            case FloatingElementType.CRITICAL_TEXT:
                go = PoolSystem.criticalDamageFloatingNumberPrefabPool.newObject();
                break;

            case FloatingElementType.IMAGE:
                go = PoolSystem.imageFloatingElementPrefabPool.newObject();
                break;

            default:
                go = PoolSystem.floatingElementPrefabPool.newObject();
                break;
        }

        // Initialised on each create, because the pooled object may carry state from earlier use.
        FloatingElement element = go.GetComponent<FloatingElement>();
        element.init(info);
        return element;
    }
}
