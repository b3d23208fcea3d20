/*
 * When a Player-tagged object enters this trigger, stores this flag's scene index on the Timer and
 * loads "Waiting Scene", or "Congrats" when the index is -1.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Flag : MonoBehaviour
{
    [SerializeField] private int nextSceneIndex;
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.TryGetComponent(out Tag tag) && tag.tags.Contains(Tag.Tags.Player))
        {
            // Stored even when it is -1, so End reads the index set here.
            Timer.instance.nextScene = nextSceneIndex;
            if (nextSceneIndex != -1)
            {
                SceneManager.LoadScene("Waiting Scene");
            }
            else
            {
                SceneManager.LoadScene("Congrats");
            }
        }
    }
}
