/*
 * Sinks its object once TriggerDisappear is called, and destroys it after it drops 60 units below
 * where it started.
 */
using UnityEngine;

public class Disappear : MonoBehaviour
{
    Vector3 originalPosition;
    bool trigger = false;
    float time;
    private float timeOfCreation;
    void Start()
    {
        originalPosition = transform.position;
        timeOfCreation = Time.time;
    }

    public void TriggerDisappear(float time)
    {
        // Sink speed is 10 - time units per second, with time capped at 9: time 4 gives 6 units
        // per second, about 10 seconds to sink.
        this.time = time<10?time:9;
        trigger = true;
    }
    // Update is called once per frame
    void Update()
    {
        if (trigger)
        {
            transform.position += Vector3.down * (10 - time) * Time.deltaTime;
            if (transform.position.y < originalPosition.y - 60)
            {
                trigger = false;
                Destroy(gameObject);
            }
        }
    }

}
