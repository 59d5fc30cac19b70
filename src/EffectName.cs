/// <summary>
/// 1-based, like AudioManager's lists: Purchase plays allEffects[0].
/// </summary>
public enum EffectName
{
    Purchase = 1
}
