/*
 * Checks that the settings language arrows swap every keyed text at once and that the chosen
 * language survives a restart. Also checks that a quest row puts its target into the localized
 * template.
 */
using Xunit;

public class LocalizationTests : GameTestBase
{
    [Fact]
    public void LanguageArrowSwitchesKeyedTextsAndTheChoiceSurvivesARestart()
    {
        StartGame();
        Click("Settings");
        // Right from English selects the next language and retranslates the title. The second
        // start reads the saved choice, and Left goes back to English.
        Assert.Equal("English", Text("Language"));
        Assert.Equal("Settings", Text("SettingsTitle"));

        Click("LanguageRight");
        Assert.Equal("Русский", Text("Language"));
        Assert.Equal("Настройки", Text("SettingsTitle"));

        StartGame();
        Click("Settings");
        Assert.Equal("Русский", Text("Language"));
        Click("LanguageLeft");
        Assert.Equal("English", Text("Language"));
    }

    [Fact]
    public void QuestRowShowsItsTextWithTheTargetInPlaceOfThePlaceholder()
    {
        StartGame();
        Click("Quests");
        var quest = GM.questManager.ActivePermanentQuests[0];
        string template = ZaldeTra.Localization.LocalizationService.Instance.GetText(quest.LocalizationKey);

        // The template uses 15 as its placeholder. The row's text is the template with 15 replaced
        // by the quest's target.
        Assert.Contains("15", template);
        Assert.Equal(template.Replace("15", quest.TargetAmount.ToString()), UI.questMenu.PermanentQuests[0].Description.UiText.text);
    }
}
