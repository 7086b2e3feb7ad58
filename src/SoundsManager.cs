// The game's sounds: the music and the button click, played on one AudioSource set in the scene.
using UnityEngine;
public class SoundsManager : MonoBehaviour
{
    public static SoundsManager Instance;
    public AudioSource Source;
    public AudioClip MainMenuMusic;
    public AudioClip GamePlayMusic;
    public AudioClip ButtonSound;
    void Awake()
    {
        Instance = this;
    }
    public void ToGamePlay()
    {
        Source.clip = GamePlayMusic;
        Source.Play();
    }
    public void ToMainMenu()
    {
        Source.clip = MainMenuMusic;
        Source.Play();
    }
    public void PlayButtonSound()
    {
        Source.PlayOneShot(ButtonSound);
    }
}
