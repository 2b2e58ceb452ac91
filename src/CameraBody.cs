/*
 * Stores the object's Animator in a public field when it starts.
 */
using UnityEngine;

public class CameraBody : MonoBehaviour
{
    public Animator animator;
    void Start()
    {
        animator = GetComponent<Animator>();
    }

    void Update()
    {
        
    }
}
