/*
 * Chapter rows are named "CH" plus a zero-padded three-digit number, such as CH007. getChapter
 * builds that name from a number, getChapterNum parses it back, and next looks up the following
 * chapter.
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
        int chapterNum = getChapterNum();
        return FindByName("CH" + (chapterNum + 1).ToString("000"));
    }

    public int getChapterNum() {
        return int.Parse(Name.Substring(2));
    }

    public static QuestChapterModel getChapter(int num)
    {
        string str = "CH" + num.ToString("000");
        return FindByName(str);
    }
}
