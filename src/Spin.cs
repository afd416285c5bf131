using UnityEngine;

public class Spin : MonoBehaviour
{
    public float degreesPerSecond = 180;
    public float minScale = 0.8f;
    public float maxScale = 1.2f;

    public float pulseMultiplier = 2;

    Vector3 initialPosition;

    // Use this for initialization
    void Start()
    {
        //get initial values
        initialPosition = transform.localPosition;
    }

    // Update is called once per frame
    void Update()
    {
        //do rotation
        transform.Rotate(0, 0, Time.deltaTime * degreesPerSecond);

        // z comes back in [0, 360). Doubled by the default multiplier of 2, it stays below 720, so
        // the loop subtracts at most once.
        float degrees = gameObject.transform.localEulerAngles.z;
        degrees *= pulseMultiplier;
        while(degrees >= 360)
        {
            degrees = degrees - 360;
        }
        float angle = (degrees / 360) * (2 * Mathf.PI); //degrees to rads
        // For example, z = 45 doubles to 90, sin is 1 and scale is maxScale (1.2). At z = 0 it is
        // minScale. A multiplier of 2 gives four pulses per turn.
        float radius = minScale + (maxScale - minScale) * (float)System.Math.Abs(System.Math.Sin(angle) ); //radius "undulates"
        transform.localScale = new Vector3(radius, radius, 1);

        transform.localPosition = initialPosition; //Fix position
    }
}
