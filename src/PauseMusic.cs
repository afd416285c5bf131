/*
 * Keeps background audio stopped while the player has muted it through toggle or the game is
 * paused with timeScale 0, and plays it again only when neither holds.
 */
using UnityEngine;

public class PauseMusic : MonoBehaviour
{
    private AudioSource audioSource;
    private bool stopped;
    private bool muted;

    // Start is called before the first frame update
    void Start()
    {
        audioSource = GetComponent<AudioSource>();
    }

    public void toggle()
    {
        if (!muted)
        {
            if (audioSource.isPlaying)
            {
                audioSource.Stop();
            }
            muted = true;
        } else
        {
            if (!stopped)
            {
                audioSource.Play();
            }
            muted = false;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Acts only when the pause state changes, so each unpause calls Play once, which starts
        // the clip from the beginning.
        if (!stopped && Time.timeScale==0)
        {
            if (audioSource.isPlaying)
            {
                audioSource.Stop();
            }
            stopped = true;
        } else if (stopped && Time.timeScale != 0)
        {
            if (!muted)
            {
                audioSource.Play();
            }
            stopped = false;
        }
    }
}
