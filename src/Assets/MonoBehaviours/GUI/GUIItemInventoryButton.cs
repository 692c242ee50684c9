/*
 * Shows a badge counting the main player's inventory entries whose model contains an item, on a
 * button that also gets its scene-based visibility from GUISceneActivation. After each battle map
 * scene load it subscribes to the main player's inventory change event, and it recounts on every
 * change.
 */
using UnityEngine;

using TMPro;

public class GUIItemInventoryButton : GUISceneActivation
{
    private GameObject _chestAmountContainer;
    private TextMeshProUGUI _chestAmount;

    protected override void Awake()
    {
        base.Awake();
        _chestAmountContainer = transform.Find("NotificationBadge").gameObject;
        _chestAmount = transform.Find("NotificationText").GetComponent<TextMeshProUGUI>();
        // Only registers here because the player's inventory is read after the battle map scene
        // has loaded, not in Awake.
        Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded += onFinishLoad;
    }

    void onFinishLoad()
    {
        Singleton<DataPersistent>.Instance.getMainPlayer().getItemInventory().OnItemChange += onItemChange;
        checkChestAmount();
    }

    void onItemChange(int index, Item item)
    {
        checkChestAmount();
    }

    void checkChestAmount()
    {
        // A destroyed badge compares equal to null in Unity, so the handler then unsubscribes
        // itself and does nothing else.
        if (_chestAmountContainer == null)
        {
            Singleton<DataPersistent>.Instance.getMainPlayer().getItemInventory().OnItemChange -= onItemChange;
            return;
        }
        ItemInventory playerinventory = Singleton<DataPersistent>.Instance.getMainPlayer().getItemInventory();
        bool hasItems = false;
        Item inv;
        int amountChests = 0;
        // The loop ends at the first entry that neither contains an item nor passes isItem, so
        // only chest entries before it are counted.
        for (int i = 0; i < playerinventory.getAllItems().Count && !hasItems; i++)
        {
            inv = playerinventory.getAllItems()[i];
            if (inv._model.ContainsItem)
            {
                amountChests++;
            }
            else if(!inv.isItem()){
                hasItems = true;
            }
        }

        // For example, three chest entries make the badge visible with the text "3"; zero hides it
        // and clears the text.
        if (amountChests > 0)
        {
            _chestAmountContainer.SetActive(true);
            _chestAmount.text = amountChests.ToString();
        }
        else
        {
            _chestAmountContainer.SetActive(false);
            _chestAmount.text = string.Empty;
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Singleton<DataPersistent>.Instance.getMainPlayer().getItemInventory().OnItemChange -= onItemChange;
        Singleton<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= onFinishLoad;
    }
}
