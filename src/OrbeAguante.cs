/*
 * Each frame, copies the current magic of the object named Licarion into this object's animator
 * float "value".
 */
using UnityEngine;

public class OrbeAguante : MonoBehaviour
{
    float time;
    Animator animator;
    Estadisticas player;

    void Start()
    {
        animator = GetComponent<Animator>();
        player = GameObject.Find("Licarion").GetComponent<Estadisticas>();
    }

    void Update()
    {
        time = Time.deltaTime;
        animator.SetFloat("value", player.magiaActual);
    }

    public void ResetTime()
    {
        time = 0f;
    }
}
