/*
 * A wave that moves horizontally at a constant velocity set once in Start. It destroys itself
 * after 4.5 s or when no camera can see it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Olas : MonoBehaviour
{
    private Rigidbody2D rb2d;
    [Range(-1f, 1f)]
    [SerializeField]
    private int direccion;
    [SerializeField]
    private float velocidad;
    [SerializeField]
    private bool noDestruir = true;
    [SerializeField]
    private float tiempoExtra;

    void Start()
    {
        rb2d = GetComponent<Rigidbody2D>();
        // direccion is an int limited to -1 to 1, so the wave moves left, stays still or moves
        // right.
        rb2d.velocity = new Vector2(velocidad * direccion, 0f);
        StartCoroutine(Destruir(4.5f));
    }

    private void Update() {
        
    }
    private IEnumerator Destruir(float s) 
    {
        yield return new WaitForSeconds(s);
        Destroy(this.gameObject);
    }

    private void OnBecameInvisible() {
        Destroy(gameObject);
    }
}
