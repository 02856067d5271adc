using UnityEngine;

public class BookManager : Singleton<BookManager>
{
    private AudioSource _audioSource;

    void Awake()
    {
        _audioSource = gameObject.AddComponent<AudioSource>();
    }

    /// <summary>
    /// Plays the book's title clip, Resources "Book/title".
    /// </summary>
    public void ReadTitle()
    {
        _audioSource.PlayOneShot(Resources.Load<AudioClip>("Book/title"));
    }
}
