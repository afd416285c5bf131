using UnityEngine.UI;
using UnityEngine;

public class GrowUp : MonoBehaviour
{
    private Text myText;
    private float startTime;
    private float alphaRate = 2f;
    private float alpha = 1.0f;
    private int startFontSize = 2;
    private int endFontSize = 160;

    // Start is called before the first frame update
    void Start()
    {
        // Unscaled time keeps the grow and fade running while Time.timeScale is 0.
        startTime = Time.unscaledTime;
        myText = gameObject.GetComponent<Text>();
        myText.color = new Color(1.0f, 0.0f, 0.0f, 1.0f);
        myText.fontSize = startFontSize;
    }

    // Update is called once per frame
    void Update()
    {
        float diff = Time.unscaledTime - startTime;
        // Removed after 1 s of unscaled time; a delayed Destroy would wait out a pause.
        if (diff >= 1.0f)
        {
            Destroy(gameObject);
        }

        // The size grows by 158 per second from 2. At 0.5 s it is 81, and it reaches 160 at 1 s.
        int size = (int) ((endFontSize - startFontSize) * diff + startFontSize);
        if (size > endFontSize)
        {
            size = endFontSize;
        }
        myText.fontSize = size;

        // Fading starts at 0.5 s. At 2 per second, alpha reaches 0 at about 1 s.
        if (diff >= 0.5f)
        {
            alpha = alpha - Time.unscaledDeltaTime * alphaRate;
            if (alpha < 0.0f)
            {
                alpha = 0.0f;
            }
            myText.color = new Color(1.0f, 0.0f, 0.0f, alpha);
        }

    }
}
