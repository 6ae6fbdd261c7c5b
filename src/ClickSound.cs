/*
 * Plays the AudioSource on its own object whenever Audioplay is called.
 */
using UnityEngine;

public class ClickSound : MonoBehaviour
{
    public void Audioplay()
    {
        GetComponent<AudioSource>().Play();
    }
}
