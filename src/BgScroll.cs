/*
 * Moves its object by a stored velocity each LateUpdate and wraps the local position to stay
 * within ±50 on x and y; other scripts set the velocity through setVelocity.
 */
using UnityEngine;

public class BgScroll : MonoBehaviour
{
    public Vector2 velocity = new Vector2(0, 0);
    private float wrap = 50f;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    public Vector2 getPosition()
    {
        return new Vector2(transform.localPosition.x, transform.localPosition.y);
    }

    public Vector2 getVelocity()
    {
        return velocity;
    }
    public void setVelocity(Vector2 vel)
    {
        velocity = vel;
    }

    // Update is called once per frame
    void LateUpdate()
    {
        // In LateUpdate, the velocity that AlienBrain set during Update is applied in the same
        // frame.
        float x = transform.localPosition.x;
        float y = transform.localPosition.y;
        float z = transform.localPosition.z;
        x += Time.deltaTime * velocity.x;
        y += Time.deltaTime * velocity.y;
        // Passing ±50 shifts the position by the full 100-unit width, so 50.5 becomes -49.5.
        if (x > wrap)
        {
            x -= wrap * 2;
        } else if (x < -wrap)
        {
            x += wrap * 2;
        }
        if (y > wrap)
        {
            y -= wrap * 2;
        } else if (y < -wrap) 
        {
            y += wrap * 2;
        }
        transform.localPosition = new Vector3(x, y, z);
    }
}
