/*
 * Chapter rows are named "CH" plus a number zero-padded to three digits, and chapters are reached
 * by building that name.
 */
using UnityEngine;

public class QuestChapterModel : BaseModel<QuestChapterModel> 
{
    public string Name;
    public TID TID;
    public string TitleTID;
    public string QuestGuy;

    public QuestChapterModel() {}

    public QuestChapterModel next()
    {
        // For "CH004" the number is 4, so the next name looked up is "CH005".
        int chapterNum = getChapterNum();
        return FindByName("CH" + (chapterNum + 1).ToString("000"));
    }

    public int getChapterNum() {
        // Parses everything after the first two characters, so a Name not in that form makes
        // int.Parse throw.
        int num = int.Parse(Name.Substring(2));
        return num;
    }

    public static QuestChapterModel getChapter(int num)
    {
        string str = "CH" + num.ToString("000");
        return FindByName(str);
    }
}
