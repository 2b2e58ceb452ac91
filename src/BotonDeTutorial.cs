/*
 * Each frame shows the first sprite when no joystick name is reported or the first name is empty,
 * otherwise the second sprite.
 */
using UnityEngine;

public class BotonDeTutorial : MonoBehaviour
{
    private SpriteRenderer spriteRenderer;
    public Sprite[] sprites;

    void Start()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    void Update()
    {
        if(Input.GetJoystickNames().Length == 0 || Input.GetJoystickNames()[0] == "")
        {
            spriteRenderer.sprite = sprites[0];
        }
        else
        {
            spriteRenderer.sprite = sprites[1];
        }
    }
}
