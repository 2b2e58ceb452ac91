/*
 * Each frame, copies the current health of the object named Licarion into this object's animator
 * float "Ids".
 */
using UnityEngine;

public class OrbeVida : MonoBehaviour
{
    Animator animator;
    Estadisticas player;

    void Start()
    {
        animator = GetComponent<Animator>();
        player = GameObject.Find("Licarion").GetComponent<Estadisticas>();
    }

    void Update()
    {
        animator.SetFloat("Ids", player.saludActual);
    }
}
