using UnityEngine;

/// <summary>
/// Base of the HUD's shield logo: its own Animator and the hero's Player.
/// </summary>
public class EscudoVacio : MonoBehaviour
{
    protected Animator animator;
    protected Player player;

    protected void Start()
    {
        animator = GetComponent<Animator>();
        player = GameObject.FindGameObjectWithTag("Player").GetComponent<Player>();
    }

    protected void Update()
    {
    }
}
