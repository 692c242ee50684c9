// The host's builder of QuestGuyScene, loaded over the big map when the player's scout meets the quest guy: the quest guy
// (QuestGuy on the scene's root, which the quest window finds by name) and his window (GUIChapterInfo) with a card per
// offered quest, made from the card prefab, the accept button and a close button back to the big map.
using UnityEngine;

public static partial class GameHost
{
    static void buildQuestGuyScene()
    {
        GameObject questGuyScene = new GameObject("QuestGuyScene");
        questGuyScene.AddComponent<QuestGuy>();

        Transform window = child(questGuyScene.transform, "ChapterInfo").transform;
        childText(window, "TitleText");
        childButton(window, "NextChapterButton", null);
        child(window, "BottomLeft").transform.localPosition = new Vector3(-450f, -250f, 0f);
        child(window, "TopRight").transform.localPosition = new Vector3(450f, 250f, 0f);

        GameObject scroll = child(window, "BackgroundWin/Scroll");
        scroll.AddComponent<CanvasGroup>();
        for (int i = 0; i < 3; i++)
            child(scroll.transform, "Positions/Pos0" + (i + 1)).transform.localPosition = new Vector3((i - 1) * 320f, 0f, 0f);
        child(scroll.transform, "Buttons");
        UIButton accept = childButton(scroll.transform, "AcceptButton", null);
        childText(scroll.transform, "AlreadySelectedText");

        GUIChapterInfo chapterInfo = window.gameObject.AddComponent<GUIChapterInfo>();
        chapterInfo.btnRef = Resources.Load<GameObject>("gui/quest/QuestButton");
        accept.onClick.AddListener(chapterInfo.acceptQuest);
        childButton(window, "BackgroundWin/CloseButton", () => Singleton<SceneManager>.Instance.loadBigMapScene());
    }
}
