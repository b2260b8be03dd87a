// Stands in for the M2H Localization package's LanguageCode enum (the language codes of the game's text files).
public enum LanguageCode
{
    EN,
    FR
}
