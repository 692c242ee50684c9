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

        Transform window = hudObject(questGuyScene.transform, "ChapterInfo").transform;
        hudText(window, "TitleText");
        hudButton(window, "NextChapterButton", null);
        hudObject(window, "BottomLeft").transform.localPosition = new Vector3(-450f, -250f, 0f);
        hudObject(window, "TopRight").transform.localPosition = new Vector3(450f, 250f, 0f);

        GameObject scroll = hudObject(window, "BackgroundWin/Scroll");
        scroll.AddComponent<CanvasGroup>();
        for (int i = 0; i < 3; i++)
            hudObject(scroll.transform, "Positions/Pos0" + (i + 1)).transform.localPosition = new Vector3((i - 1) * 320f, 0f, 0f);
        hudObject(scroll.transform, "Buttons");
        UIButton accept = hudButton(scroll.transform, "AcceptButton", null);
        hudText(scroll.transform, "AlreadySelectedText");

        GUIChapterInfo chapterInfo = window.gameObject.AddComponent<GUIChapterInfo>();
        chapterInfo.btnRef = Resources.Load<GameObject>("gui/quest/QuestButton");
        accept.onClick.AddListener(chapterInfo.acceptQuest);
        hudButton(window, "BackgroundWin/CloseButton", () => Singleton<SceneManager>.Instance.loadBigMapScene());
    }
}
