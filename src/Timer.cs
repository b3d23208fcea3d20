/*
 * Keeps one Timer that outlives scene loads and is reached through instance. While active, it adds
 * each frame's time and shows it with two decimals; otherwise it hides the text.
 */
using UnityEngine;
using TMPro;

public class Timer : MonoBehaviour
{
    public static Timer instance;
    [SerializeField] private TMP_Text text;
    public float time;
    public bool active = true;
    public int nextScene = 0;
    private void Start()
    {
        // A Timer that starts after the first one destroys itself, so the running time survives
        // scene reloads.
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
            return;
        }
    }
    private void Update()
    {
        if (active)
        {
            text.enabled = true;
            time += Time.deltaTime;
            text.text = time.ToString("f2");
        }
        else
            text.enabled = false;
    }
}
