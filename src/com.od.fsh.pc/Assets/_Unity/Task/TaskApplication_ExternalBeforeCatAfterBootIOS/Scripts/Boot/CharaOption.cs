// Optional parts of a cat (child objects of the same name that CharacterAnimeManager shows or hides).
public enum CharaOption
{
    Apron,
}
