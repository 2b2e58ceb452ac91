/*
 * Mirrors the player's shieldReady flag into the animator; ResetShield sets it true again.
 */
using UnityEngine;

public class LogoEscudo : EscudoVacio
{
    void Update()
    {
        base.Update();
        animator.SetBool("ShieldIsReady", player.shieldReady);
    }

    public void ResetShield()
    {
        player.shieldReady = true;
    }
}
