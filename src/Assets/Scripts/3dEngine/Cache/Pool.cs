/*
 * Keeps a bounded stack of reusable objects made by a factory: newObject pops a stored object or
 * asks the factory for a new one, and free stores an object only while fewer than maxSize are
 * held.
 */
using System.Collections.Generic;
using System;

public class Pool<T> where T : class {
	public interface PoolObjectFactory<U> {
		U createObject();
	}

	private Stack<T> freeObjects;
	private PoolObjectFactory<T> factory;
	private int maxSize;

	public Pool(PoolObjectFactory<T> factory, int maxSize, int numStartObjects = 0) {
		this.factory = factory;
		// A negative maxSize falls back to 10; zero is kept, so such a pool never stores freed
		// objects.
		this.maxSize = maxSize < 0 ? 10 : maxSize;
		this.freeObjects = new Stack<T>(this.maxSize);
		this.init(numStartObjects > this.maxSize ? this.maxSize : numStartObjects);
	}

	private void init(int numStartObjects) {
		for (int i = 0; i < numStartObjects; i++) {
			this.freeObjects.Push(this.factory.createObject());
		}
	}

	public T newObject() {
		T obj = null;
		if (this.freeObjects.Count == 0) {
			obj = this.factory.createObject();
		}
		else {
			obj = this.freeObjects.Pop();
		}
		return obj;
	}

	public void free(T ob) {
		if (this.freeObjects.Count < this.maxSize) {
			this.freeObjects.Push(ob);
		}
	}
}
