using UnityEngine;

public class BarquitoMenu : MonoBehaviour
{
    public float speed;
    public GameObject target;
    private Vector3 startPosition;
    Rigidbody2D rb2d;
    // Start is called before the first frame update
    void Start()
    {
        startPosition = this.transform.position;
    }

    // Update is called once per frame
    void Update()
    {
        // Loops the boat: it slides toward target and snaps back to its start once it reaches the
        // target's x. This needs the target to be left of the start.
        transform.position = Vector3.MoveTowards(transform.position, target.transform.position, speed * Time.deltaTime);
        if (this.transform.position.x <= target.transform.position.x)
        {
            transform.position = startPosition;
        }

    }
}
