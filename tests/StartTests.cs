using UnityEngine;
using UnityStandIn;
using Xunit;

public class StartTests
{
    [Fact]
    public void SplashLoadsTheTitleWithMusicHintsAndTheDueDailyBonus()
    {
        World.Reset();
        World.Boot(closeBonus: false);

        ObjectController controller = ObjectController.Instance;
        Assert.True(controller.m_canvas[0].activeSelf);
        Assert.True(Host.Find("Title/TitleEn").activeSelf);
        Assert.Equal("MAZE CAT : ROOKIE", Host.Find("Title/TitleEn").GetComponent<UnityEngine.UI.Text>().text);
        Assert.Equal("MainBg", SoundManager.Instance.m_bgSound.clip.name);
        Assert.True(SoundManager.Instance.m_bgSound.isPlaying);
        Assert.Equal("0", controller.m_textTitleHintCount.text);
        Assert.True(controller.m_popupDailyBonus.activeSelf);
        Assert.Empty(Player.Errors);
    }
}
