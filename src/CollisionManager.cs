/*
 * Reshapes the player's box collider each frame to match the current pose and reacts to trigger
 * contacts by their tag. Pickups and zones change state held on sibling components: health and
 * magic on Estadisticas, the quiver on Ataques, favor on GodsFavors and the rematar flag on
 * Player. Enemy contact is routed to Estadisticas.TakeDamage.
 */
using UnityEngine;

public class CollisionManager : MonoBehaviour
{
    [Header("Tamaños del box collider segun situacion")]
    [SerializeField]
    private Vector2 offset;
    [SerializeField]
    private Vector2 size;
    [SerializeField]
    private Vector2 offset_agachado;
    [SerializeField]
    private Vector2 size_agachado;
    [SerializeField]
    private Vector2 offset_cayendo;
    [SerializeField]
    private Vector2 size_cayendo;

    private Player player;
    private Estadisticas estadisticas;
    private Ataques ataques;
    private GodsFavors gods;
    private BoxCollider2D bc2d;

    private void Start()
    {
        player = GetComponent<Player>();
        estadisticas = GetComponent<Estadisticas>();
        ataques = GetComponent<Ataques>();
        gods = GetComponent<GodsFavors>();
        bc2d = GetComponent<BoxCollider2D>();
    }

    private void Update()
    {
        AdaptarCollider();
    }

    private void AdaptarCollider()
    {
        // Crouching is tested first, so a player who is crouched while in the falling state gets
        // the crouch box; the standard box is the fallback.
        if (player.agachado)
        {
            bc2d.offset = offset_agachado;
            bc2d.size = size_agachado;
        }
        else if(player.nuevoEstado == Player.PlayerState.Caida)
        {
            bc2d.offset = offset_cayendo;
            bc2d.size = size_cayendo;
        }
        else
        {
            bc2d.offset = offset;
            bc2d.size = size;
        }
    }

    /// <summary>
    /// Revives every character currently tagged "EnemyDead", wherever it is in the scene. Dead
    /// enemies' contact boxes carry the tag too and are passed over.
    /// </summary>
    public void RevivirEnemigos()
    {
        var deadTag = GameObject.FindGameObjectsWithTag("EnemyDead");

        foreach (var d in deadTag)
        {
            Characters personaje = d.GetComponent<Characters>();
            if (personaje != null) personaje.Revivir();
        }
    }
    
    private void ContactoEnemigos(Collider2D collision)
    {
        // Counts as true damage, so blocking never absorbs it. TakeDamage removes one health point
        // unless inmune is set.
        estadisticas.TakeDamage(1, true, true, transform.position, collision.transform.position);
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        switch (collision.gameObject.tag)
        {
            case "Buff":
                // Full refill: health, magic and arrows are set to their maxima and all dead
                // enemies are revived; the Buff object itself stays in the scene.
                estadisticas.Curar(estadisticas.saludMax);
                estadisticas.DarMagia(estadisticas.magiaMax);
                ataques.carcajActual = ataques.carcajMax;
                RevivirEnemigos();
                break;

            case "Municion":
                // Adds six arrows with no cap against carcajMax, then removes the pickup.
                ataques.carcajActual += 6;
                Destroy(collision.gameObject);
                break;

            case "Enemy":
                ContactoEnemigos(collision);
                break;

            case "FinishHim":
                // rematar stays true only while the player is inside the FinishHim trigger;
                // OnTriggerExit2D clears it.
                player.rematar = true;
                break;

            case "Plus Magia":
                // Sets the favor to exactly 1 rather than adding to it, so a second pickup still
                // leaves it at 1.
                gods.favorHefesto = 1;
                Destroy(collision.gameObject);
                break;
        }
    }

    private void OnTriggerStay2D(Collider2D collision)
    {

        switch (collision.gameObject.tag)
        {
            case "Enemy":
                // Contact damage repeats on every physics step the overlap lasts; the inmune flag
                // in Estadisticas limits how often it lands.
                ContactoEnemigos(collision);
                break;
                
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        switch (collision.gameObject.tag)
        {
            case "FinishHim":
                player.rematar = false;
                break;
        }
    }
}
