/*
 * What the character and ride selection is choosing for. LevelCreatorRace (a level from the
 * level creator's lists) and LevelCreatorTest (the player's own level) are the older names of
 * UserCreated and LevelEditorEdit.
 */
public enum LevelSelectionType
{
    None,
    Normal,
    Endless,
    DailyChallenge,
    UserCreated,
    UserCreatedNoAd,
    LevelEditorCreate,
    LevelEditorEdit,
    LevelCreatorRace = UserCreated,
    LevelCreatorTest = LevelEditorEdit
}
