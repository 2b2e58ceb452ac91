using UnityEngine;
using UnityEngine.Windows;

public class Camara : MonoBehaviour
{
    public float size768;
    public float size;
    // Start is called before the first frame update
    void Start()
    {
        // Only a height of exactly 768 uses size768; every other height uses size.
        if(Screen.height == 768)
        {
            GetComponent<Camera>().orthographicSize = size768;
        }
        else
        {
            GetComponent<Camera>().orthographicSize = size;
        }
    }
}
