/*
 * Sets up the book's first page: localised button labels, the cover image, narration-mode buttons
 * and share, more-books and game actions. Awake wires the fixed buttons once. IEInit must first be
 * run by an outside caller, since OnEnable only re-runs it after `_isInit` is set. Sharing runs as
 * a coroutine that waits for the Facebook callback and then shows a thank-you popup if the stored
 * share count went up.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using CrossPromoPopup;

public class FirstPageLoader : MonoBehaviour
{
    public Transform Left, Right;
    public Transform Top, Bot;
    public Image CoverImage;
    public Button CoverButton;
    public Button AutoPlayButton;
    public Button ReadForMeButton;
    public Button ReadMyselfButton;

    public Text AutoPlayButtonText;
    public Text ReadForMeButtonText;
    public Text ReadMyselfButtonText;

    public Text TitleText;

    public Button ShareButton;
    public Button MoreBooksButton;
    public Button GameButton;

    public Text ShareButtonText;
    public Text MoreBooksButtonText;
    public Text GameButtonText;

    /// <summary>
    /// Stays false until IEInit has run once, so enabling the object does nothing until an outside
    /// caller has done the first setup.
    /// </summary>
    private bool _isInit;

    /// <summary>
    /// Awake runs once per component, so these three listeners are added only once and do not
    /// stack.
    /// </summary>
    private void Awake()
    {
        MoreBooksButton.onClick.AddListener(() =>
        {
            Application.OpenURL(ControlCenter.Instance.GetMoreBooksUrl());
        });

        GameButton.onClick.AddListener(() =>
        {
            ControlCenter.Instance.ChangeState(ControlCenter.ControlCenterState.Games);
        });

        ShareButton.onClick.AddListener(() =>
        {
            ShareFB();
        });
    }

    private void OnEnable()
    {
        if (_isInit)
        {
            StartCoroutine(IEInit());
        }
    }

    /// <summary>
    /// Fills the labels from the selected language, then wires the cover and reading-mode buttons;
    /// the single yield means it finishes within one frame.
    /// </summary>
    public IEnumerator IEInit()
    {
        AutoPlayButtonText.text = LanguageManager.Instance.SelectedLanguageData.AutoPlay;
        ReadForMeButtonText.text = LanguageManager.Instance.SelectedLanguageData.ReadToMe;
        ReadMyselfButtonText.text = LanguageManager.Instance.SelectedLanguageData.ReadMyself;

        ShareButtonText.text = LanguageManager.Instance.SelectedLanguageData.Share;
        MoreBooksButtonText.text = LanguageManager.Instance.SelectedLanguageData.MoreBooks;
        GameButtonText.text = LanguageManager.Instance.SelectedLanguageData.Game;

        // Only story, topic, color and letter books get the cover and button setup; any other type
        // skips the block and keeps whatever listeners were there before.
        switch (Util.ConvertStringToEnum<EnumCollection.BookType>(ControlCenter.Instance.CurrentBook.type))
        {
            case EnumCollection.BookType.story:
            case EnumCollection.BookType.topic:
            case EnumCollection.BookType.color:
            case EnumCollection.BookType.letter:
                Sprite cover = Resources.Load<Sprite>("Book/cover");
                // If Resources holds no "Book/cover" sprite, the image keeps its current sprite
                // and size.
                if (cover != null)
                {
                    CoverImage.sprite = cover;
                    CoverImage.SetNativeSize();
                }

                // IEInit runs on every enable, so the listeners are replaced rather than added, and
                // one click acts once.
                AutoPlayButton.onClick.RemoveAllListeners();
                ReadForMeButton.onClick.RemoveAllListeners();
                ReadMyselfButton.onClick.RemoveAllListeners();
                CoverButton.onClick.RemoveAllListeners();
                AutoPlayButton.onClick.AddListener(() =>
                    {
                        NarrationManager.Instance.CurrentState = NarrationManager.NarrationState.AutoPlay;
                    });
                ReadForMeButton.onClick.AddListener(() =>
                    {
                        NarrationManager.Instance.CurrentState = NarrationManager.NarrationState.ReadForMe;
                    });
                ReadMyselfButton.onClick.AddListener(() =>
                    {
                        NarrationManager.Instance.CurrentState = NarrationManager.NarrationState.ReadMySelf;
                    });

                CoverButton.onClick.AddListener(() =>
                    {
                        BookManager.Instance.ReadTitle();
                    });
                
                break;
        }

        // Books without audio hide the two narrated modes, so only reading alone can be chosen.
        if (!ControlCenter.Instance.CurrentBook.has_audio)
        {
            AutoPlayButton.gameObject.SetActive(false);
            ReadForMeButton.gameObject.SetActive(false);
        }

        _isInit = true;

        yield return null;
    }

	private void ShareFB()
	{
		StartCoroutine (IEShareFB ());
	}

	private IEnumerator IEShareFB()
	{
		// The count is read before sharing so it can be compared after the callback: for example,
		// 3 before and 4 after shows the thank-you popup.
		int count = (int)UserData.FBShareCount.Value;
		FBController.Instance.ShareUrl(LorrevikUtil.GetFBSharingUrl(ControlCenter.Instance.CurrentBook.uuid), true);

		// Checks once per frame until the share callback flag is set.
		while (!FBController.Instance.IsCallBackReceived) 
		{
			yield return null;
		}

		if ((int)UserData.FBShareCount.Value > count)
		{
			PopupUtil.LoadPopupThankYouAfterSharing();
		}
	}
}
