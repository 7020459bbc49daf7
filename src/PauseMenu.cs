/*
 * Pauses the game for as long as its object is active by setting the time scale to 0, and restores
 * the scale to 1 when the object is deactivated. It plays a sound on opening and closing, and
 * pressing Escape closes it. Its button handlers toggle all audio or load the first scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// Updates after the player, whose Escape would otherwise reopen the menu in the frame it closes.
[DefaultExecutionOrder(1)]
public class PauseMenu : MonoBehaviour
{
    [SerializeField] private Image muteButton;
    [SerializeField] private Sprite[] muteSprites;

    [SerializeField] private AudioClip openSfx;
    [SerializeField] private AudioClip closeSfx;

    private void OnEnable()
    {
        // A time scale of 0 stops scaled time and FixedUpdate, so player movement and repair
        // timers halt while the menu is open.
        Time.timeScale = 0;
        SoundManager.Instance.PlaySingle(openSfx);
    }

    private void OnDisable()
    {
        Time.timeScale = 1;
        // Guarded because disabling can happen when no sound manager instance exists, unlike the
        // unguarded call in OnEnable.
        if(SoundManager.Instance)
        {
            SoundManager.Instance.PlaySingle(closeSfx);
        }
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            gameObject.SetActive(false);
        }
    }

    public void MuteToggle()
    {
        // Effects and music are flipped separately, so they stay in step only if they started
        // equal.
        SoundManager.Instance.SfxOn = !SoundManager.Instance.SfxOn;
        SoundManager.Instance.TrackOn = !SoundManager.Instance.TrackOn;

        // Sprite 1 stands for sound on and sprite 0 for muted.
        muteButton.sprite = muteSprites[SoundManager.Instance.SfxOn ? 1 : 0];

        // Every object tagged AmbientSfx is expected to carry an AudioSource, since the result of
        // GetComponent is used without a check.
        var ambientSfxs = GameObject.FindGameObjectsWithTag("AmbientSfx");
        for (var i = 0; i < ambientSfxs.Length; i++)
        {
            ambientSfxs[i].GetComponent<AudioSource>().mute = !SoundManager.Instance.SfxOn;
        }

        PlayButtonSound();
    }

    public void MainMenu()
    {
        PlayButtonSound();
        // Loading the scene destroys this object, and its OnDisable then resets the time scale to
        // 1.
        SceneManager.LoadScene(0);
    }

    public void PlayButtonSound()
    {
        SoundManager.Instance.PlaySingle(closeSfx);
    }
}
