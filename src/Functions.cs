using UnityEngine;

struct TargetData
{
    public float radAngleToTarget;
    public float angleToTarget;
    public float dist;
}

public class StartFunctions : MonoBehaviour
{
    public GameObject[] craterTypes;
    float maxRange = 50;

    // Use this for initialization
    void Start()
    {
        // Three copies of every crater type are made, so 3 × craterTypes.Length spawn, and an
        // empty array spawns none.
        for(int j = 0; j < 3; j++)
            for (int i = 0; i < craterTypes.Length; i++)
            {
                // x and y each fall in [-50, 50], and z is always 0.
                float x = Random.Range(-maxRange, maxRange);
                float y = Random.Range(-maxRange, maxRange);
                Instantiate(craterTypes[i], new Vector3(x, y, 0), Quaternion.identity, transform);
            }
    }

    // Update is called once per frame
    void Update()
    {
    }
}

public class VisibleOnMobile : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        //If not a handheld device
        if (SystemInfo.deviceType != DeviceType.Handheld)
        {
            // A zero scale hides the object and its children but leaves them active, so their
            // scripts still run.
            transform.localScale = new Vector3(0, 0, 0);
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}
