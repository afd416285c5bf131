/*
 * Runs one alien's movement by mode. setMode chooses the speed cap, a random heading, the light
 * color, the point value and which shape group is visible. Update then steers the heading and adds
 * thrust to the velocity held by the BgScroll on the same GameObject, and that BgScroll does the
 * actual moving. A timer that only grows feeds a cosine braking term that shrinks the speed cap in
 * some modes.
 */
using UnityEngine;

public class AlienBrain : MonoBehaviour
{
    /// <summary>
    /// setMode tints each entry with the mode color, so each one needs a Light component.
    /// </summary>
    public GameObject[] lights;
    /// <summary>
    /// These are shape groups: setMode scales up the group that matches type (spheres 1, cubes 2,
    /// cones 3, pluses 0) and shrinks the others to zero.
    /// </summary>
    public GameObject[] spheres;
    public GameObject[] cubes;
    public GameObject[] cones;
    public GameObject[] pluses;
    /// <summary>
    /// Heading in degrees; 0° thrusts along +x and 90° along +y, and the turning modes wrap it back
    /// into 0..360.
    /// </summary>
    private float angle = 45f;
    /// <summary>
    /// Turn rate in modes 2 and 4, so a full circle takes 360 / 45 = 8 s.
    /// </summary>
    private float degreesPerSecond = 45f;
    private float maxVelocity = 4f;
    private int mode = 1;
    private Color alienColor = Color.red;
    /// <summary>
    /// Chooses the visible shape group, which is not the same as the mode: modes 4, 5 and 6 reuse
    /// types 1, 2 and 3.
    /// </summary>
    private int type = 1;
    private BgScroll bgScroll;
    private float acceleration;
    /// <summary>
    /// Seconds summed in Update and never reset, so the braking cosine carries on across mode
    /// changes.
    /// </summary>
    private float timing;
    /// <summary>
    /// Fraction from 0 to 1 taken off maxVelocity; setMode zeroes it, and only modes 1, 2 and 5
    /// recompute it each frame.
    /// </summary>
    private float braking;
    /// <summary>
    /// Heading that modes 5 and 6 ease toward; turnVelocity below is the rate state SmoothDamp
    /// carries from frame to frame.
    /// </summary>
    private float targetAngle;
    private float turnVelocity;
    private int points;


    // Start is called before the first frame update
    void Start()
    {
        bgScroll = gameObject.GetComponent<BgScroll>();
        // Spawns within ±48, inside the ±50 band where BgScroll wraps positions, at a fixed depth
        // of -1.25.
        float x = Random.Range(-48f, 48f);
        float y = Random.Range(-48f, 48f);
        transform.position = new Vector3(x, y, -1.25f);
    }

    //function to return velocity
    public Vector2 getVelocity()
    {
        if (bgScroll != null)
        {
            return bgScroll.getVelocity();
        }
        else
        {
            return new Vector2(0, 0);
        }
    }

    //function to return heading
    public float getHeading()
    {
        return angle;
    }

    public Color getModeColor()
    {
        return alienColor;
    }
    public int getPoints()
    {
        return points;
    }

    public int getMode()
    {
        return mode;
    }

    public void setMode(int m)
    {
        // Each case sets acceleration, braking, the cap, color, points and type, and rerolls the
        // heading. Points rise by 50 per mode, from 100 to 400, and any other value takes mode 0's
        // settings.
        mode = m;
        switch (mode)
        {
            case 0:
                acceleration = 0;
                braking = 0;
                maxVelocity = 4f;
                angle = Random.Range(0f, 360f);
                alienColor = Color.white;
                points = 100;
                type = 0;
                break;
            case 1:
                acceleration = 1;
                braking = 0;
                maxVelocity = 6f;
                angle = Random.Range(0f, 360f);
                alienColor = Color.red;
                points = 150;
                type = 1;
                break;
            case 2:
                acceleration = 1;
                braking = 0;
                maxVelocity = 6f;
                angle = Random.Range(0f, 360f);
                alienColor = new Color(1, 0.647f, 0);
                points = 200;
                type = 2;
                break;
            case 3:
                acceleration = 1;
                braking = 0;
                maxVelocity = 4f;
                angle = Random.Range(0f, 360f);
                alienColor = Color.yellow;
                points = 250;
                type = 3;
                break;
            case 4:
                acceleration = 1;
                braking = 0;
                maxVelocity = 4f;
                angle = Random.Range(0f, 360f);
                alienColor = Color.green;
                points = 300;
                type = 1;
                break;
            case 5:
                acceleration = 1;
                braking = 0;
                maxVelocity = 7f;
                angle = Random.Range(0f, 360f);
                targetAngle = Random.Range(0f, 360f);
                alienColor = Color.blue;
                points = 350;
                type = 2;
                break;
            case 6:
                acceleration = 1;
                braking = 0;
                maxVelocity = 5f;
                angle = Random.Range(0f, 360f);
                targetAngle = Random.Range(0f, 360f);
                alienColor = new Color(0.5f, 0, 0.5f);
                points = 400;
                type = 3;
                break;
            default:
                acceleration = 0;
                braking = 0;
                maxVelocity = 4f;
                angle = Random.Range(0f, 360f);
                alienColor = Color.white;
                points = 100;
                type = 0;
                break;
        }

        // Because this runs after the switch, every mode, unknown ones included, ends with its
        // color on all lights and exactly one shape group visible.
        for (int i = 0; i < lights.Length; i++)
        {
            lights[i].GetComponent<Light>().color = alienColor;
        }
        for (int i = 0; i < spheres.Length; i++)
        {
            if (type == 1)
            {
                spheres[i].transform.localScale = new Vector3(0.3f,0.3f,0.3f);
                
            }
            else
            {
                spheres[i].transform.localScale = new Vector3(0, 0, 0);
            }
        }
        for (int i = 0; i < cubes.Length; i++)
        {
            if (type == 2)
            {
                cubes[i].transform.localScale = new Vector3(0.3f, 0.3f, 0.3f);
                
            }
            else
            {
                cubes[i].transform.localScale = new Vector3(0, 0, 0);
            }
        }
        for (int i = 0; i < cones.Length; i++)
        {
            if (type == 3)
            {
                cones[i].transform.localScale = new Vector3(0.2f, 0.2f, 0.2f);
                
            }
            else
            {
                cones[i].transform.localScale = new Vector3(0, 0, 0);
            }
        }
        for (int i = 0; i < pluses.Length; i++)
        {
            if (type == 0)
            {
                pluses[i].transform.localScale = new Vector3(1, 1, 1);

            }
            else
            {
                pluses[i].transform.localScale = new Vector3(0, 0, 0);
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        timing = timing + Time.deltaTime;

        // acceleration is reassigned every frame; the modes that skip braking keep the zero that
        // setMode left.
        switch (mode)
        {
            case 0:
                acceleration = 0;
                break;
            case 1:
                acceleration = 1;
                // braking runs 0..1 with period 3π ≈ 9.4 s. At t ≈ 4.7 s, cos(t/3) is 0 and the
                // speed cap is full; at t = 0 and t ≈ 9.4 s the cap is zero.
                braking = Mathf.Abs(Mathf.Cos(timing / 3.0f));
                break;
            case 2:
                acceleration = 1;

                braking = Mathf.Abs(Mathf.Cos(timing / 3.0f));

                // Steady 45°/s turn. For example, at 20 ms per frame 359 + 0.9 = 359.9, and the
                // next frame gives 360.8, which wraps to 0.8.
                angle += Time.deltaTime * degreesPerSecond;
                if (angle > 360)
                {
                    angle -= 360;
                }
                else if (angle < 0)
                {
                    angle += 360;
                }

                break;
            case 3:
                acceleration = 1;
                break;
            case 4:
                acceleration = 1;

                angle += Time.deltaTime * degreesPerSecond;
                if (angle > 360)
                {
                    angle -= 360;
                }
                else if (angle < 0)
                {
                    angle += 360;
                }
                break;
            case 5:
                acceleration = 1;

                // SmoothDamp with a 1 s smooth time eases the heading toward the target; once
                // within 1°, a fresh random target is drawn, so the alien sweeps through a chain
                // of turns.
                angle = Mathf.SmoothDamp(angle, targetAngle, ref turnVelocity, 1.0f);

                if (Mathf.Abs(targetAngle - angle) < 1.0f)
                {
                    targetAngle = Random.Range(0f, 360f);
                }

                braking = Mathf.Abs(Mathf.Cos(timing/3.0f));

                if (angle > 360)
                {
                    angle -= 360;
                }
                else if (angle < 0)
                {
                    angle += 360;
                }
                break;
            case 6:
                acceleration = 1;

                angle = Mathf.SmoothDamp(angle, targetAngle, ref turnVelocity, 1.0f);

                if (Mathf.Abs(targetAngle - angle) < 1.0f)
                {
                    targetAngle = Random.Range(0f, 360f);
                }

                if (angle > 360)
                {
                    angle -= 360;
                }
                else if (angle < 0)
                {
                    angle += 360;
                }
                break;
            default:
                acceleration = 0;
                break;
        }


        // Thrust is the heading's unit vector scaled by acceleration and frame time, so
        // acceleration 1 adds up to 1 unit/s of speed per second. Mode 0 adds none, and its
        // velocity is only clamped.
        float radians = angle * Mathf.Deg2Rad;

        Vector2 accVel = new Vector2(Mathf.Cos(radians) * acceleration * Time.deltaTime, Mathf.Sin(radians) * acceleration * Time.deltaTime);

        // The cap is maxVelocity × (1 − braking). For example, mode 1 with braking 0.5 gives 6 ×
        // 0.5 = 3. At braking 1 the velocity is cut to zero at once rather than slowed.
        bgScroll.setVelocity(Vector2.ClampMagnitude(bgScroll.getVelocity() + accVel, maxVelocity * (1.0f - braking)));

    }
}
