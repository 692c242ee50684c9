/*
 * Base for GUI objects that switch themselves on or off after each battle map, map or quest guy
 * scene load, using a per-object list of scenes. Subclasses that override Awake or OnDestroy must
 * call the base versions to keep these subscriptions.
 */
using UnityEngine;

using System.Collections.Generic;

public class GUISceneActivation : MonoBehaviour
{
    /// <summary>
    /// Open modes in which the object is shown; in Scout mode with the quest guy, inQuest decides
    /// instead.
    /// </summary>
    public List<EScene> _whereActive;
    public bool inQuest;

    protected virtual void Awake()
    {
        Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded += sceneLoaded;
        Singleton<SceneManager>.Instance.OnMapSceneWasLoaded += sceneLoaded;
        Singleton<SceneManager>.Instance.OnQuestGuySceneWasLoaded += sceneLoaded;
    }

    protected virtual void sceneLoaded()
    {
        // During the tutorial the active state is left unchanged.
        if (Singleton<GameInfo>.Instance.playingTutorial)
           return ;

        gameObject.SetActive(showInCurrentScene());
    }

    protected bool showInCurrentScene()
    {
        bool result =false;
        
        EScene sceneOpen= Singleton<SceneManager>.Instance.getCurScene().getOpenMode();
        // Scout mode with the quest guy uses only inQuest and ignores the list. Every other mode,
        // including Scout without the quest guy, checks the list.
        if (sceneOpen == EScene.Scout)
        {
            if (Singleton<SceneManager>.Instance.isQuestGuy())
            { 
                result = inQuest;
            }
            else
            {
                result = _whereActive.Contains(sceneOpen);
            }
            
        }else
            result= _whereActive.Contains(sceneOpen);

        
        return result;
       
    }

    protected virtual void OnDestroy()
    {
        // Guards against the SceneManager being gone during teardown.
        if (Singleton<SceneManager>.Instance != null)
        {
            Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= sceneLoaded;
            Singleton<SceneManager>.Instance.OnMapSceneWasLoaded -= sceneLoaded;
            Singleton<SceneManager>.Instance.OnQuestGuySceneWasLoaded -= sceneLoaded;
        }
    }
}
