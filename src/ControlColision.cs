/*
 * Each frame, the EdgeCollider2D is a trigger while the up arrow is held and solid otherwise.
 */
using UnityEngine;

public class ControlColision : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        if (Input.GetKey(KeyCode.UpArrow))
        {
            GetComponent<EdgeCollider2D>().isTrigger = true;
            return;
        }
        GetComponent<EdgeCollider2D>().isTrigger = false;
    }
}
