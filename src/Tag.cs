/*
 * Holds a list of categories that other scripts test with Contains.
 */
using System.Collections.Generic;
using UnityEngine;

public class Tag : MonoBehaviour
{
    public List<Tags> tags = new List<Tags>();
    public enum Tags
    {
        None,
        Spike,
        Solid,
        Player
    }
}
