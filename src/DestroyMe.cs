using UnityEngine;

/// <summary>
/// Removes its own GameObject once a countdown set in the inspector runs out.
/// </summary>
public class DestroyMe : MonoBehaviour
{
    public float seconds;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        seconds -= Time.deltaTime;
        if (seconds <= 0)
        {
            Destroy(gameObject);
        }
    }
}
