/// <summary>
/// 1-based, like AudioManager's lists: BackgroundMusic plays allMusic[0].
/// </summary>
public enum MusicName
{
    BackgroundMusic = 1,
    GameplayMusic
}
