/*
 * Scales the sprite to the orthographic camera's view, which is 2 × orthographicSize high with a
 * width that follows the screen aspect. With size 5 on a 1920 by 1080 screen, the width is 17.78,
 * so setting only Xside scales a 10-unit sprite uniformly by 1.778.
 */
using UnityEngine;

public class MultiResolution : MonoBehaviour
{
    public bool Xside;
    public bool Yside;
    // Use this for initialization
    void Start()
    {
        ResizeSpriteToScreen();
    }

    void ResizeSpriteToScreen()
    {
        SpriteRenderer sr = GetComponent<SpriteRenderer>();

        var height = Camera.main.orthographicSize * 2.0f;
        var width = height / Screen.height * Screen.width;
        if (Xside && Yside)
        {
            transform.localScale = new Vector3(width / sr.sprite.bounds.size.x, height / sr.sprite.bounds.size.y, 1);
        }
        else if (Xside)
        {
            transform.localScale = new Vector3(width / sr.sprite.bounds.size.x, width / sr.sprite.bounds.size.x, 1);
        }
        else if (Yside)
        {
            transform.localScale = new Vector3(height / sr.sprite.bounds.size.y, height / sr.sprite.bounds.size.y, 1);
        }
    }
}
