// Stand-in for the Unity engine's scene loading: the host fills the build list.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement;

public static class SceneManager
{
    // Each scene's name and the code that builds it.
    public static List<(string name, Action build)> scenes = new();
    private static (int buildIndex, string name) active;
    private static int pending = -1;

    public static void LoadScene(int sceneBuildIndex) => pending = sceneBuildIndex;
    public static void LoadScene(string sceneName) => pending = scenes.FindIndex(s => s.name == sceneName);
    public static (int buildIndex, string name) GetActiveScene() => active;

    // Done at the end of the frame that asked for it: all but the kept objects go.
    public static void LoadPending()
    {
        if (pending < 0)
            return;
        Object.all.RemoveAll(o => !o.kept);
        active = (pending, scenes[pending].name);
        pending = -1;
        scenes[active.buildIndex].build();
    }
}
