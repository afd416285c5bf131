using UnityEngine;

public class FlipSwitch : MonoBehaviour
{
    private GameObject down;
    private GameObject up;
    private Vector3 invisible = new Vector3(0, 0, 0);
    private Vector3 visible = new Vector3(0.2325581f, 0.5263158f, 1);

    // Start is called before the first frame update
    void Start()
    {
        // Child 0 must be the down graphic and child 1 the up graphic. on() and off() need Start
        // to have run first.
        down = transform.GetChild(0).gameObject;
        up = transform.GetChild(1).gameObject;
    }

    /// <summary>
    /// Shows one state by giving it the visible scale and collapsing the other to zero. Both
    /// objects stay active.
    /// </summary>
    public void on()
    {
        up.transform.localScale = visible;
        down.transform.localScale = invisible;
    }

    public void off()
    {
        down.transform.localScale = visible;
        up.transform.localScale = invisible;
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
