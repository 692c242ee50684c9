/*
 * Holds big map pre- and post-processing hooks whose bodies are empty.
 */
using UnityEngine;

public class QuestProcessor {
	public QuestProcessor () {}

    public void preProcess(BigMap bigMap, Quest quest)
    {

    }

    public void postProcess(BigMap bigMap, Quest quest)
    {
    }
}
