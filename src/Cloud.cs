/*
 * Moves forward along local Z at a random 0.7 to 1.1 units per second, with its first child
 * randomly flipped 180 degrees, and destroys itself after traveling 74 units.
 */
using UnityEngine;

public class Cloud : MonoBehaviour
{
    private float speed = 1.0f;
    private float distancetraveled;

    void Start()
    {
        speed = Random.Range(0.7f, 1.1f);
        transform.GetChild(0).Rotate(0.0f, 0.0f, ((Random.value < 0.5f) ? 0 : 180), Space.Self);
    }

    void Update()
    {
        transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, transform.localPosition.z + Time.deltaTime * speed);
        distancetraveled += Time.deltaTime * speed;
        if(distancetraveled >= 74.0f){
            Destroy(this.gameObject);
        }
    }
}
