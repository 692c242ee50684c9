/*
 * Reuses instances of one prefab instead of creating and destroying them each time. Stored
 * instances sit inactive under the optional container; newObject reactivates a stored instance or
 * instantiates a new one, and free either stores an instance or destroys it once maxSize are held.
 */
using UnityEngine;
using System.Collections.Generic;

public class PrefabPool {
	private Stack<GameObject> freeObjects;
	private GameObject prefabRef;
	private int maxSize;
	private Transform poolContainer;

	public PrefabPool(GameObject prefabRef, int maxSize, int numStartObjects = 0, Transform container = null) {
		this.prefabRef = prefabRef;
		this.maxSize = maxSize < 0 ? 10 : maxSize;
		this.freeObjects = new Stack<GameObject>(this.maxSize);
		this.poolContainer = container;

		if (numStartObjects > 0) {
			this.add(numStartObjects > this.maxSize ? this.maxSize : numStartObjects);
		}
	}

	/// <summary>
	/// Instantiates the given number of inactive instances without checking maxSize.
	/// </summary>
	public void add(int numStartObjects) {
		while (numStartObjects-- > 0) {
			GameObject go = GameObject.Instantiate(this.prefabRef);
			go.transform.SetParent(this.poolContainer);
			go.SetActive(false);
			
			this.freeObjects.Push(go);
		}
	}

	public GameObject newObject() {
		GameObject g;
		if (this.freeObjects.Count == 0) {
			// A new instance keeps the prefab's own active state, because only reused instances
			// get SetActive(true).
			g = GameObject.Instantiate(this.prefabRef);
			g.transform.SetParent(this.poolContainer);
		}
		else {
			g = this.freeObjects.Pop();
			g.SetActive(true);
		}
		return g;
	}

	public bool hasAvaliableObjects() {
		return this.freeObjects.Count > 0;
	}

	public bool isFull() {
		return this.freeObjects.Count == this.maxSize;
	}

	public GameObject getRefPrefab() {
		return this.prefabRef;
	}

	public void free(GameObject ob) {
		if (this.freeObjects.Count < this.maxSize) {
			this.freeObjects.Push(ob);
			ob.transform.SetParent(this.poolContainer);
			ob.SetActive(false);
		}
		else {
			GameObject.Destroy(ob);
		}
	}

	/// <summary>
	/// Only drops the stack's references; the stored GameObjects are not destroyed and stay in the
	/// scene, inactive.
	/// </summary>
	public void clear() {
		this.freeObjects.Clear();
	}
}
