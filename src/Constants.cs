/// <summary>
/// PlayerPrefs key names, shared so that the code writing a saved value and the code reading it use
/// the same key.
/// </summary>
public static class Constants
{
    public const string lastSubmittedLevel = "lastSubmittedLevel";
    public const string lastSavedRecord = "lastSavedRecord";
    public const string firstTutorial = "firstTutorial";
    public const string rateUs = "rateUs";
    public const string gem = "gem";
}
