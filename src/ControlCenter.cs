using System.Collections;
using ServiceManager;
using UnityEngine;

/// <summary>
/// Opens the current book and switches between the book and games screens, which are set in the scene.
/// </summary>
public class ControlCenter : Singleton<ControlCenter>
{
    public enum ControlCenterState
    {
        Book,
        Games
    }

    public GameObject BookScreen;
    public GameObject GamesScreen;
    public FirstPageLoader FirstPage;

    /// <summary>
    /// The bundled book, from Resources "Book/book".
    /// </summary>
    public Book CurrentBook;

    void Awake()
    {
        bool success = false;
        Hashtable book = (Hashtable)JSON.JsonDecode(Resources.Load<TextAsset>("Book/book").text, ref success);
        CurrentBook = new Book();
        CurrentBook.uuid = (string)book["uuid"];
        CurrentBook.type = (string)book["type"];
        CurrentBook.has_audio = (bool)book["has_audio"];
    }

    void Start()
    {
        ChangeState(ControlCenterState.Book);
        StartCoroutine(FirstPage.IEInit());
    }

    public void ChangeState(ControlCenterState state)
    {
        Debug.Log("ControlCenter-ChangeState:" + state);
        BookScreen.SetActive(state == ControlCenterState.Book);
        GamesScreen.SetActive(state == ControlCenterState.Games);
    }

    /// <summary>
    /// The store's more-apps address for this Android build.
    /// </summary>
    public string GetMoreBooksUrl()
    {
        return BaseSettings.AndroidMoreAppUrl.Value.ToString();
    }
}

public class Book
{
    public string uuid;
    public string type;
    public bool has_audio;
}
