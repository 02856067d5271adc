/*
 * Builds the object tree in code. It creates a Services object with the API settings and
 * LoadService, and a Canvas holding the OverlayManager with its popup holder and popup prefabs.
 * The canvas also holds the book screen with its first page, the games screen with a Back button,
 * and ControlCenter. Each component's public fields are filled right after AddComponent, as an
 * inspector would fill them. Child and TextButton are the helpers that make every named child and
 * labelled button.
 */
using CrossPromoPopup;
using ServiceManager;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// What the game's scene holds, built as the scene and the prefabs would make it.
/// </summary>
public static class Scene
{
    // The backend's app id and REST API key (stubs/server/server.js).
    public const string ParseApplicationID = "book-app-id";
    public const string ParseRestAPIKey = "book-rest-key";

    public static void Build()
    {
        GameObject services = new GameObject("Services");
        APISettings apiSettings = services.AddComponent<APISettings>();
        // The backend's id and key are copied onto APISettings before LoadService is added beside
        // it.
        apiSettings.ParseApplicationID = ParseApplicationID;
        apiSettings.ParseRestAPIKey = ParseRestAPIKey;
        services.AddComponent<LoadService>();

        GameObject canvas = new GameObject("Canvas");
        OverlayManager overlay = canvas.AddComponent<OverlayManager>();
        // Popups are spawned under this child of the canvas.
        overlay.PopupHolder = Child("PopupHolder", canvas).transform;
        overlay.PopupPromoSinglePrefab = PopupPromoSingle();
        overlay.PopupPromoMultiPrefab = PopupPromoMulti();
        overlay.PopupThankYouPrefab = Host.Prefab("PopupThankYou");
        // The thank-you popup's only content is a Text child with a fixed message.
        Child("Message", overlay.PopupThankYouPrefab).AddComponent<Text>().text = "Thank you for sharing!";

        GameObject bookScreen = Child("BookScreen", canvas);
        GameObject page = Child("FirstPage", bookScreen);
        // Inactive until its references are set, which Unity has done before Awake.
        page.SetActive(false);
        FirstPageLoader firstPage = page.AddComponent<FirstPageLoader>();
        GameObject cover = Child("Cover", page);
        firstPage.CoverImage = cover.AddComponent<Image>();
        firstPage.CoverButton = cover.AddComponent<Button>();
        // TextButton returns the Button and hands back its label through the out field, so one
        // call fills both members of each pair.
        firstPage.AutoPlayButton = TextButton("AutoPlay", page, out firstPage.AutoPlayButtonText);
        firstPage.ReadForMeButton = TextButton("ReadForMe", page, out firstPage.ReadForMeButtonText);
        firstPage.ReadMyselfButton = TextButton("ReadMyself", page, out firstPage.ReadMyselfButtonText);
        firstPage.ShareButton = TextButton("Share", page, out firstPage.ShareButtonText);
        firstPage.MoreBooksButton = TextButton("MoreBooks", page, out firstPage.MoreBooksButtonText);
        firstPage.GameButton = TextButton("Game", page, out firstPage.GameButtonText);
        // Only now does the page become active, so its Awake runs with every button and label
        // already assigned.
        page.SetActive(true);

        GameObject gamesScreen = Child("GamesScreen", canvas);
        Text backText;
        // Back returns to the book state through ControlCenter.Instance. This button's label is
        // set right after it is made.
        TextButton("Back", gamesScreen, out backText).onClick.AddListener(() =>
        {
            ControlCenter.Instance.ChangeState(ControlCenter.ControlCenterState.Book);
        });
        backText.text = "Back";
        // On the active canvas, AddComponent runs ControlCenter's Awake at once, and that Awake
        // only loads the book resource. The screen and page fields it uses in Start are set on the
        // next lines, before any frame runs.
        ControlCenter controlCenter = canvas.AddComponent<ControlCenter>();
        controlCenter.BookScreen = bookScreen;
        controlCenter.GamesScreen = gamesScreen;
        controlCenter.FirstPage = firstPage;
    }

    static GameObject PopupPromoSingle()
    {
        GameObject popup = Host.Prefab("PopupPromoSingle");
        PopupPromoSingleLoader loader = popup.AddComponent<PopupPromoSingleLoader>();
        GameObject image = Child("PromoImage", popup);
        loader.PromoImage = image.AddComponent<Image>();
        // The Button sits on the same object as the promo picture, so tapping the picture is the
        // promo tap.
        loader.PromoButton = image.AddComponent<Button>();
        loader.CloseButton = Child("Close", popup).AddComponent<Button>();
        return popup;
    }

    static GameObject PopupPromoMulti()
    {
        GameObject popup = Host.Prefab("PopupPromoMulti");
        PopupPromoMultiLoader loader = popup.AddComponent<PopupPromoMultiLoader>();
        loader.ItemHolder = Child("Items", popup).transform;
        loader.CloseButton = Child("Close", popup).AddComponent<Button>();
        // Each entry has an Image and a Button on its root and a Text on a "Name" child, which the
        // multi loader finds with GetComponentInChildren.
        loader.ItemPrefab = Host.Prefab("PromoEntry");
        loader.ItemPrefab.AddComponent<Image>();
        loader.ItemPrefab.AddComponent<Button>();
        Child("Name", loader.ItemPrefab).AddComponent<Text>();
        return popup;
    }

    static GameObject Child(string name, GameObject parent)
    {
        GameObject child = new GameObject(name);
        // Passing false keeps the child's local transform as it was made, instead of changing it
        // to keep its world position.
        child.transform.SetParent(parent.transform, false);
        return child;
    }

    static Button TextButton(string name, GameObject parent, out Text text)
    {
        GameObject button = Child(name, parent);
        // The label is a child named "Text" under the button object.
        text = Child("Text", button).AddComponent<Text>();
        return button.AddComponent<Button>();
    }
}
