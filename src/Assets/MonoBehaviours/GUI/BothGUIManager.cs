/*
 * Shows short-lived coloured text messages taken from a pool, and passes confirmation requests to
 * one shared dialog. showMessage takes a pooled object and records its expiry time. Update returns
 * each expired message to the pool, and clearAllMsgs returns all of them at once.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;

public class BothGUIManager : Singleton<BothGUIManager>
{
    private const float MESSAGE_TIME_SEC = 2f;

    public GameObject _prefabMessage;
    public Transform _messagesContainer;
    public GUIConfirmationDialog _confirmationDialog;

    /// <summary>
    /// Parallel lists: index i in both refers to the same message, so entries are always added and
    /// removed as a pair.
    /// </summary>
    private List<GameObject> _messages = new List<GameObject>();
    private List<float> _messagesHideTime = new List<float>();

    void Awake()
    {
        PoolSystem.initGUIMessagesPrefabPool(_prefabMessage, transform.Find("PoolsContainer"));
    }

    void Update()
    {
        // Walks backwards so that RemoveAt does not shift entries that have not been checked yet.
        for (int i = _messages.Count - 1; i >= 0; i--)
        {
            if (Time.time >= _messagesHideTime[i])
            {
                freeMessage(i);
            }
        }
    }

    public void showMessage(string message, Color color)
    {
        GameObject messageObj = PoolSystem.guiMessagesPrefabPool.newObject();
        messageObj.transform.SetParent(_messagesContainer, false);
        TextMeshProUGUI text = messageObj.GetComponentInChildren<TextMeshProUGUI>();
        text.text = message;
        text.color = color;

        _messages.Add(messageObj);
        // A message shown at Time.time 10.0 is freed on the first Update at or after 12.0.
        _messagesHideTime.Add(Time.time + MESSAGE_TIME_SEC);
    }

    public void clearAllMsgs()
    {
        for (int i = _messages.Count - 1; i >= 0; i--)
        {
            freeMessage(i);
        }
    }

    public GUIConfirmationDialog getConfirmationDialog()
    {
        return _confirmationDialog;
    }

    public void showConfirmationDialog(GUIConfirmationDialogInfo info)
    {
        _confirmationDialog.show(info);
    }

    private void freeMessage(int index)
    {
        PoolSystem.guiMessagesPrefabPool.free(_messages[index]);
        _messages.RemoveAt(index);
        _messagesHideTime.RemoveAt(index);
    }
}
