/*
 * Damage trigger on a child of a wave object. Touching Ground destroys the parent 0.15 s later.
 * Each enemy it touches takes damage once, is pushed back if still alive and is provoked if it is
 * in its initial state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ColliderOlas : MonoBehaviour
{
    [SerializeField]
    private int daño;
    [SerializeField]
    private Vector2 impulso;
    /// <summary>
    /// Enemies already hit by this wave, so overlapping one repeatedly deals damage only once.
    /// </summary>
    [SerializeField]
    private List<Characters> impactados = new List<Characters>();
    private Characters enemigo;

    private void OnTriggerEnter2D(Collider2D collision) {
        GameObject g = transform.parent.gameObject;
        if (collision.gameObject.tag == "Ground") 
        {
            StartCoroutine(Destruir(g));
        }

        if (collision.gameObject.tag == "Enemy") 
        {
            enemigo = collision.GetComponent<Characters>();
            if (impactados.Contains(enemigo))
            {
                return;
            }
            enemigo.ActualizarVida(daño, true);
            // The knockback is skipped for an enemy the hit has brought to zero health.
            if (enemigo.vidaActual > 0)
            {
                enemigo.Rebotar(enemigo.transform.position, g.transform.position, impulso);
            }
            if (enemigo.estado == enemigo.estadoInicial)
            {
                enemigo.Provocar();
            }          
            impactados.Add(enemigo);
        }
    }

    private IEnumerator Destruir(GameObject g)
    {
        yield return new WaitForSeconds(0.15f);
        Destroy(g);
    }
}
