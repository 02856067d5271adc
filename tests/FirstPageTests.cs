/*
 * Checks the first page after launch: its texts and cover, which narration buttons show for a book
 * without audio, the state each narration button sets, the More Books link, the games screen and
 * back, and Facebook sharing, which is counted and thanked only when not cancelled.
 */
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class FirstPageTests : GameTest
{
    static FirstPageLoader Page
    {
        get { return ControlCenter.Instance.FirstPage; }
    }

    [Fact]
    public void ThePageShowsTheLanguagesTextsTheCoverAndOnlyReadMyselfForABookWithoutAudio()
    {
        Scene.Build();
        // Cleared after Build but before the first frame, so the Start calls in that frame already
        // see a book without audio.
        ControlCenter.Instance.CurrentBook.has_audio = false;
        Host.Frame();

        Assert.Equal("Auto Play", Page.AutoPlayButtonText.text);
        Assert.Equal("Read To Me", Page.ReadForMeButtonText.text);
        Assert.Equal("Read Myself", Page.ReadMyselfButtonText.text);
        Assert.Equal("Share", Page.ShareButtonText.text);
        Assert.Equal("More Books", Page.MoreBooksButtonText.text);
        Assert.Equal("Game", Page.GameButtonText.text);
        Assert.Equal("cover", Page.CoverImage.sprite.name);
        Assert.False(Page.AutoPlayButton.gameObject.activeSelf);
        Assert.False(Page.ReadForMeButton.gameObject.activeSelf);
        Assert.True(Page.ReadMyselfButton.gameObject.activeSelf);
    }

    [Fact]
    public void EachNarrationButtonSetsItsState()
    {
        Launch();

        Program.Tap("ReadForMe");
        Assert.Equal(NarrationManager.NarrationState.ReadForMe, NarrationManager.Instance.CurrentState);
        Program.Tap("ReadMyself");
        Assert.Equal(NarrationManager.NarrationState.ReadMySelf, NarrationManager.Instance.CurrentState);
        Program.Tap("AutoPlay");
        Assert.Equal(NarrationManager.NarrationState.AutoPlay, NarrationManager.Instance.CurrentState);
    }

    [Fact]
    public void MoreBooksGamesAndBackThenACoverTapReadsTheTitleOnce()
    {
        Launch();

        Program.Tap("MoreBooks");
        // Application.OpenURL only logs, so the link is checked by counting its log line.
        Assert.Equal(1, Count("Application.OpenURL: https://play.google.com/store/apps/developer?id=ExampleDeveloper"));
        Program.Tap("Game");
        Assert.True(ControlCenter.Instance.GamesScreen.activeSelf);
        Assert.False(Page.gameObject.activeInHierarchy);
        Program.Tap("Back");
        Host.Frame();
        Program.Tap("Cover");
        Assert.Equal(1, Count("AudioSource playing: title"));
    }

    [Fact]
    public void AShareThatGoesThroughIsCountedAndThankedAndACancelledOneIsNot()
    {
        Launch();

        // Applies to one share only: the second tap below goes through without resetting it.
        FB.CancelNextShare = true;
        Program.Tap("Share");
        Host.Frame();
        Assert.Equal(0, UserData.FBShareCount.Value);
        Assert.Equal(0, Count("LoadPopupThankYouAfterSharing"));

        Program.Tap("Share");
        Host.Frame();
        Assert.Equal(1, UserData.FBShareCount.Value);
        // Two ShareLink lines, as the cancelled share also reached FB.ShareLink and differed only
        // in its result.
        Assert.Equal(2, Count("FB.ShareLink: http://www.games-studio.example/book/3f0c9a52-7d1e-4b8a-9c61-2e5f4d7a8b90"));
        Assert.Equal("Thank you for sharing!", OverlayManager.Instance.PopupHolder.GetChild(0).gameObject.GetComponentInChildren<Text>().text);
    }
}
