using UnityEngine;

public static class OthersPaths
{

    //This is for the editor preferably
    //... When using WWW to download this path, the "Assets" need to be removed
    public const string RecentLevelFolderPathWithAssets = "Assets/_maps/recently_saved/";
    public const string RecentLevelFolderPathWidhoutAssets = "/recently_saved/";
}
