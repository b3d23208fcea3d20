/*
 * Shows the run time kept by the shared Timer as a level-end readout and pauses the timer on
 * start. NextLevel loads the scene index the timer holds and sets timing active again.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;

public class End : MonoBehaviour
{
    [SerializeField] private TMP_Text text;
    [SerializeField] private string prefixText;
    private void Start()
    {
        // Splits the total seconds into parts, e.g. 3725.5 gives 1 hour, 62 - 60 = 2 minutes and
        // 5.50 seconds, shown as "1h 2m 5.50s".
        int hours = Mathf.FloorToInt(Timer.instance.time / 3600);
        int minutes = Mathf.FloorToInt(Timer.instance.time / 60) - (hours * 60);
        float seconds = Timer.instance.time % 60;

        // The exact prefix "Level" is replaced by the stored scene index, e.g. "Level 3:".
        if (prefixText == "Level")
            prefixText = $"Level {Timer.instance.nextScene}:";

        if (hours > 0)
        {
            text.text = prefixText + "\n" + hours + "h " + minutes + "m " + seconds.ToString("f2") + "s";
        }
        else if (minutes > 0)
        {
            text.text = prefixText + "\n" + minutes + "m " + seconds.ToString("f2") + "s";
        }
        else
        {
            text.text = prefixText + "\n" + seconds.ToString("f2") + "s";
        }
        Timer.instance.active = false;
    }
    public void NextLevel()
    {
        SceneManager.LoadScene(Timer.instance.nextScene);
        Timer.instance.active = true;
    }
}
