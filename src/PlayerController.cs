using UnityEngine;

public class PlayerController : MonoBehaviour
{
    public static event System.Action PlayerUp;
    private float lastHeight;
    void Start()
    {
        lastHeight = transform.position.y;
    }
    void Update()
    {
        // Every segment checks on PlayerUp whether it has fallen out of the view.
        if (transform.position.y > lastHeight)
        {
            PlayerUp?.Invoke();
        }
        lastHeight = transform.position.y;
    }
}
