/*
 * Handles the main menu. It starts the menu music, and its button callbacks play a click sound,
 * toggle sound, quit, or fade out and load the "Level" scene after 1.5 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using UnityEngine.SceneManagement;

public class MenuScripts : MonoBehaviour
{
    [SerializeField] Image mutedImg;
    [SerializeField] Image fadeImage;
    [SerializeField] Animator fadeAnim;

    [SerializeField] AudioClip soundTrack;
    [SerializeField] AudioClip buttonSfx;
    [SerializeField] Sprite[] soundImages;

    private void Start()
    {
        SoundManager.Instance.PlayTrack(soundTrack);
    }

    public void StartGame()
    {        
        StartCoroutine(realStart());   
        PlayButtonSound();
    }

    public void isGameMuted()
    {
        // Both flags flip on their own, so they match only if they start equal. Sprite index 1
        // shows while effects are on.
        SoundManager.Instance.SfxOn = !SoundManager.Instance.SfxOn;
        SoundManager.Instance.TrackOn = !SoundManager.Instance.TrackOn;
        mutedImg.sprite = soundImages[SoundManager.Instance.SfxOn ? 1 : 0];
        PlayButtonSound();
    }    

    public void QuitGame()
    {
        PlayButtonSound();
        Application.Quit();
    }

    IEnumerator realStart()
    {
        fadeAnim.Play("FadeOut");
        // The fade image catches raycasts, so menu buttons can't be clicked again during the fade.
        fadeImage.raycastTarget = true;
        yield return new WaitForSeconds(1.5f);
        SceneManager.LoadScene("Level");
    }

    public void PlayButtonSound()
    {
        SoundManager.Instance.PlaySingle(buttonSfx);
    }
}
