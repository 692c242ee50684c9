/*
 * Names the steps of the startup loading. A task passes its value to the base Task constructor, as
 * DownloadPlayerGSTask and GetServerStatusTask do.
 */
using UnityEngine;

namespace GarnoVik.Loading
{
    public enum TaskState
    {
        LoadPreDebug,
        LoadLanguageCSVAssets,
        GetServerStatus,
        LoadLoadScene,
        SignUp,
        Login,
        DownloadPlayerGS,
        LoadCSVAssets,
        LoadAssets,
        LoadScenes,
        LoadPlayerGS,
        SetupSocket,
        DownloadMoves,
        UpdateNodeProps,
        CheckTutorial,
        UnLoadLoadScene,
        LoadPostDebug
    }
}
