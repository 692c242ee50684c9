/*
 * Drives the labels and ReadyButton of a moving item on the big map from its MovableItem events.
 * init caches the time text, subscribes to selection, time and arrival events, and colours the
 * name and ring with the main-player or other-player colours chosen by the caller; it must run
 * before any of those events fire. The move time shows only while selected, and the ReadyButton
 * only for the main player's unselected item at its destination.
 */
using UnityEngine;
using TMPro;

public class MovableItemGUI : MonoBehaviour {
    private TextMeshProUGUI _time;
    private MovableItem _item;

    public void init(bool isMainPlayerBaseNode) {
        _time = transform.Find("MoveTimeText").GetComponent<TextMeshProUGUI>();
        _time.enabled = false;
        _item = GetComponent<MovableItem>();
        _item.OnMovableItemSelectedChanged += onMovableItemSelectedHandler;
        _item.OnTimeChanged += OnTimeChanged;
        _item.OnBigMapMoveArrivedAtDest += arrivedAtDestNode;

        Color colorTitle = isMainPlayerBaseNode ? BigMapNodeLevelColorModel.FindByName(TID.TID_MAIN_PLAYER_TITLE_COLOR.ToString()).getColor() : BigMapNodeLevelColorModel.FindByName(TID.TID_OTHER_PLAYER_TITLE_COLOR.ToString()).getColor();
        Color colorRing = isMainPlayerBaseNode ? BigMapNodeLevelColorModel.FindByName(TID.TID_MAIN_PLAYER_RING_COLOR.ToString()).getColor() : BigMapNodeLevelColorModel.FindByName(TID.TID_OTHER_PLAYER_RING_COLOR.ToString()).getColor();

        changeName(_item.getMoveInfo().name, colorTitle);
        changeRing(colorRing);
        // The button starts hidden for other players' items and for items still moving.
        if (!_item.getMoveInfo().isMainPlayer() || _item.getMoveInfo().isMoving())
            transform.Find("ReadyButton").gameObject.SetActive(false);
    }

    private void changeName(string newName, Color color) {

        transform.Search("NameText").GetComponent<TextMeshProUGUI>().text = newName;
        transform.Search("NameText").GetComponent<TextMeshProUGUI>().color = color;
    }

    private void changeRing(Color color) {
        transform.Search("Circle").GetComponent<SpriteRenderer>().color = color;
    }

    private void OnTimeChanged(string newTime) {
        _time.text = newTime;
    }

    /// <summary>
    /// Selection hides the button and shows the time; on deselect the button returns only if the
    /// item waits at its destination, belongs to the main player, and no scene is loading.
    /// </summary>
    private void onMovableItemSelectedHandler(bool selected) {
        _time.enabled = selected;
        GameObject btnGo = transform.Find("ReadyButton").gameObject;
        if (selected) {
            btnGo.SetActive(false);
            return;
        } else {
            bool viewBtn = false;
            if (!_item.waitAtDestNode()) {
                viewBtn = false;
            } else {
                bool isMain = _item.getMoveInfo().playerID == DataPersistent.Instance.getMainPlayer().getPlayerInfo().getPlayerID();
                viewBtn = isMain && !Singleton<SceneManager>.Instance.isLoadingScene();
            }
            btnGo.SetActive(viewBtn);
        }
    }

    /// <summary>
    /// An item that arrives while selected keeps the button hidden until it is deselected.
    /// </summary>
    private void arrivedAtDestNode() {
        if (!_item.isSelected()) {
            bool isMain = _item.getMoveInfo().isMainPlayer();
            transform.Find("ReadyButton").gameObject.SetActive(isMain);
        }
    }

    /// <summary>
    /// Detaches the selection handler from the MovableItem on this same GameObject.
    /// </summary>
    void OnDestroy() {
        MovableItem node = GetComponent<MovableItem>();
        node.OnMovableItemSelectedChanged -= onMovableItemSelectedHandler;
    }
}
